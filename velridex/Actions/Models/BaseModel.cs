namespace velridex.Actions.Models
{
    /// <summary>
    /// Shared fields of an action's edit model.
    /// </summary>
    public class BaseModel
    {
        public string Label { get; set; }
        public string Action { get; set; }
        public string ObjectId { get; set; }

        public virtual bool IsValid()
        {
            return !string.IsNullOrEmpty(Action);
        }
    }
}

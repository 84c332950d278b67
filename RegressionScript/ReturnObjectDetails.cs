namespace RegressionScript.RegressionScript
{
    /// <summary>
    /// Totals for one returned object id over a comparison: how often it was compared and how
    /// often it differed.
    /// </summary>
    public class ReturnObjectDetails
    {
        public string Id { get; set; }
        public int TotCount { get; set; }
        public int TotDiffs { get; set; }
    }
}

/*
 * Action whose ToXml writes its "comment" property as an XML comment.
 */
namespace velridex.Document {
    public class CommentAction : ScenarioAction {
        public CommentAction() {
        }
    }
}

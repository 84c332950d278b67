using System;
using velridex.Actions.Views;
using velridex.Document;
using velridex.UserControls;
using velridex.VelteLin;

namespace velridex.Actions.Factory
{
    public static class ActionViewFactory
    {
        /// <summary>
        /// Builds the view named in the action's configuration (a simple view when none is named)
        /// and binds it to the sheet; returns null when it cannot be built.
        /// </summary>
        public static IActionView CreateView(IScenarioAction action, IQvDocument document, IQvSheet sheet, ActionControlManager manager, ActionSelectionWPFControl control)
        {
            try
            {
                var view = (IActionView)Activator.CreateInstance(action.Config.View.ViewType ?? typeof(SimpleScenarioActionView));
                view.SetParentManager(manager);
                view.SetParentControl(control);
                view.SetAction(action);
                view.Init(document);
                view.SetSheetBelonging(sheet, true);
                return view;
            }
            catch (Exception e)
            {
                Logger.Log(e, "ActionViewFactory::CreateView " + action?.Config?.Mapping);
                return null;
            }
        }
    }
}

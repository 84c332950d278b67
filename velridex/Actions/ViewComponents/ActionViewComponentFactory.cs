/*
 * Builds a view component by reflection, passing the action and the element config to its
 * two-argument constructor, and sets parameters and selection values before Init so Init can read
 * them.
 */
using System;
using velridex.Actions.Configuration;
using velridex.Document;

namespace velridex.Actions.ViewComponents
{
    public static class ActionViewComponentFactory
    {
        public static IActionViewComponent CreateControl(UiElementConfig uiConfig, IScenarioAction wrappedModel)
        {
            IActionViewComponent control = (IActionViewComponent)Activator.CreateInstance(uiConfig.ElementType, wrappedModel, uiConfig);

            control.Parameters = uiConfig.Attributes;
            control.SelectionValues = uiConfig.Values;
            control.Init();

            return control;
        }
    }
}

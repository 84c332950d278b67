using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using velridex.Actions.ViewComponents;
using velridex.Document;
using velridex.UserControls;
using velridex.VelteLin;

namespace velridex.Actions.Views
{
    /// <summary>
    /// Shows one component per element of the action's configured view, in configuration order.
    /// Components listing sheet objects get the objects of the current sheet whose type is named
    /// in their "objecttypes" parameter (comma separated; absent means every object).
    /// </summary>
    public class SimpleScenarioActionView : StackPanel, IActionView
    {
        protected IScenarioAction Action;
        private readonly List<IActionViewComponent> _components = new List<IActionViewComponent>();
        private readonly WrapPanel _componentPanel = new WrapPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(24, 0, 0, 0) };
        private IQvSheet _sheet;
        private ActionControlManager _parentManager;
        private ActionSelectionWPFControl _parentControl;

        public event OnActionComponentValuesChanged ValuesChanged;

        public SimpleScenarioActionView()
        {
            Orientation = Orientation.Vertical;
            Children.Add(_componentPanel);
        }

        public void SetAction(IScenarioAction action)
        {
            Action = action;
        }

        public virtual void Init(IQvDocument document = null)
        {
            foreach (var elementConfig in Action.Config.View.Elements.Where(e => e.ElementType != null))
            {
                try
                {
                    var component = ActionViewComponentFactory.CreateControl(elementConfig, Action);
                    component.ValueChanged += Component_ValueChanged;
                    _components.Add(component);
                    if (component is UIElement element && component.Visible)
                        _componentPanel.Children.Add(element);
                }
                catch (Exception e)
                {
                    Logger.Log(e, "SimpleScenarioActionView::Init " + elementConfig.Output);
                }
            }
        }

        /// <summary>
        /// Returns the index-th component of type T, or null when there are fewer.
        /// </summary>
        public T GetChild<T>(int index) where T : class
        {
            return _components.OfType<T>().Skip(index).FirstOrDefault();
        }

        private void Component_ValueChanged(IActionViewComponent component)
        {
            // A new object id lets the other components follow the chosen object (e.g. its rows).
            if (component.Output == "objectid" && _sheet != null)
            {
                var item = _sheet.FindChildById(component.Value);
                if (item != null)
                    foreach (var other in _components.Where(c => c != component))
                        other.ObjectChanged(item);
            }
            ValuesChanged?.Invoke(Action);
        }

        public virtual void SetSheetBelonging(IQvSheet root, bool forceRefresh = false)
        {
            if (!forceRefresh && Equals(_sheet, root))
                return;
            _sheet = root;
            // The chosen values are taken before any is restored: restoring the object id makes
            // the later components follow the object (e.g. its rows reset to 1).
            var values = _components.ToDictionary(c => c, c => c.Value);
            foreach (var component in _components)
            {
                // The chosen value survives the new item list, e.g. an object id not on the sheet.
                var value = values[component];
                component.ClearItems();
                if (root != null)
                {
                    string types;
                    var allowed = component.Parameters != null && component.Parameters.TryGetValue("objecttypes", out types)
                        ? types.Split(',').Select(t => t.Trim().ToLowerInvariant()).ToList()
                        : null;
                    component.AddItems(root.Children.Where(item => item != null && item.Type != null &&
                        (allowed == null || allowed.Contains(item.Type.ToLowerInvariant()))).ToList());
                }
                if (!string.IsNullOrEmpty(value) && component.Value != value)
                    component.Value = value;
            }
        }

        public IQvSheet GetSheet()
        {
            return _sheet;
        }

        public ActionControlManager GetParentManager()
        {
            return _parentManager;
        }

        public void SetParentManager(ActionControlManager mgr)
        {
            _parentManager = mgr;
        }

        public ActionSelectionWPFControl GetParentControl()
        {
            return _parentControl;
        }

        public void SetParentControl(ActionSelectionWPFControl ctrl)
        {
            _parentControl = ctrl;
        }

        /// <summary>
        /// Copies every component's value into the action's properties and returns the action.
        /// </summary>
        public virtual IScenarioAction GetActionComponentWithValues()
        {
            foreach (var component in _components.Where(c => !string.IsNullOrEmpty(c.Output)))
                Action.Properties[component.Output] = component.Value ?? "";
            return Action;
        }
    }
}

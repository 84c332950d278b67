/*
 * Plain configuration holders: an action config names its scenario action type and mapping and
 * owns one view config, and each of that view's element configs describes one input control.
 */
using System;
using System.Collections.Generic;
using velridex.Document;

namespace velridex.Actions.Configuration
{
	public class ActionConfig
	{
		public Type ScenarioActionType;
		public string Mapping;
		public UiViewConfig View = new UiViewConfig();
	}

	public class UiElementConfig
	{
		public Type ElementType;
		public string Label;
		public string Output;
		public string Tooltip;
		public bool Required;
		/// <summary>
		/// Elements start visible unless a config turns this off.
		/// </summary>
		public bool Visible = true;
		public Dictionary<string, string> Attributes = new Dictionary<string, string>();
		public List<string> Values = new List<string>();
	}

	public class UiViewConfig
	{
		public Type ViewType;
		public List<UiElementConfig> Elements = new List<UiElementConfig>();
	}
}

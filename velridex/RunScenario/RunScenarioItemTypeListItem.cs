/*
 * Wraps an item type and its display name for list controls. ToString returns only the name, so a
 * list that shows items by ToString displays the name, while RunItemType gives back the chosen
 * type. The two-argument constructor just builds the pair and passes it on.
 */
using System.Collections.Generic;

namespace velridex.RunScenario
{
    public class RunScenarioItemTypeListItem
    {
        private KeyValuePair<RunScenarioItem.RunItemType, string> _keyValuePair;

        public RunScenarioItemTypeListItem(RunScenarioItem.RunItemType runItemType, string name) : this(new KeyValuePair<RunScenarioItem.RunItemType, string>(runItemType, name))
        {
        }

        public RunScenarioItemTypeListItem(KeyValuePair<RunScenarioItem.RunItemType, string> keyPair)
        {
            _keyValuePair = keyPair;
        }

        public string Name => _keyValuePair.Value;

        public RunScenarioItem.RunItemType RunItemType => _keyValuePair.Key;

        public override string ToString()
        {
            return _keyValuePair.Value;
        }
    }
}

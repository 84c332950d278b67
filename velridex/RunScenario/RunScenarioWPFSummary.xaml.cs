using System.Windows.Controls;

namespace velridex.RunScenario
{
    /// <summary>
    /// One line of the run summary: the item's name and its latest status.
    /// </summary>
    public partial class RunScenarioWPFSummary : UserControl
    {
        public RunScenarioWPFSummary()
        {
            InitializeComponent();
        }
    }
}

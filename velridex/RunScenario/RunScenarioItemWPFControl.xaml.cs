/*
 * Shows one run scenario item, either an xml or a jmx script, as a row with a coloured type badge,
 * a shortened file name and, for xml items, three run setting boxes with a tooltip. Assigning
 * ConnectedRunScenarioItem rebuilds both panels and hides context menu entries that don't apply to
 * the item type. Remove, execute and show-info requests are raised as bubbling routed events, so
 * an ancestor element decides what they do. SetSelected animates a highlight background. Opening
 * an xml script loads it into the main program's script document, after the user confirms if
 * unsaved changes exist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using velridex.VelteLin;
using Application = System.Windows.Application;
using Brushes = System.Windows.Media.Brushes;
using Label = System.Windows.Controls.Label;
using GroupBox = System.Windows.Controls.GroupBox;
using MenuItem = System.Windows.Controls.MenuItem;
using MessageBox = System.Windows.MessageBox;
using UserControl = System.Windows.Controls.UserControl;
using Color = System.Windows.Media.Color;
using SolidColorBrush = System.Windows.Media.SolidColorBrush;
using Animation = System.Windows.Media.Animation;
using Environment = System.Environment;
using Thickness = System.Windows.Thickness;
using Path = System.IO.Path;
using TextBlock = System.Windows.Controls.TextBlock;
using Properties = velridex.Properties;

namespace velridex.RunScenario
{
    /// <summary>
    /// Interaction logic for RunScenarioItemWPFControl.xaml
    /// </summary>
    public partial class RunScenarioItemWPFControl : UserControl
    {
        /// <summary>
        /// Registered once for the type. Because it bubbles, any container up the element tree that
        /// listens for RemoveRunScenarioItem receives it when the remove button handler raises it.
        /// </summary>
        private static readonly RoutedEvent RemoveRunScenarioItemEvent =
            EventManager.RegisterRoutedEvent("RemoveRunScenarioItem", RoutingStrategy.Bubble,
                typeof(RoutedEventHandler), typeof(RunScenarioItemWPFControl));

        // Provide CLR accessors for the event 
        public event RoutedEventHandler RemoveRunScenarioItem
        {
            // Forwards to the element's routed handler store, so handlers attached through this
            // CLR event and handlers attached in XAML are treated the same.
            add { AddHandler(RemoveRunScenarioItemEvent, value); }
            remove { RemoveHandler(RemoveRunScenarioItemEvent, value); }
        }

        /// <summary>
        /// Raised by RunScript_Click; the listening ancestor does the actual execution.
        /// </summary>
        private static readonly RoutedEvent ExecuteRunScenarioItemEvent =
            EventManager.RegisterRoutedEvent("ExecuteRunScenarioItemEvent", RoutingStrategy.Bubble,
                typeof(RoutedEventHandler), typeof(RunScenarioItemWPFControl));

        // Provide CLR accessors for the event 
        public event RoutedEventHandler ExecuteRunScenarioItem
        {
            add { AddHandler(ExecuteRunScenarioItemEvent, value); }
            remove { RemoveHandler(ExecuteRunScenarioItemEvent, value); }
        }
        
        
        /// <summary>
        /// Raised by the left mouse button down handler so an ancestor can show details for this
        /// item.
        /// </summary>
        private static readonly RoutedEvent ShowInfoForRunScenarioItemEvent =
            EventManager.RegisterRoutedEvent("ShowInfoForRunScenarioItemEvent", RoutingStrategy.Bubble,
                typeof(RoutedEventHandler), typeof(RunScenarioItemWPFControl));

        // Provide CLR accessors for the event 
        public event RoutedEventHandler ShowInfoForRunScenarioItem
        {
            add { AddHandler(ShowInfoForRunScenarioItemEvent, value); }
            remove { RemoveHandler(ShowInfoForRunScenarioItemEvent, value); }
        }

        /// <summary>
        /// Null until ConnectedRunScenarioItem is assigned; UpdateRunItemStackPanel and the click
        /// handlers dereference it, so the property must be set before either is used.
        /// </summary>
        private RunScenarioItem _runScenarioItem;

        public RunScenarioItem ConnectedRunScenarioItem
        {
            get => _runScenarioItem;
            set
            {
                // The field is set before UpdateRunItemStackPanel runs, because that method reads
                // it; assigning null throws there.
                _runScenarioItem = value;

                UpdateRunItemStackPanel();

                // Xml items keep every menu entry, jmx items lose open and generate, and any other
                // type loses the whole context menu.
                switch (_runScenarioItem.ItemType)
                {
                    case RunScenarioItem.RunItemType.XmlScript:
                        break;
                    case RunScenarioItem.RunItemType.JmxScript:
                        //Disable opening script referenced by Jmx since we don't have the required info
                        openScript.Visibility = Visibility.Collapsed;
                        openScript.IsEnabled = false;

                        generateScript.Visibility = Visibility.Collapsed;
                        generateScript.IsEnabled = false;
                        break;
                    default:
                        contextMenu.Visibility = Visibility.Collapsed;
                        contextMenu.IsEnabled = false;
                        break;
                }
            }
        }

        public RunScenarioItemWPFControl()
        {
            InitializeComponent();
        }

        private void BtnRemoveRunScenarioItem_Click(object sender, RoutedEventArgs e)
        {
            var newEventArgs =
                new RoutedEventArgs(RemoveRunScenarioItemEvent);
            RaiseEvent(newEventArgs);
        }

        public void UpdateRunItemStackPanel()
        {
            // Clearing first lets the method be called repeatedly without stacking duplicate
            // badges and names.
            runItemStackPanel.Children.Clear();

            // Green by default; the jmx branch recolours it crimson.
            var itemLabel = new Label
            {
                Padding = new Thickness(0, 0, 0, 0),
                Margin = new Thickness(0, 0, 0, 0),
                BorderThickness = new Thickness(1),
                BorderBrush = Brushes.Blue,
                Foreground = Brushes.White,
                Background = Brushes.Green,
                FontSize = 10,
                VerticalAlignment = VerticalAlignment.Center
            };

            // Item types other than xml and jmx fall through with an empty panel.
            switch (_runScenarioItem.ItemType)
            {
                case RunScenarioItem.RunItemType.XmlScript:
                    itemLabel.Content = "xml";
                    runItemStackPanel.Children.Add(itemLabel);

                    var xmlFileName = Path.GetFileNameWithoutExtension(_runScenarioItem.XmlFileInfo.Name) ?? "";
                    // A name of 23 characters is kept as is; a 24 character name becomes its first
                    // 20 characters plus "...", so the shown text never exceeds 23 characters.
                    xmlFileName = xmlFileName.Length > 23 ? xmlFileName.Substring(0, 20) + "..." : xmlFileName;

                    runItemStackPanel.Children.Add(new Label
                    {
                        Content = new TextBlock
                        {
                            Text = xmlFileName
                        },
                        VerticalContentAlignment = VerticalAlignment.Center
                    });

                    if (ConnectedRunScenarioItem != null)
                    {
                        // Keys are matched against the item's run settings; the values become the
                        // group box headers.
                        var requestedRunItemSettings = new Dictionary<string, string>
                        {
                            {"threadcount", "Concurrency"},
                            {"loopcount", "Iterations"},
                            {"duration", "Duration"}
                        };

                        // Only the xml branch fills the settings panel, so it is cleared here
                        // rather than at the top of the method.
                        runItemSettingsStackPanel.Children.Clear();
                        foreach (var requestedRunItemSetting in requestedRunItemSettings)
                        {
                            KeyValuePair<string, string> foundRunSetting;
                            try
                            {
                                // If Info is null the null-conditional makes the whole expression
                                // null and the empty pair is used, leaving a blank box. If Info
                                // exists but no key matches exactly (ordinal, case sensitive),
                                // First throws and the catch below handles it.
                                foundRunSetting = ConnectedRunScenarioItem.Info?.GetRunSettings().
                                    First(x => x.Key.Equals(requestedRunItemSetting.Key)) ??
                                                  new KeyValuePair<string, string>("", "");
                            }
                            catch (InvalidOperationException err)
                            {
                                // The failure is logged and the localized error text is shown in
                                // place of the value, so the row still renders.
                                Logger.Log(err, "RunScenarioItemWPFControl::UpdateRunItemStackPanel");
                                foundRunSetting = new KeyValuePair<string, string>(Properties.Resources.Error,
                                    Properties.Resources.Error);
                            }

                            // One group box is added per requested setting, so three boxes appear
                            // even when values are blank or errors.
                            runItemSettingsStackPanel.Children.Add(new GroupBox
                            {
                                Content = new Label
                                {
                                    Content = foundRunSetting.Value,
                                    BorderThickness = new Thickness(0),
                                    BorderBrush = Brushes.Black,
                                    Margin = new Thickness(0),
                                    Padding = new Thickness(0),
                                    HorizontalContentAlignment = HorizontalAlignment.Center
                                },
                                Header = requestedRunItemSetting.Value,
                                HorizontalAlignment = HorizontalAlignment.Right
                            });
                        }

                        // The tooltip is only replaced when Info exists; otherwise any earlier
                        // tooltip stays.
                        if (ConnectedRunScenarioItem.Info != null)
                            ToolTip = new TextBlock
                            {
                                Text = ConnectedRunScenarioItem.Info.ToString(),
                                TextWrapping = TextWrapping.Wrap
                            };
                    }

                    break;
                case RunScenarioItem.RunItemType.JmxScript:
                    itemLabel.Content = "jmx";
                    itemLabel.Background = Brushes.Crimson;
                    runItemStackPanel.Children.Add(itemLabel);

                    var jmxFileName = Path.GetFileNameWithoutExtension(_runScenarioItem.JmxfileInfo.Name) ?? "";
                    // Jmx names get more room: a 60 character name becomes its first 50 characters
                    // plus "...", 53 in total.
                    jmxFileName = jmxFileName.Length > 53 ? jmxFileName.Substring(0, 50) + "..." : jmxFileName;

                    runItemStackPanel.Children.Add(new Label
                    {
                        Content = new TextBlock
                        {
                            Text = jmxFileName
                        }
                    });

                    // Same tooltip handling as the xml branch.
                    if (ConnectedRunScenarioItem.Info != null)
                    {
                        ToolTip = new TextBlock
                        {
                            Text = ConnectedRunScenarioItem.Info.ToString(),
                            TextWrapping = TextWrapping.Wrap
                        };
                    }

                    break;
            }
        }

        /// <summary>
        /// Selecting fades a new brush from transparent to the system highlight colour over 400 ms;
        /// deselecting sets transparent at once with no animation.
        /// </summary>
        public void SetSelected(bool selected)
        {
            if (selected)
            {
                var fromColor = Brushes.Transparent.Color;
                var toColor = SystemColors.HighlightBrush.Color;
                // A new brush is needed because the static Brushes instances are frozen and cannot
                // be animated; a fresh one per call also restarts the fade.
                var bg = new SolidColorBrush(Brushes.Transparent.Color);

                // Create a duration of 400 milliseconds.
                Duration animDuration = new Duration
                    (TimeSpan.FromMilliseconds(400));

                // Construct the animation.
                var animation = new Animation.ColorAnimation(fromColor, toColor, animDuration)
                {
                    AutoReverse = false
                };

                // Opacity is set on the brush, not the control, so only the background is
                // translucent and the content stays fully visible.
                bg.Opacity = 0.7;
                Background = bg;
                bg.BeginAnimation(SolidColorBrush.ColorProperty, animation);
            }
            else
                Background = Brushes.Transparent;
        }

        private void OpenScript_Click(object sender, RoutedEventArgs e)
        {
            // Only xml items reference a script that can be opened here.
            if (_runScenarioItem.ItemType != RunScenarioItem.RunItemType.XmlScript)
                return;

            // When the current document has unsaved changes, a Yes/No warning is shown and any
            // answer other than Yes cancels the open.
            if (!Program.ProgramManager.ScriptDocument.IsSaved)
                if (System.Windows.Forms.MessageBox.Show(velridex.Properties.Resources.Document_not_saved__any_changes_will_be_lost__continue_,
                        velridex.Properties.Resources.Warning, System.Windows.Forms.MessageBoxButtons.YesNo,
                        System.Windows.Forms.MessageBoxIcon.Warning) != System.Windows.Forms.DialogResult.Yes)
                    return;

            // Load errors such as a missing file or malformed xml, and failures while opening or
            // switching tabs, are logged and shown to the user instead of propagating.
            try
            {
                var doc = new System.Xml.XmlDocument();
                doc.Load(_runScenarioItem.XmlFileInfo.FullName);
                // The file path and this run item are passed along with the loaded document.
                Program.ProgramManager.OpenScriptDocument(doc, _runScenarioItem.XmlFileInfo.FullName, _runScenarioItem);

                // After a successful open, the main form switches to the properties tab and
                // refreshes its shared components.
                Program.AppMainForm.tabControlMain.SelectTab("tabProperties");
                Program.AppMainForm.UpdateCommonComponentsOnOpenOrNew();
            }
            catch (Exception err)
            {
                Logger.Log(err, "RunScenarioItemWPFControl::OpenScript_Click");
                MessageBox.Show($"Error opening script{Environment.NewLine}{Environment.NewLine}Original error: {err.Message}",
                    velridex.Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void OpenInGUI_Click(object sender, RoutedEventArgs e)
        {
            // Delegates to the run item; this control adds no checks of its own.
            _runScenarioItem.OpenInGUI();
        }
        
        private void RunScript_Click(object sender, RoutedEventArgs e)
        {
            // Only raises the event; the listening ancestor starts the run.
            var newEventArgs =
                new RoutedEventArgs(ExecuteRunScenarioItemEvent);
            RaiseEvent(newEventArgs);
        }

        private void RunScenarioItemWPFControlUserControl_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Raises the show-info event so an ancestor can display this item's details.
            var newEventArgs =
                new RoutedEventArgs(ShowInfoForRunScenarioItemEvent);
            RaiseEvent(newEventArgs);
        }

        private void GenerateScript_Click(object sender, RoutedEventArgs e)
        {
            // The property setter collapses and disables this menu entry for jmx items, and hides
            // the whole menu for types other than xml.
            _runScenarioItem.GenerateJmxFromXML(true);
        }
    }
}

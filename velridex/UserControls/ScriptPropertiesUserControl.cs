/*
 * Binds a script-properties panel to a ScriptDocument in both directions. Each control's change
 * handler writes its value straight into the document, and SetFromScriptDocument, which runs on
 * the document's Load event, copies document values back into the controls. Many steps detach a
 * handler, set a control, reattach the handler and then call it once by hand, so the document gets
 * one final write instead of several in-between ones. Loop count and duration both use -1 to mean
 * infinite, and the two "Infinite" checkboxes are kept opposite to each other. The script type
 * decides which run settings are shown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using velridex.Document;
using velridex.Properties;
using velridex.VelteLin;
using BindingSource = System.Windows.Forms.BindingSource;
using ComboBox = System.Windows.Forms.ComboBox;
using TextBox = System.Windows.Forms.TextBox;
using ToolTip = System.Windows.Forms.ToolTip;
using UserControl = System.Windows.Forms.UserControl;

namespace velridex.UserControls
{
  /// <summary>
  ///   Properties user control.
  /// </summary>
  public partial class ScriptPropertiesUserControl : UserControl
  {
    /// <summary>
    /// The document every handler writes into. It is set once in the constructor, which also
    /// subscribes to its Load event.
    /// </summary>
    private readonly ScriptDocument _document;

    /// <summary>
    /// Text of the selected method. Calling ToString on a null SelectedItem throws, so this needs a
    /// selection; the designer gives the list a single item.
    /// </summary>
    private string Method
    {
      get { return ddlMethod.SelectedItem.ToString(); }
    }

    /// <summary>
    /// Text of the selected script type. It needs a selection, the same as Method.
    /// </summary>
    private string Type
    {
      get { return ddlScriptType.SelectedItem.ToString(); }
    }

    /// <summary>
    /// Parses the selected version key, for example "12" gives 12m. decimal.Parse uses the current
    /// culture and throws on the empty string that GetSelectedQvVersion returns when nothing is
    /// selected.
    /// </summary>
    private decimal Version
    {
      get { return decimal.Parse(GetSelectedQvVersion()); }
    }

    /// <summary>
    /// Returns -1 when infinite is checked. Otherwise it clamps the decimal picker value to
    /// int.MaxValue before the cast, so 90.0 becomes 90. The constructor sets Maximum to
    /// int.MaxValue, so the clamp only guards the cast.
    /// </summary>
    private int ThreadDuration
    {
      get
      {
        if (cbInfiniteDuration.Checked) return -1;
        return (int) (pickerDuration.Value > int.MaxValue ? int.MaxValue : pickerDuration.Value);
      }
    }

    /// <summary>
    /// Same rule as ThreadDuration: -1 when the infinite box is checked, otherwise the picker value
    /// clamped to the int range.
    /// </summary>
    private int ThreadLoopCount
    {
      get
      {
        if (cbInfiniteLoopCount.Checked) return -1;
        return (int) (pickerLoopCount.Value > int.MaxValue ? int.MaxValue : pickerLoopCount.Value);
      }
    }

    /// <summary>
    /// Ramp-up has no infinite option. The designer sets its Minimum to 1, so values run from 1 to
    /// int.MaxValue.
    /// </summary>
    private int ThreadRampUp
    {
      get { return (int) (pickerRampUp.Value > int.MaxValue ? int.MaxValue : pickerRampUp.Value); }
    }

    /// <summary>
    /// Concurrent user count. The designer sets its Minimum to 1, and the value is clamped like the
    /// others.
    /// </summary>
    private int ThreadCount
    {
      get { return (int) (pickerThreadCount.Value > int.MaxValue ? int.MaxValue : pickerThreadCount.Value); }
    }

    /// <summary>
    ///   Form constructor.
    /// </summary>
    public ScriptPropertiesUserControl(ScriptDocument document)
    {
      // The Load subscription sends every later document load through SetFromScriptDocument, which
      // refills all the controls.
      _document = document;
      _document.Load += _document_OnLoad;

      InitializeComponent();

      // SetFromScriptDocument falls back to index 0 ("LoadScript") for an unknown type, and
      // UpdateRunSettings compares against the literal "RegressionScript". The document's type
      // strings must match these items exactly.
      ddlScriptType.Items.AddRange(new object[] { "LoadScript", "RegressionScript" });

      // The keys are what the document stores as QvVersion and must parse as decimals for Version.
      // The values are only display text.
      Dictionary<string, string> qvVersions =
        new Dictionary<string, string>
        {
          { "10", "10" }, { "11", "11.0 -11.20SR15" }, { "12", "11.20SR16 - 12.50" }
        };

      // A BindingSource over the dictionary makes each combo item a KeyValuePair<string, string>,
      // the type that SelectQvVersion and GetSelectedQvVersion cast to.
      ddlGarvovexViewVersion.DataSource = new BindingSource(qvVersions, null);
      ddlGarvovexViewVersion.DisplayMember = "Value";
      ddlGarvovexViewVersion.ValueMember = "Key";

      // Selects the last entry, key "12", until a loaded document says otherwise.
      SelectQvVersionDefault();

      // Create the ToolTip and associate with the Form container.
      ToolTip toolTip = new ToolTip()
      {
        // Set up the delays for the ToolTip.
        AutoPopDelay = 5000, InitialDelay = 1000, ReshowDelay = 500, ShowAlways = true
      };

      toolTip.SetToolTip(this.ddlGarvovexViewVersion, "QV10 template is included, but no longer maintained, use at your own risk.");

      // The designer leaves these pickers at the NumericUpDown default maximum of 100. Raising
      // them lets the document hold any int value.
      pickerThreadCount.Maximum = int.MaxValue;
      pickerLoopCount.Maximum = int.MaxValue;
      pickerRampUp.Maximum = int.MaxValue;
      pickerDuration.Maximum = int.MaxValue;

      // Copies the document's current thread settings into the pickers. Each picker's handler is
      // then called once, so the document holds the normalised values.
      UpdateRunSettings();

      // Runs last, after every step above that may have written to the document through control
      // handlers.
      _document.IsSaved = true;
    }

    /// <summary>
    /// The document passes itself to this handler, so the control is refreshed from the instance
    /// that raised Load.
    /// </summary>
    private void _document_OnLoad( ScriptDocument document )
    {
      SetFromScriptDocument( document );
    }

    /// <summary>
    /// Scans the combo items for the entry whose key equals version, for example "11" selects the
    /// second entry. An item that is not a KeyValuePair makes the cast throw; it is logged and
    /// skipped. With no match, including null or "9", the last entry is selected.
    /// </summary>
    private void SelectQvVersion( string version )
    {
      foreach ( var qvVersion in ddlGarvovexViewVersion.Items )
      {
        try
        {
          KeyValuePair<string, string> kvp =
            (KeyValuePair<string, string>) qvVersion;

          if ( kvp.Key != version )
          {
            continue;
          }

          ddlGarvovexViewVersion.SelectedItem = kvp;

          return;
        }
        catch (Exception ex)
        {
          Logger.Log(ex, @"Item in Qv Version combobox is not kvp");
        }
      }

      SelectQvVersionDefault();
    }

    /// <summary>
    /// Selects the newest version by position, so the dictionary must list versions from oldest to
    /// newest. With zero items this index is -1, which clears the selection.
    /// </summary>
    private void SelectQvVersionDefault()
    {
      ddlGarvovexViewVersion.SelectedIndex = ddlGarvovexViewVersion.Items.Count - 1;
    }

    /// <summary>
    /// Returns the key for a KeyValuePair item and the item itself for a plain string item.
    /// Otherwise, including when nothing is selected, it returns an empty string.
    /// </summary>
    private string GetSelectedQvVersion()
    {
      if ( ddlGarvovexViewVersion.SelectedItem is KeyValuePair<string, string> )
      {
        return ((KeyValuePair<string, string>) ddlGarvovexViewVersion.SelectedItem).Key;
      }

      return ddlGarvovexViewVersion.SelectedItem as string ?? string.Empty;
    }

    /// <summary>
    /// Setting SelectedItem to a value that is not in the list does not select it. The check below
    /// catches that, selects index 0 and writes that value back, so the document and the combo
    /// agree. For example, a null Method becomes "JMeter".
    /// </summary>
    private void SetFromScriptDocument( ScriptDocument doc )
    {
      ddlMethod.SelectedItem = doc.Method;

      if ( ddlMethod.SelectedItem == null || !ddlMethod.SelectedItem.Equals( doc.Method ) )
      {
        ddlMethod.SelectedIndex = 0;
        doc.Method = ddlMethod.SelectedItem.ToString();
      }

      // The type is applied before the thread values. A change runs
      // ddlScriptType_SelectedIndexChanged, which calls the main form's
      // SetInitialRunSettingsForScriptType. The picker assignments that follow then put the
      // document's values over whatever that call set.
      ddlScriptType.SelectedItem = doc.Type;

      if ( ddlScriptType.SelectedItem == null || !ddlScriptType.SelectedItem.Equals( doc.Type ) )
      {
        ddlScriptType.SelectedIndex = 0;
        doc.Type = ddlScriptType.SelectedItem.ToString();
      }

      // Select version based on string input
      SelectQvVersion( doc.QvVersion );

      // Thread
      pickerThreadCount.Value = doc.Settings.Thread.ThreadCount;
      // Ramp-up's Minimum is 1. A document value outside the picker's range makes
      // NumericUpDown.Value throw ArgumentOutOfRangeException.
      pickerRampUp.Value = doc.Settings.Thread.RampUp;

      // Detached so that setting Checked does not run InfiniteLoopCountToggle. That method would
      // also flip the duration box and reset both pickers to 1 or -1.
      cbInfiniteLoopCount.CheckStateChanged -= cbInfiniteLoopCount_CheckStateChanged;
      // Any loop count of zero or below checks the box here, for example both 0 and -1.
      cbInfiniteLoopCount.Checked = doc.Settings.Thread.LoopCount <= 0;
      pickerLoopCount.Enabled = !cbInfiniteLoopCount.Checked;
      pickerLoopCount.ValueChanged -= pickerLoopCount_ValueChanged;
      // Minimum must drop to -1 before Value is set to -1, or the assignment throws.
      pickerLoopCount.Minimum = pickerLoopCount.Enabled ? 0 : -1;
      // Math.Max lifts a value below Minimum up to it. In this branch the loop count is already
      // above 0, so 5 stays 5.
      pickerLoopCount.Value = pickerLoopCount.Enabled
        ? Math.Max( doc.Settings.Thread.LoopCount, pickerLoopCount.Minimum )
        : -1;
      // The handler is reattached and then called once by hand. The document gets the final value
      // in one write: -1 when infinite, otherwise the picker value.
      pickerLoopCount.ValueChanged += pickerLoopCount_ValueChanged;
      pickerLoopCount_ValueChanged( pickerLoopCount, EventArgs.Empty );
      cbInfiniteLoopCount.CheckStateChanged += cbInfiniteLoopCount_CheckStateChanged;

      // Duration follows the same pattern as loop count: a value of 0 or below means infinite, and
      // the handler is detached around the change.
      cbInfiniteDuration.CheckStateChanged -= cbInfiniteDuration_CheckStateChanged;
      cbInfiniteDuration.Checked = doc.Settings.Thread.Duration <= 0;
      pickerDuration.Enabled = !cbInfiniteDuration.Checked;
      pickerDuration.ValueChanged -= pickerDuration_ValueChanged;
      pickerDuration.Minimum = pickerDuration.Enabled ? 0 : -1;
      // When enabled, the duration is above 0, so it fits the Minimum of 0 without clamping.
      pickerDuration.Value = pickerDuration.Enabled ? doc.Settings.Thread.Duration : -1;
      pickerDuration.ValueChanged += pickerDuration_ValueChanged;
      pickerDuration_ValueChanged( pickerDuration, EventArgs.Empty );
      cbInfiniteDuration.CheckStateChanged += cbInfiniteDuration_CheckStateChanged;

      //URL
      txtURL.Text = doc.Settings.DocumentUrl;

      //log file
      txtLogFile.Text = doc.Variables.LogFile;

      //chart random
      txtChartRnd.Text = doc.Variables.ChartRand;

      //random
      txtStdRand.Text = doc.Variables.StandardRand;
      // Text is set before the checkbox. Assigning Checked raises
      // cbUseReducedDocument_CheckStateChanged_1 only on a change, and that handler toggles the
      // path box and browse button.
      txtReducedDocument.Text = doc.Variables.ReducedDocumentListFile;
      cbUseReducedDocument.Checked = doc.Variables.UseReducedDocumentList;

      // The path must be in the box before the checkbox is set. cbSectionAccess_CheckChanged
      // copies the box text into the document, or an empty string when unchecked.
      txtSectionAccessFile.Text = doc.Variables.SectionAccessFile;
      cbSectionAccess.Checked = doc.Variables.UseSectionAccess;

      // Detached so loading does not write back into the document; otherwise a null Headers would
      // be stored as "".
      txtHeaders.TextChanged -= txtHeaders_TextChanged;
      txtHeaders.Text = doc.Variables.Headers ?? "";
      txtHeaders.TextChanged += txtHeaders_TextChanged;
      // The box is cleared with its handler detached, so the clear never reaches HeaderFile or
      // BasicAuthenticationFile.
      txtAuthenticationFile.TextChanged -= txtAuthenticationFile_TextChanged;
      txtAuthenticationFile.Text = "";
      // Header is the starting mode. If the button was unchecked, checking it raises
      // rbHeader_CheckedChanged, which refills the file and header boxes.
      rbHeader.Checked = true;

      if ( !string.IsNullOrEmpty( doc.Variables.Headers )
           || !string.IsNullOrEmpty( doc.Variables.HeaderFile ) )
      {
        //To trigger an event this needs to change.
        if ( !rbHeader.Checked )
        {
          // Here rbHeader was unchecked, so checking it raises CheckedChanged and the handler
          // runs.
          rbHeader.Checked = true;
        }
        else
        {
          // Here rbHeader was already checked and no event is raised, so the handler is called
          // directly. It does not read its arguments, so null is passed.
          rbHeader_CheckedChanged( rbHeader, null );
        }
      }

      // Reattached before the anonymous step, so later text changes reach the document through
      // txtAuthenticationFile_TextChanged.
      txtAuthenticationFile.TextChanged += txtAuthenticationFile_TextChanged;
      // UseBasicAuthentication is shown through the Anonymous radio button. Checking it unchecks
      // Header in the same group.
      if ( doc.Variables.UseBasicAuthentication )
      {
        rbAnonymous.Checked = true;
      }

      // Set with the handler detached, so the document value is only shown, not written back.
      cbSaveBinaries.CheckedChanged -= cbSaveBinaries_CheckedChanged;
      cbSaveBinaries.Checked = doc.Variables.DoSaveBinaryFiles;
      cbSaveBinaries.CheckedChanged += cbSaveBinaries_CheckedChanged;
    }

    /// <summary>
    ///   Update form
    /// </summary>
    public void UpdateRunSettings()
    {
      // Regression scripts use only the loop count and the save-binaries box; thread count,
      // ramp-up and duration stay as they are. Minimum is 0 here, so the document's loop count
      // must be 0 or more.
      if ( _document.Type == "RegressionScript" )
      {
        pickerLoopCount.ValueChanged -= pickerLoopCount_ValueChanged;
        pickerLoopCount.Minimum = 0;
        pickerLoopCount.Value = _document.Settings.Thread.LoopCount;
        pickerLoopCount.ValueChanged += pickerLoopCount_ValueChanged;
        pickerLoopCount_ValueChanged( pickerLoopCount, EventArgs.Empty );

        cbSaveBinaries.CheckedChanged -= cbSaveBinaries_CheckedChanged;
        cbSaveBinaries.Checked = _document.Variables.DoSaveBinaryFiles;
        cbSaveBinaries.CheckedChanged += cbSaveBinaries_CheckedChanged;

        return;
      }

      // Load-script path. Both pickers require document values of at least 1.
      pickerThreadCount.Value = _document.Settings.Thread.ThreadCount;
      pickerRampUp.Value = _document.Settings.Thread.RampUp;

      // Only negative values count as infinite here, so a loop count of 0 shows as a finite 0.
      bool infiniteLoopCount = _document.Settings.Thread.LoopCount < 0;
      bool infiniteDuration = _document.Settings.Thread.Duration < 0;
      cbInfiniteLoopCount.CheckStateChanged -= cbInfiniteLoopCount_CheckStateChanged;
      cbInfiniteLoopCount.Checked = infiniteLoopCount;
      cbInfiniteLoopCount.CheckStateChanged += cbInfiniteLoopCount_CheckStateChanged;

      pickerLoopCount.Enabled = !infiniteLoopCount;
      pickerLoopCount.ValueChanged -= pickerLoopCount_ValueChanged;
      // Minimum must drop to -1 before Value is set to -1.
      pickerLoopCount.Minimum = pickerLoopCount.Enabled ? 0 : -1;
      // The document value goes in as it stands and must be 0 or more when enabled.
      pickerLoopCount.Value = pickerLoopCount.Enabled ? _document.Settings.Thread.LoopCount : -1;
      pickerLoopCount.ValueChanged += pickerLoopCount_ValueChanged;
      // One manual call writes the final loop count, or -1, into the document.
      pickerLoopCount_ValueChanged( pickerLoopCount, EventArgs.Empty );

      cbInfiniteDuration.CheckStateChanged -= cbInfiniteDuration_CheckStateChanged;
      cbInfiniteDuration.Checked = infiniteDuration;
      cbInfiniteDuration.CheckStateChanged += cbInfiniteDuration_CheckStateChanged;

      pickerDuration.Enabled = !infiniteDuration;
      pickerDuration.ValueChanged -= pickerDuration_ValueChanged;
      pickerDuration.Minimum = pickerDuration.Enabled ? 0 : -1;
      // The same as loop count: -1 when infinite, otherwise the document's duration, which must be
      // 0 or more.
      pickerDuration.Value = pickerDuration.Enabled ? _document.Settings.Thread.Duration : -1;
      pickerDuration.ValueChanged += pickerDuration_ValueChanged;
      pickerDuration_ValueChanged( pickerDuration, EventArgs.Empty );

      // Cleared with its handler detached, so the document's DoSaveBinaryFiles value is left as it
      // is.
      cbSaveBinaries.CheckedChanged -= cbSaveBinaries_CheckedChanged;
      cbSaveBinaries.Checked = false;   //This is off by default, user can turn it one if they are doing a Regression Script.
      cbSaveBinaries.CheckedChanged += cbSaveBinaries_CheckedChanged;
    }

    /// <summary>
    /// Writes starting texts into the pickers, then shows or hides controls for the type. For
    /// "RegressionScript" only the iterations picker, its label and the save-binaries box stay
    /// visible. Any other type shows all four pickers, with infinite duration checked and the
    /// duration picker disabled.
    /// </summary>
    public void SetInitialRunSettingsForScriptType( string type )
    {
      pickerThreadCount.Text = "1";
      pickerRampUp.Text = "1";
      pickerDuration.Text = "-1";
      pickerLoopCount.Text = "1";

      // Every type other than the literal "RegressionScript" takes the load-script layout.
      if ( type == "RegressionScript" )
      {
        // Don't need these
        pickerThreadCount.Enabled = false;
        pickerRampUp.Enabled = false;
        pickerDuration.Enabled = false;

        // Only Loop count
        pickerLoopCount.Enabled = true;

        // Hide
        pickerThreadCount.Visible = false;
        pickerRampUp.Visible = false;
        pickerDuration.Visible = false;
        pickerLoopCount.Visible = true;

        ConcurrentUsersLabel.Visible = false;
        RampUpLabel.Visible = false;
        DurationLabel.Visible = false;
        IterationsLabel.Visible = true;

        // Don't need duration
        cbInfiniteDuration.CheckStateChanged -= cbInfiniteDuration_CheckStateChanged;
        cbInfiniteLoopCount.CheckStateChanged -= cbInfiniteLoopCount_CheckStateChanged;
        // The Checked values are set with both toggle handlers detached, so InfiniteDurationToggle
        // and InfiniteLoopCountToggle do not reset the pickers that were just configured.
        cbInfiniteDuration.Enabled = false;
        cbInfiniteDuration.Checked = true;
        cbInfiniteDuration.Visible = false;
        cbInfiniteLoopCount.Enabled = false;
        cbInfiniteLoopCount.Checked = false;
        cbInfiniteLoopCount.Visible = false;
        cbInfiniteDuration.CheckStateChanged += cbInfiniteDuration_CheckStateChanged;
        cbInfiniteLoopCount.CheckStateChanged += cbInfiniteLoopCount_CheckStateChanged;

        // Save binaries is offered only for regression scripts.
        cbSaveBinaries.Enabled = true;
        cbSaveBinaries.Visible = true;
      }
      else
      {
        //Show these things,
        pickerThreadCount.Enabled = true;
        pickerRampUp.Enabled = true;
        // Disabled because infinite duration is checked below, which leaves loop count as the
        // active limit.
        pickerDuration.Enabled = false;
        pickerLoopCount.Enabled = true;

        pickerThreadCount.Visible = true;
        pickerRampUp.Visible = true;
        pickerDuration.Visible = true;
        pickerLoopCount.Visible = true;

        ConcurrentUsersLabel.Visible = true;
        RampUpLabel.Visible = true;
        DurationLabel.Visible = true;
        IterationsLabel.Visible = true;

        cbInfiniteDuration.CheckStateChanged -= cbInfiniteDuration_CheckStateChanged;
        cbInfiniteLoopCount.CheckStateChanged -= cbInfiniteLoopCount_CheckStateChanged;
        cbInfiniteDuration.Enabled = true;
        // Infinite duration on and infinite loop count off, the same opposite pairing that the
        // toggle methods keep.
        cbInfiniteDuration.Checked = true;
        cbInfiniteDuration.Visible = true;
        cbInfiniteLoopCount.Enabled = true;
        cbInfiniteLoopCount.Checked = false;
        cbInfiniteLoopCount.Visible = true;
        cbInfiniteDuration.CheckStateChanged += cbInfiniteDuration_CheckStateChanged;
        cbInfiniteLoopCount.CheckStateChanged += cbInfiniteLoopCount_CheckStateChanged;

        // Checked is set with its handler attached, so a change to false also clears
        // DoSaveBinaryFiles in the document.
        cbSaveBinaries.Enabled = false;
        cbSaveBinaries.Visible = false;
        cbSaveBinaries.Checked = false;

      }
    }

			#region Update Event Handlers

			/// <summary>
			/// Keeps exactly one limit infinite. Checking infinite loop count sets the loop picker
			/// to -1 and enables the duration picker at 1; unchecking does the reverse. Both
			/// pickers restart at 1 instead of keeping their old value. Example: check it, and the
			/// document gets LoopCount -1 and Duration 1.
			/// </summary>
			private void InfiniteLoopCountToggle()
    {
      pickerLoopCount.Enabled = !cbInfiniteLoopCount.Checked;
      pickerLoopCount.ValueChanged -= pickerLoopCount_ValueChanged;
      // Through this path an editable value must be at least 1, and -1 is allowed only while
      // disabled.
      pickerLoopCount.Minimum = pickerLoopCount.Enabled ? 1 : -1;
      pickerLoopCount.Value = pickerLoopCount.Enabled ? 1 : -1;
      pickerLoopCount.ValueChanged += pickerLoopCount_ValueChanged;
      pickerLoopCount_ValueChanged( pickerLoopCount, EventArgs.Empty );

      //Uncheck infiniteduration, can't have both.
      cbInfiniteDuration.CheckStateChanged -= cbInfiniteDuration_CheckStateChanged;
      // Set with the duration handler detached, so InfiniteDurationToggle does not run and flip
      // this checkbox back.
      cbInfiniteDuration.Checked = !cbInfiniteLoopCount.Checked;

      // The duration picker is enabled exactly when loop count is infinite.
      pickerDuration.Enabled = cbInfiniteLoopCount.Checked;
      pickerDuration.ValueChanged -= pickerDuration_ValueChanged;
      pickerDuration.Minimum = pickerDuration.Enabled ? 1 : -1;
      pickerDuration.Value = pickerDuration.Enabled ? 1 : -1;
      pickerDuration.ValueChanged += pickerDuration_ValueChanged;
      pickerDuration_ValueChanged( pickerDuration, EventArgs.Empty );
      cbInfiniteDuration.CheckStateChanged += cbInfiniteDuration_CheckStateChanged;
    }

    /// <summary>
    /// Mirror of InfiniteLoopCountToggle. Unchecking infinite duration gives Duration 1, checks
    /// infinite loop count and sends LoopCount -1 to the document.
    /// </summary>
    private void InfiniteDurationToggle()
    {
      //Hint at how this checkbox actually works
      pickerDuration.Enabled = !cbInfiniteDuration.Checked;
      pickerDuration.ValueChanged -= pickerDuration_ValueChanged;
      pickerDuration.Minimum = pickerDuration.Enabled ? 1 : -1;
      pickerDuration.Value = pickerDuration.Enabled ? 1 : -1;
      pickerDuration.ValueChanged += pickerDuration_ValueChanged;
      pickerDuration_ValueChanged( pickerDuration, EventArgs.Empty );

      //Uncheck infiniteloop, can't have both.
      cbInfiniteLoopCount.CheckStateChanged -= cbInfiniteLoopCount_CheckStateChanged;
      // Set with the loop handler detached, so the two toggle methods cannot call each other in a
      // loop.
      cbInfiniteLoopCount.Checked = !cbInfiniteDuration.Checked;

      pickerLoopCount.Enabled = cbInfiniteDuration.Checked;
      pickerLoopCount.ValueChanged -= pickerLoopCount_ValueChanged;
      pickerLoopCount.Minimum = pickerLoopCount.Enabled ? 1 : -1;
      pickerLoopCount.Value = pickerLoopCount.Enabled ? 1 : -1;
      pickerLoopCount.ValueChanged += pickerLoopCount_ValueChanged;
      pickerLoopCount_ValueChanged( pickerLoopCount, EventArgs.Empty );
      cbInfiniteLoopCount.CheckStateChanged += cbInfiniteLoopCount_CheckStateChanged;
    }

    #endregion

    #region Events

    /// <summary>
    /// Runs when the user changes the box. Code elsewhere detaches this handler before setting
    /// Checked.
    /// </summary>
    private void cbInfiniteDuration_CheckStateChanged( object sender, EventArgs e )
    {
      InfiniteDurationToggle();
    }

    private void cbInfiniteLoopCount_CheckStateChanged( object sender, EventArgs e )
    {
      InfiniteLoopCountToggle();
    }

    private void ScriptPropertiesForm_Validating( object sender, CancelEventArgs e )
    {
    }

    /// <summary>
    /// Shows an open-file dialog starting at fileName. It returns the chosen path, or fileName
    /// unchanged if the dialog is cancelled, so callers that pass nothing get "" back on cancel.
    /// </summary>
    private static string BrowseForFile( string fileName = "" )
    {
      using ( OpenFileDialog dialog = new OpenFileDialog() )
      {
        dialog.InitialDirectory = fileName;
        //Do not add s===> there is one place where we read cvs and another place where we read csv and cvs >:(
        dialog.Filter = Resources.ScriptPropertiesUserControl_BrowseForFile_Text____txt____txt;
        // Only one path is returned, so multiple selection is turned off.
        dialog.Multiselect = false;
        if ( dialog.ShowDialog() == DialogResult.OK )
        {
          fileName = dialog.FileName;
        }
      }

      return fileName;
    }

    /// <summary>
    /// A cancel returns "", so the existing text is kept.
    /// </summary>
    private void btnBrowseStdRnd_Click( object sender, EventArgs e )
    {
      string result = BrowseForFile();
      if ( !string.IsNullOrEmpty( result ) )
      {
        this.txtStdRand.Text = result;
      }
    }

    private void btnBrowseChartRnd_Click( object sender, EventArgs e )
    {
      string result = BrowseForFile();
      if ( !string.IsNullOrEmpty( result ) )
      {
        this.txtChartRnd.Text = result;
      }
    }

    /// <summary>
    /// Passes the current path, so a cancel returns the same text and the box is effectively left
    /// as it was.
    /// </summary>
    private void btnBrowseAuthenticationFile_Click( object sender, EventArgs e )
    {
      string result = BrowseForFile( this.txtAuthenticationFile.Text );
      if ( !string.IsNullOrEmpty( result ) )
      {
        txtAuthenticationFile.Text = result;
      }
    }

    /// <summary>
    /// Fires for user picks and also when SetFromScriptDocument changes the selection.
    /// </summary>
    private void ddlMethod_SelectedIndexChanged( object sender, EventArgs e )
    {
      _document.Method = Method;
    }

    /// <summary>
    /// Stores the key as an invariant-culture decimal string, so key "12" becomes "12" whatever the
    /// UI culture.
    /// </summary>
    private void ddlGarvovexViewVersion_SelectedIndexChanged( object sender, EventArgs e )
    {
      _document.QvVersion = Version.ToString( CultureInfo.InvariantCulture );
    }

    /// <summary>
    /// Stores the type, then has the main form apply the initial run settings for it.
    /// Program.AppMainForm must already exist when this fires.
    /// </summary>
    private void ddlScriptType_SelectedIndexChanged( object sender, EventArgs e )
    {
      _document.Type = Type;
      Program.AppMainForm.SetInitialRunSettingsForScriptType(Type);
    }

    /// <summary>
    /// The properties apply the -1 and clamping rules, so each setter gets an int.
    /// </summary>
    private void pickerThreadCount_ValueChanged( object sender, EventArgs e )
    {
      _document.SetThreadCount( ThreadCount );
    }

    /// <summary>
    /// Called by hand after silent updates, as well as on user edits.
    /// </summary>
    private void pickerLoopCount_ValueChanged( object sender, EventArgs e )
    {
      _document.SetThreadLoopCount( ThreadLoopCount );
    }

    private void pickerRampUp_ValueChanged( object sender, EventArgs e )
    {
      _document.SetThreadRampUp( ThreadRampUp );
    }

    private void pickerDuration_ValueChanged( object sender, EventArgs e )
    {
      _document.SetThreadDuration( ThreadDuration );
    }

    /// <summary>
    /// Every text box handler writes its text as typed, with no validation of the path.
    /// </summary>
    private void txtLogFile_TextChanged( object sender, EventArgs e )
    {
      var txtSender = sender as TextBox;
      if ( txtSender != null )
        _document.Variables.LogFile = txtSender.Text;
    }

    private void txtStdRand_TextChanged( object sender, EventArgs e )
    {
      var txtSender = sender as TextBox;
      if ( txtSender != null )
        _document.Variables.StandardRand = txtSender.Text;
    }

    private void txtChartRnd_TextChanged( object sender, EventArgs e )
    {
      var txtSender = sender as TextBox;
      if ( txtSender != null )
        _document.Variables.ChartRand = txtSender.Text;
    }

    /// <summary>
    /// One text box serves two fields: HeaderFile when Header is checked, BasicAuthenticationFile
    /// when Anonymous is checked. With neither checked, nothing is written.
    /// </summary>
    private void txtAuthenticationFile_TextChanged( object sender, EventArgs e )
    {
      var txtSender = sender as TextBox;
      if ( txtSender == null )
      {
        return;
      }

      if ( rbHeader.Checked )
      {
        _document.Variables.HeaderFile = txtSender.Text;
      }
      else if ( rbAnonymous.Checked )
      {
        _document.Variables.BasicAuthenticationFile = txtSender.Text;
      }
    }

    private void txtHeaders_TextChanged( object sender, EventArgs e )
    {
      var txtSender = sender as TextBox;
      if ( txtSender != null )
        _document.Variables.Headers = txtSender.Text;
    }

    private void txtURL_TextChanged( object sender, EventArgs e )
    {
      var txtSender = sender as TextBox;
      if ( txtSender != null )
        _document.Settings.DocumentUrl = txtSender.Text;
    }

    /// <summary>
    /// The path box and browse button are usable only while the list is in use.
    /// </summary>
    private void cbUseReducedDocument_CheckStateChanged_1( object sender, EventArgs e )
    {
      var chbxSender = sender as CheckBox;
      if ( chbxSender == null )
        return;

      _document.Variables.UseReducedDocumentList = chbxSender.Checked;
      txtReducedDocument.Enabled = chbxSender.Checked;
      btnBrowseReducedDocumentList.Enabled = chbxSender.Checked;
    }

    private void txtReducedDocument_TextChanged( object sender, EventArgs e )
    {
      var txtSender = sender as TextBox;
      if ( txtSender != null )
        _document.Variables.ReducedDocumentListFile = txtSender.Text;
    }

    private void btnBrowseReducedDocumentList_Click_1( object sender, System.EventArgs e )
    {
      string result = BrowseForFile();
      if ( !string.IsNullOrEmpty( result ) )
      {
        this.txtReducedDocument.Text = result;
      }
    }

    /// <summary>
    /// Unchecking clears SectionAccessFile in the document but leaves the path in the box. Checking
    /// again copies that text back, so a path survives a toggle off and on.
    /// </summary>
    private void cbSectionAccess_CheckChanged( object sender, EventArgs e )
    {
      var chbxSender = sender as CheckBox;

      if ( chbxSender == null )
      {
        return;
      }

      if ( this.txtSectionAccessFile != null )
        this.txtSectionAccessFile.Enabled = chbxSender.Checked;
      if ( this.btnBrowseSectionAccessFile != null )
        this.btnBrowseSectionAccessFile.Enabled = chbxSender.Checked;
      if ( this.txtSectionAccessFile != null )
        _document.Variables.SectionAccessFile = chbxSender.Checked ? this.txtSectionAccessFile.Text : "";

      _document.Variables.UseSectionAccess = chbxSender.Checked;
    }

    /// <summary>
    /// Starts the dialog from the current path, and a cancel returns that same text.
    /// </summary>
    private void btnBrowseSAFile_Click( object sender, EventArgs e )
    {
      string result = BrowseForFile( this.txtSectionAccessFile.Text );
      if ( !string.IsNullOrEmpty( result ) )
      {
        this.txtSectionAccessFile.Text = result;
      }
    }

    /// <summary>
    /// Runs on both check and uncheck. On check, it fills the file and header boxes, and the boxes'
    /// TextChanged handlers write those values into the document. On uncheck, it saves the box
    /// contents to the document unless a load is in progress, then clears the header box silently.
    /// </summary>
    private void rbHeader_CheckedChanged( object sender, EventArgs e )
    {
      if ( FileLabel != null )
        FileLabel.Visible = rbHeader.Checked;

      if ( txtAuthenticationFile != null )
      {
        txtAuthenticationFile.Visible = rbHeader.Checked;
        txtAuthenticationFile.Enabled = rbHeader.Checked;

        if ( rbHeader.Checked )
        {
          // The defaults are used only when both document fields are blank and GetHeaderDefaults
          // returns true. Because of the short-circuit, the else branch always has assigned out
          // values.
          if ( !string.IsNullOrWhiteSpace( _document.Variables.HeaderFile )
               || !string.IsNullOrWhiteSpace( _document.Variables.Headers )
               || !DefaultDocumentValues.GetHeaderDefaults( out string defaultFileName, out string defaultHeader ) )
          {
            txtAuthenticationFile.Text = _document.Variables.HeaderFile;
            txtHeaders.Text = _document.Variables.Headers;
          }
          else
          {
            txtAuthenticationFile.Text = defaultFileName;
            txtHeaders.Text = defaultHeader;
          }

          _document.Variables.Authentication = ScriptVariables.AuthenticationType.Header;
        }
        else
        {
          // During a load the document's header values are kept and not overwritten by the boxes.
          if ( !_document.IsLoadingDocument )
          {
            _document.Variables.HeaderFile = txtAuthenticationFile.Text;
            _document.Variables.Headers = txtHeaders.Text;
          }

          txtHeaders.TextChanged -= txtHeaders_TextChanged;
          txtHeaders.Text = "";
          txtHeaders.TextChanged += txtHeaders_TextChanged;
        }
      }

      if ( btnBrowseAuthenticationFile != null )
      {
        btnBrowseAuthenticationFile.Visible = rbHeader.Checked;
        btnBrowseAuthenticationFile.Enabled = rbHeader.Checked;
      }

      if ( HeaderLabel != null )
        HeaderLabel.Visible = rbHeader.Checked;
      if ( txtHeaders != null )
      {
        txtHeaders.Visible = rbHeader.Checked;
        txtHeaders.Enabled = rbHeader.Checked;
      }
    }


    /// <summary>
    /// Shows the file controls while Anonymous is checked and fills the path box from
    /// BasicAuthenticationFile. If that is blank, it uses the anonymous default file, when one is
    /// available.
    /// </summary>
    private void rbAnonymous_CheckedChanged( object sender, EventArgs e )
    {
      var rbSender = sender as RadioButton;

      if ( rbSender == null )
      {
        return;
      }

      if ( FileLabel != null )
        FileLabel.Visible = rbSender.Checked;

      if ( txtAuthenticationFile != null )
      {
        txtAuthenticationFile.Visible = rbSender.Checked;
        txtAuthenticationFile.Enabled = rbSender.Checked;

        // GetAnonymousDefaults is consulted only when the document has no file. When it returns
        // false, the blank document value is shown.
        if ( !string.IsNullOrWhiteSpace( _document.Variables.BasicAuthenticationFile )
             || !DefaultDocumentValues.GetAnonymousDefaults( out string defaultFileName ) )
        {
          txtAuthenticationFile.Text = _document.Variables.BasicAuthenticationFile;
        }
        else
        {
          txtAuthenticationFile.Text = defaultFileName;
        }

        _document.Variables.Authentication = ScriptVariables.AuthenticationType.Anonymous;
      }

      if ( btnBrowseAuthenticationFile != null )
      {
        btnBrowseAuthenticationFile.Visible = rbSender.Checked;
        btnBrowseAuthenticationFile.Enabled = rbSender.Checked;
      }
    }

    private void txtSectionAccessFile_TextChanged( object sender, EventArgs e )
    {
      var txtSender = sender as TextBox;

      if ( txtSender == null )
      {
        return;
      }

      _document.Variables.SectionAccessFile = txtSender.Text;
    }

    /// <summary>
    /// A dropped file list wins over text, and only its first path is used. Setting Text raises the
    /// box's TextChanged handler, which stores the value in the document.
    /// </summary>
    private void txtCopyFileDrop_DragDrop( object sender, DragEventArgs e )
    {
      var txtDropArea = sender as TextBox;

      if ( txtDropArea == null )
        return;

      if ( e.Data.GetDataPresent( DataFormats.FileDrop ) )
      {
        string[] fileNames = (string[]) e.Data.GetData( DataFormats.FileDrop, false );
        txtDropArea.Text = fileNames[0];
        return;
      }

      if ( e.Data.GetDataPresent( DataFormats.Text ) )
      {
        string text = (string) e.Data.GetData( DataFormats.Text, false );
        txtDropArea.Text = text;
      }
    }

    /// <summary>
    /// Only files or text get the Copy effect; None rejects the drop before DragDrop runs.
    /// </summary>
    private void txtAllowTextAndFile_DragEnter( object sender, DragEventArgs e )
    {
      if ( e.Data.GetDataPresent( DataFormats.FileDrop ) || e.Data.GetDataPresent( DataFormats.Text ) )
        e.Effect = DragDropEffects.Copy;
      else
        e.Effect = DragDropEffects.None;
    }

    /// <summary>
    /// Records Webticket only when the button becomes checked. The designer creates it hidden and
    /// disabled.
    /// </summary>
    private void rbWebticket_CheckChanged( object sender, EventArgs e )
    {
      RadioButton rbSender = sender as RadioButton;

      if ( rbSender == null )
      {
        return;
      }

      if ( rbSender.Checked )
      {
        _document.Variables.Authentication = ScriptVariables.AuthenticationType.Webticket;
      }
    }

    /// <summary>
    /// Reads the checkbox directly, so it also works when called without an event source.
    /// </summary>
    private void cbSaveBinaries_CheckedChanged( object sender, EventArgs e )
    {
      _document.Variables.DoSaveBinaryFiles = cbSaveBinaries.Checked;
    }

    /// <summary>
    /// Also writes on key release, so typed digits reach the document along with ValueChanged. It
    /// sends whatever Value the picker holds at that moment.
    /// </summary>
    private void pickerThreadCount_KeyUp( object sender, KeyEventArgs e )
    {
      _document.SetThreadCount( ThreadCount );
    }

    private void pickerLoopCount_KeyUp( object sender, KeyEventArgs e )
    {
      _document.SetThreadLoopCount( ThreadLoopCount );
    }

    private void pickerRampUp_KeyUp( object sender, KeyEventArgs e )
    {
      _document.SetThreadRampUp( ThreadRampUp );
    }

    private void pickerDuration_KeyUp( object sender, KeyEventArgs e )
    {
      _document.SetThreadDuration( ThreadDuration );
    }

    /// <summary>
    /// Each help link opens the page named by its resource, using the same file pattern.
    /// </summary>
    private void headerHelpLinkLabel_LinkClicked( object sender, LinkLabelLinkClickedEventArgs e )
    {
      HelpFunctions.OpenHelp( @"QVScalabilityTools.*", Resources.DocPageHeader, "" );
    }

    private void AnonymousHelpLinkLabel_LinkClicked( object sender, LinkLabelLinkClickedEventArgs e )
    {
      HelpFunctions.OpenHelp( @"QVScalabilityTools.*", Resources.DocPageAnonymous, "" );
    }

    private void WebticketHelpLinkLabel_LinkClicked( object sender, LinkLabelLinkClickedEventArgs e )
    {
      HelpFunctions.OpenHelp( @"QVScalabilityTools.*", Resources.DocPageWebticket, "" );
    }

    /// <summary>
    /// Each hover handler creates a ToolTip and attaches the control's resource text to it, so the
    /// tip appears while the pointer rests on the control.
    /// </summary>
    private void rbHeader_MouseHover( object sender, EventArgs e )
    {
      ToolTip toolTip1 = new ToolTip();
      toolTip1.SetToolTip( this.rbHeader, Resources.Tooltip_Header );
    }

    private void rbAnonymous_MouseHover( object sender, EventArgs e )
    {
      ToolTip toolTip1 = new ToolTip();
      toolTip1.SetToolTip( this.rbAnonymous, Resources.Tooltip_Anonymous );
    }

    private void rbWebticket_MouseHover( object sender, EventArgs e )
    {
      ToolTip toolTip1 = new ToolTip();
      toolTip1.SetToolTip( this.rbWebticket, Resources.Tooltip_Webticket );
    }

    /// <summary>
    /// The help link labels reuse the same tooltip texts as their radio buttons.
    /// </summary>
    private void headerHelpLinkLabel_MouseHover( object sender, EventArgs e )
    {
      ToolTip toolTip1 = new ToolTip();
      toolTip1.SetToolTip( this.headerHelpLinkLabel, Resources.Tooltip_Header );
    }

    private void AnonymousHelpLinkLabel_MouseHover( object sender, EventArgs e )
    {
      ToolTip toolTip1 = new ToolTip();
      toolTip1.SetToolTip( this.AnonymousHelpLinkLabel, Resources.Tooltip_Anonymous );
    }

    private void WebticketHelpLinkLabel_MouseHover( object sender, EventArgs e )
    {
      ToolTip toolTip1 = new ToolTip();
      toolTip1.SetToolTip( this.WebticketHelpLinkLabel, Resources.Tooltip_Webticket );
    }

    private void cbSectionAccess_MouseHover( object sender, EventArgs e )
    {
      ToolTip toolTip1 = new ToolTip();
      toolTip1.SetToolTip( this.cbSectionAccess, Resources.Tooltip_SectionAccess );
    }

    private void FileLabel_MouseHover( object sender, EventArgs e )
    {
      ToolTip toolTip1 = new ToolTip();
      toolTip1.SetToolTip( this.FileLabel, Resources.Tooltip_FileLabel );
    }

    private void HeaderLabel_MouseHover( object sender, EventArgs e )
    {
      ToolTip toolTip1 = new ToolTip();
      toolTip1.SetToolTip( this.HeaderLabel, Resources.Tooltip_HeaderLabel );
    }

    private void LogFileLabel_MouseHover( object sender, EventArgs e )
    {
      ToolTip toolTip1 = new ToolTip();
      toolTip1.SetToolTip( this.LogFileLabel, Resources.Tooltip_LogFileLabel );
    }

    private void randomFile2Label_MouseHover( object sender, EventArgs e )
    {
      ToolTip toolTip1 = new ToolTip();
      toolTip1.SetToolTip( this.randomFile2Label, Resources.Tooltip_randomFile2Label );
    }

    private void cbUseReducedDocument_MouseHover( object sender, EventArgs e )
    {
      ToolTip toolTip1 = new ToolTip();
      toolTip1.SetToolTip( this.cbUseReducedDocument, Resources.Tooltip_UseReducedDocument );
    }

    private void DocumentURLLabel_MouseHover( object sender, EventArgs e )
    {
      ToolTip toolTip1 = new ToolTip();
      toolTip1.SetToolTip( this.DocumentURLLabel, Resources.Tooltip_DocumentURLLabel );
    }

    private void ScriptTypeLabel_MouseHover( object sender, EventArgs e )
    {
      ToolTip toolTip1 = new ToolTip();
      toolTip1.SetToolTip( this.ScriptTypeLabel, Resources.Tooltip_ScriptTypeLabel );
    }

    private void GarvovexViewVersionLabel_MouseHover( object sender, EventArgs e )
    {
      ToolTip toolTip1 = new ToolTip();
      toolTip1.SetToolTip( this.GarvovexViewVersionLabel, Resources.Tooltip_GarvovexViewVersionLabel );
    }

    private void MethodLabel_MouseHover( object sender, EventArgs e )
    {
      ToolTip toolTip1 = new ToolTip();
      toolTip1.SetToolTip( this.MethodLabel, Resources.Tooltip_MethodLabel );
    }

    private void DurationLabel_MouseHover( object sender, EventArgs e )
    {
      ToolTip toolTip1 = new ToolTip();
      toolTip1.SetToolTip( this.DurationLabel, Resources.Tooltip_DurationLabel );
    }

    private void RampUpLabel_MouseHover( object sender, EventArgs e )
    {
      ToolTip toolTip1 = new ToolTip();
      toolTip1.SetToolTip( this.RampUpLabel, Resources.Tooltip_RampUpLabel );
    }

    private void IterationsLabel_MouseHover( object sender, EventArgs e )
    {
      ToolTip toolTip1 = new ToolTip();
      toolTip1.SetToolTip( this.IterationsLabel, Resources.Tooltip_IterationsLabel );
    }

    private void ConcurrentUsersLabel_MouseHover( object sender, EventArgs e )
    {
      ToolTip toolTip1 = new ToolTip();
      toolTip1.SetToolTip( this.ConcurrentUsersLabel, Resources.Tooltip_ConcurrentUsersLabel );
    }

    private void randomFile1Label_MouseHover( object sender, EventArgs e )
    {
      ToolTip toolTip1 = new ToolTip();
      toolTip1.SetToolTip( this.randomFile1Label, Resources.Tooltip_randomFile1Label );
    }

    /// <summary>
    /// The save-binaries tooltip only matters while the box is visible, which is for regression
    /// scripts.
    /// </summary>
    private void cbSaveBinaries_MouseHover( object sender, EventArgs e )
    {
      ToolTip toolTip1 = new ToolTip();
      toolTip1.SetToolTip( this.cbSaveBinaries, Resources.Tooltip_cbSaveBinaries );
    }
    #endregion
	}
}

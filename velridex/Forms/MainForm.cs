using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using velridex.Document;
using velridex.DravaLix.wpf;
using velridex.Properties;
using velridex.UserControls;
using velridex.VelteLin.WPF;

namespace velridex.Forms
{
  /// <summary>
  /// Main window: script properties, the action editor and the run list in tabs, with a menu that
  /// reaches the document, generation, run and tool windows.
  /// </summary>
  public class MainForm : Form
  {
    internal readonly TabControl tabControlMain = new TabControl { Dock = DockStyle.Fill };
    private readonly ScriptDocument _document;
    private readonly ScriptPropertiesUserControl _scriptProperties;
    // The WPF controls are reached through their hosts, so no field of this form has a WPF type
    // and the form's type loads where WPF does not (the document model refers to it).
    private readonly Control _selectActionsHost;
    private readonly Control _runScriptsHost;
    private readonly TabPage _tabRun;

    public MainForm(ScriptDocument document)
    {
      _document = document;
      Icon = Resources.script32px;
      ClientSize = new System.Drawing.Size(1100, 760);
      StartPosition = FormStartPosition.CenterScreen;

      _scriptProperties = new ScriptPropertiesUserControl(document) { Dock = DockStyle.Fill };
      _selectActionsHost = new ElementHost { Dock = DockStyle.Fill, Child = new SelectActionsWPFUserControl(document) };
      _runScriptsHost = new ElementHost { Dock = DockStyle.Fill, Child = new RunScriptsUserControlWPF() };

      var tabProperties = new TabPage(Resources.MainForm_TabProperties) { Name = "tabProperties", AutoScroll = true };
      tabProperties.Controls.Add(_scriptProperties);
      var tabActions = new TabPage(Resources.MainForm_TabActions) { Name = "tabActions" };
      tabActions.Controls.Add(_selectActionsHost);
      _tabRun = new TabPage(Resources.MainForm_TabRun) { Name = "tabRun" };
      _tabRun.Controls.Add(_runScriptsHost);
      tabControlMain.TabPages.AddRange(new[] { tabProperties, tabActions, _tabRun });

      var menu = new MenuStrip();
      menu.Items.Add(Menu(Resources.MainForm_MenuFile,
        Item(Resources.MainForm_MenuNew, NewDocument, Keys.Control | Keys.N),
        Item(Resources.MainForm_MenuOpen, OpenDocument, Keys.Control | Keys.O),
        Item(Resources.MainForm_MenuSave, () => Program.ProgramManager.SaveScriptDocument(), Keys.Control | Keys.S),
        Item(Resources.MainForm_MenuSaveAs, () => Program.ProgramManager.SaveScriptDocumentAs()),
        new ToolStripSeparator(),
        Item(Resources.MainForm_MenuExit, Close)));
      menu.Items.Add(Menu(Resources.MainForm_MenuScript,
        Item(Resources.MainForm_MenuGenerate, ScriptDocument.ExportScript, Keys.F6),
        Item(Resources.MainForm_MenuRun, RunScript, Keys.F5)));
      menu.Items.Add(Menu(Resources.MainForm_MenuTools,
        Item(Resources.MainForm_MenuCompareRegression, () => new RegressionComparePopup().Show()),
        Item(Resources.MainForm_MenuServerInfo, () => ShowWindow(new GetServerInfoPopup())),
        Item(Resources.MainForm_MenuCollectLogs, () => ShowWindow(new LogGetterWPFWindow())),
        new ToolStripSeparator(),
        Item(Resources.MainForm_MenuSettings, () => new EditSettingsDialog().ShowDialog())));
      menu.Items.Add(Menu(Resources.MainForm_MenuHelp, Item(Resources.MainForm_MenuHelp, () => HelpFunctions.OpenHelp(), Keys.F1)));

      Controls.Add(tabControlMain);
      Controls.Add(menu);
      MainMenuStrip = menu;

      _document.Changed += doc => doc.IsSaved = false;
      Program.ProgramManager.OnScriptDocumentSaved += ScriptDocumentSaved;
    }

    private SelectActionsWPFUserControl SelectActions => (SelectActionsWPFUserControl)((ElementHost)_selectActionsHost).Child;

    private RunScriptsUserControlWPF RunScripts => (RunScriptsUserControlWPF)((ElementHost)_runScriptsHost).Child;

    private static ToolStripMenuItem Menu(string text, params ToolStripItem[] items)
    {
      var menu = new ToolStripMenuItem(text);
      menu.DropDownItems.AddRange(items);
      return menu;
    }

    private static ToolStripMenuItem Item(string text, Action action, Keys keys = Keys.None)
    {
      return new ToolStripMenuItem(text, null, (s, e) => action()) { ShortcutKeys = keys };
    }

    /// <summary>
    /// Shows a WPF window modeless; keyboard input reaches it only with the interop enabled.
    /// </summary>
    private static void ShowWindow(System.Windows.Window window)
    {
      ElementHost.EnableModelessKeyboardInterop(window);
      window.Show();
    }

    /// <summary>
    /// Loads the first document; it runs after construction because loading calls back into the
    /// form through Program.AppMainForm.
    /// </summary>
    public void PostConstructActions()
    {
      Program.ProgramManager.NewDocument();
      UpdateCommonComponentsOnOpenOrNew();
    }

    public void SetTitle(ScriptDocument document)
    {
      // Nested documents (a test loop's steps) are not the one this window shows.
      if (document != _document)
        return;
      var name = string.IsNullOrEmpty(document.FilePath) ? Resources.MainForm_Untitled : Path.GetFileName(document.FilePath);
      Text = string.Format(Resources.MainForm_Title, name, document.IsSaved ? "" : "*");
    }

    public void SetInitialRunSettingsForScriptType(string type)
    {
      _scriptProperties.SetInitialRunSettingsForScriptType(type);
      SelectActions.SetInitialRunSettingsForScriptType(type);
    }

    public void UpdateCommonComponentsOnOpenOrNew()
    {
      SelectActions.OnNewOrOpen();
      _scriptProperties.UpdateRunSettings();
      SetTitle(_document);
    }

    /// <summary>
    /// Offers to save an unsaved document; false means the user cancelled or saving failed.
    /// </summary>
    private bool MaySetDocumentAside()
    {
      if (_document.IsSaved)
        return true;
      switch (MessageBox.Show(Resources.savefile_mandatory_question, Resources.Question, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question))
      {
        case DialogResult.Yes:
          return Program.ProgramManager.SaveScriptDocument();
        case DialogResult.No:
          return true;
        default:
          return false;
      }
    }

    private void NewDocument()
    {
      if (!MaySetDocumentAside())
        return;
      Program.ProgramManager.NewDocument();
      UpdateCommonComponentsOnOpenOrNew();
    }

    private void OpenDocument()
    {
      if (!MaySetDocumentAside())
        return;
      var loaded = false;
      ScriptDocumentLoadedEvent onLoad = doc => loaded = true;
      _document.Load += onLoad;
      Program.ProgramManager.OpenScriptDocument();
      _document.Load -= onLoad;
      if (loaded)
        UpdateCommonComponentsOnOpenOrNew();
    }

    /// <summary>
    /// Saves, then adds the script to the run list and starts it.
    /// </summary>
    private void RunScript()
    {
      if (!Program.ProgramManager.SaveScriptDocument())
        return;
      tabControlMain.SelectedTab = _tabRun;
      _document.ExecuteScript(RunScripts, true);
    }

    private void ScriptDocumentSaved(ScriptDocument document)
    {
      document.IsSaved = true;
      // Items in the run list that point at the saved file show its new settings.
      RunScripts.UpdateRunScenarioVisualItems();
    }

    protected override void OnClosing(CancelEventArgs e)
    {
      base.OnClosing(e);
      if (e.Cancel)
        return;
      if (!MaySetDocumentAside())
      {
        e.Cancel = true;
        return;
      }
      RunScripts.AbortScenario();
    }
  }
}

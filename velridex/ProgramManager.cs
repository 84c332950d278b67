/*
 * Owns the one script document the editor works on and runs the new, open and save flows on it in
 * place, so MainForm, which gets the same instance in Program, sees every change. The constructor
 * records the current thread's dispatcher, starts logging and reads settings before creating the
 * document. Opening loads XML into the document and marks it saved. Saving first builds XML
 * through PrepareXML, then writes to the known path or asks for one, and raises
 * OnScriptDocumentSaved only after a write succeeds.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Threading;
using System.Xml;
using velridex.Document;
using velridex.Forms;
using System.Windows.Forms;
using velridex.VelteLin;
using velridex.RunScenario;
using MessageBox = System.Windows.Forms.MessageBox;

namespace velridex
{
  /// <summary>
  /// Managing the generation of the regression script
  /// </summary>
  public class ProgramManager
  {
    /// <summary>
    /// Readonly, so NewDocument and OpenScriptDocument reload or clear this instance rather than
    /// replacing it.
    /// </summary>
    private readonly Document.ScriptDocument _scriptDocument;
    /// <summary>
    /// Set only by the OpenScriptDocument overload and reset by NewDocument; when not null,
    /// SaveScriptDocumentAs offers to point this item at the newly saved file.
    /// </summary>
    private RunScenarioItem _scriptOpenedFromRunScenarioItem;
    public event OnScriptDocumentSaved OnScriptDocumentSaved;

    /// <summary>
    /// Static, so each new ProgramManager overwrites the dispatcher seen through MainDispatcher.
    /// </summary>
    private static Dispatcher _mainDispatcher;

    public ScriptDocument ScriptDocument
    {
      get { return _scriptDocument; }
    }

    /// <summary>
    /// Gets the UiDispatcher (Dispatcher of main GUI thread). 
    /// Use to check for multithreading calls to UI.
    /// </summary>
    public static Dispatcher MainDispatcher { get { return _mainDispatcher; } }

    public ProgramManager()
    {
      _mainDispatcher = Dispatcher.CurrentDispatcher; //Initialize the dispatcher to make even the program manager able to tell if calling from the GUI thread or not
      Logger.StartLog(Program.ApplicationStartupPath, String.Empty);
      // A settings read that returns false is reported, but construction still goes on and the
      // document is still created.
      if (!GuiSettings.ReadSettingsFromXML())
      {
        MessageOutput.OutputMessage(Properties.Resources.Error_reading_settings_file__file_corrupt_,  MessageOutput.MsgType.Error);
      }
      _scriptDocument = new Document.ScriptDocument();      
    }

    public void NewDocument()
    {
      Logger.Log("Creating new document");
      // The document is flagged saved and detached from any run scenario item before the template
      // is loaded.
      _scriptDocument.IsSaved = true;
      _scriptOpenedFromRunScenarioItem = null;
      try
      {
        XmlDocument doc = new XmlDocument();
        // If the template is missing, cannot be parsed, or LoadFromXML returns false, the document
        // is cleared instead, so a new document always starts from a known state.
        doc.Load(System.Windows.Forms.Application.StartupPath + "\\GuiGenerator\\default.xml");
        if (!_scriptDocument.LoadFromXML(doc, null))
          _scriptDocument.Clear();
      }
      catch (Exception ex)
      {
        Logger.Log(ex, "ProgramManager::NewDocument");
        _scriptDocument.Clear();
      }
    }

    public void OpenScriptDocument()
    {
      using (OpenFileDialog ofd = new OpenFileDialog())
      {
        ofd.Filter = Properties.Resources.XML_files____xml____xml;
        ofd.InitialDirectory = System.Windows.Forms.Application.StartupPath + "\\SourceXMLs";

        try
        {
          // Cancelling returns without touching the current document.
          if (ofd.ShowDialog() != DialogResult.OK)
            return;
          try
          {
            // Rejects blank paths and paths whose full form has no parent directory, such as a
            // drive root.
            if (!XmlScriptHasValidFolder(ofd.FileName))
            {
              Logger.Log(@"ProgramManager::OpenScriptDocument: Illegal folder for xmlscript - " + ofd.FileName);
              MessageOutput.OutputMessage(Properties.Resources.Illegal_directory__ + Path.GetDirectoryName(ofd.FileName) + "." + Environment.NewLine + Environment.NewLine + Properties.Resources.Files_must_be_located_in_ + System.Windows.Forms.Application.StartupPath + @"\SourceXMLs", MessageOutput.MsgType.Error);
              return;
            }

            XmlDocument doc = new XmlDocument();
            doc.Load(ofd.FileName);
            OpenScriptDocument(doc, ofd.FileName);
          }
          catch (Exception ex)
          {
            // Load or parse failures are only logged; the user gets no message and the current
            // document may already be partly changed.
            Logger.Log(ex, "ProgramManager::OpenScriptDocument");
          }
        }
        finally
        {
          ofd.Dispose();
        }
      }
    }

    /// <summary>
    /// Callers that pass a run scenario item tie the document to that item for a later Save As.
    /// </summary>
    public void OpenScriptDocument(XmlDocument doc, string filename, RunScenarioItem runScenarioItem = null)
    {
      _scriptOpenedFromRunScenarioItem = runScenarioItem;
      // The name check runs before loading, while the content check runs after it because it
      // inspects the loaded document.
      WarnAboutScriptFileName(filename);
      _scriptDocument.LoadFromXML(doc, filename);
      _scriptDocument.IsSaved = true;
      WarnAboutScriptContent();

		}

    /// <summary>
    /// Returns null after already showing the user an error, so callers only need to stop on null.
    /// </summary>
    private XmlDocument PrepareXML()
    {
      XmlDocument doc;

      try
      {
        doc = new XmlDocument();
        XmlNode root = _scriptDocument.ToXML(doc);
        doc.AppendChild(root);
      }
      catch (ScriptDocumentException ex)
      {
        doc = null;

        StringBuilder errorText = new StringBuilder();

        // Each error is put on its own line; errors "A" and "B" give "A\nB\n" after the prefix.
        foreach (ScriptDocumentError err in ex.Errors)
        {
          errorText.Append(err.Message);
          errorText.Append("\n");
        }

        MessageBox.Show(Properties.Resources.Could_not_save_error + errorText, Properties.Resources.Error, MessageBoxButtons.OK);

      }
      catch (Exception ex)
      {
        doc = null;

        Logger.Log(ex, "ProgramManager::SaveScriptDocument - Failed to save file.");
        MessageBox.Show(Properties.Resources.An_error_occured_while_saving_the_file, Properties.Resources.Error, MessageBoxButtons.OK);
      }

      return doc;
    }

    public bool SaveScriptDocument(bool askUserToSave = false)
    {
      if (_scriptDocument == null)
        return false;

      var fileSaveSucceeded = false;

      // Answering no to the question returns false without building or writing anything.
      if (askUserToSave)
        if (!MessageOutput.OutputMessage(Properties.Resources.savefile_mandatory_question, MessageOutput.MsgType.Question))
          return false;

      XmlDocument doc = PrepareXML();

      if (doc == null)
        return false;

      // With no stored path, Save As asks for one and raises OnScriptDocumentSaved itself, so the
      // event fires only once per save.
      if (!String.IsNullOrEmpty(_scriptDocument.FilePath)) //If we have a valid file, save straight away.
      {
        try
        {
          WarnAboutScriptFileName(_scriptDocument.FilePath);
          WarnAboutScriptContent();

          doc.Save(_scriptDocument.FilePath);
          fileSaveSucceeded = true;
        }
        catch (Exception ex)
        {
          // A failed write is only logged; the method returns false and the event is not raised.
          Logger.Log(ex, "ProgramManager::SaveScriptDocument");
        }

        if (fileSaveSucceeded && OnScriptDocumentSaved != null)
        {
          OnScriptDocumentSaved(_scriptDocument);
        }
      }
      else //Else use the save as dialog first.
      {
        fileSaveSucceeded = SaveScriptDocumentAs();
      }

      return fileSaveSucceeded;
    }

    public static void WarnAboutScriptFileName(string filename)
    {
      // Only the file name without extension is checked, so "my_script.xml" warns but
      // "C:\a_b\script.xml" does not.
      if (Path.GetFileNameWithoutExtension(filename) != null && Path.GetFileNameWithoutExtension(filename).Contains("_"))
        MessageBox.Show(Properties.Resources.Warning__Filename_contains_underscore, Properties.Resources.Warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
    }

    private void WarnAboutScriptContent()
    {
      // Warns when the document does not contain "Open Document".
      if (!ScriptDocument.Contains("Open Document"))
        MessageOutput.OutputMessage(Properties.Resources.Warning_NoOpenDocumentAction, MessageOutput.MsgType.Warning);
      // Header values are checked only for NTLM authentication.
      if (ScriptDocument.Variables.Authentication == Document.ScriptVariables.AuthenticationType.NTLM)
      {
        if (String.IsNullOrEmpty(ScriptDocument.Variables.Headers))
          MessageOutput.OutputMessage("No headers defined in script", MessageOutput.MsgType.Warning);
        if (String.IsNullOrEmpty(ScriptDocument.Variables.HeaderFile))
          MessageOutput.OutputMessage("No header file defined in script", MessageOutput.MsgType.Warning);
      }
    }
    
		public bool SaveScriptDocumentAs()
    {
      if (_scriptDocument == null)
        return false;
      var savingSucceeded = false;

      // XML is built before the dialog, so a document that cannot be serialized never prompts for
      // a file name.
      var doc = PrepareXML();

      if (doc == null)
        return false;

      using (SaveFileDialog sfd = new SaveFileDialog())
      {
        sfd.Filter = Properties.Resources.XML_files____xml____xml;
        sfd.InitialDirectory = new DirectoryInfo(System.Windows.Forms.Application.StartupPath).FullName + @"\SourceXMLs\";
        // The SourceXMLs folder is created if it is missing, so the dialog can open in it.
        if (!Directory.Exists(sfd.InitialDirectory))
          Directory.CreateDirectory(sfd.InitialDirectory);

        if (sfd.ShowDialog() == DialogResult.OK)
        {
          var fileName = sfd.FileName;
          WarnAboutScriptFileName(fileName);
          WarnAboutScriptContent();
          try
          {
            doc.Save(fileName);
            // A failure to repoint the run scenario item is logged and shown, but the save still
            // counts as successful.
            if(_scriptOpenedFromRunScenarioItem != null && MessageBox.Show(Properties.Resources.Update_item_in_execution_to_new_script_, Properties.Resources.Question, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
              try
              {
                _scriptOpenedFromRunScenarioItem.XmlFileInfo = new FileInfo(fileName);
              }
              catch(Exception ex)
              {
                Logger.Log(ex, "ProgramManager::SaveScriptDocumentAs");
                MessageBox.Show(String.Format(Properties.Resources.Error_updating_execution_item__Original_errormessage__, Environment.NewLine, ex.Message), Properties.Resources.Error, MessageBoxButtons.OK, MessageBoxIcon.Hand);
              }
            }
            // Storing the path makes the next SaveScriptDocument write in place without a dialog.
            _scriptDocument.FilePath = fileName;
            savingSucceeded =  true;
          }
          catch (Exception ex)
          {
            Logger.Log(ex, "ProgramManager::SaveScriptDocumentAs");
          }
        }

      }

      if (savingSucceeded && OnScriptDocumentSaved != null)
      {
        OnScriptDocumentSaved(_scriptDocument);
      }
      
      return savingSucceeded;
    }

    /// <summary>
    /// Checks whether the source xml path has a resolvable folder.
    /// </summary>
    /// <param name="filepath">The full path to the file</param>
    /// <returns>Does the path resolve to a directory?</returns>

    public static bool XmlScriptHasValidFolder(string filepath)
    {
      if (filepath == null || String.IsNullOrWhiteSpace(filepath))
        return false;

      // GetFullPath can throw on a malformed path, and the exception goes to the caller;
      // GetDirectoryName returns null only for a root path.
      return Path.GetDirectoryName(Path.GetFullPath(filepath)) != null;
    }
  }
}

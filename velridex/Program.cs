using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using velridex.Document;
using velridex.Forms;
using velridex.VelteLin;
using velridex.RunScenario;
using XmlDocument = System.Xml.XmlDocument;
using Application = System.Windows.Forms.Application;
using MessageBox = System.Windows.Forms.MessageBox;

namespace velridex
{
  static class Program
  {
    internal static ProgramManager ProgramManager { get; private set; }
    internal static MainForm AppMainForm { get; private set; }

    
    /// <summary>
    /// The main entry point for the application.
    /// </summary>
    [STAThread]
    static void Main()
    {
      // Must be hooked before any type from the control library is touched, otherwise the first
      // load fails before the handler exists.
      AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve; //Added to load custom configuration from folder /GuiGenerator

      Application.EnableVisualStyles();
      Application.SetCompatibleTextRenderingDefault(false);

      // Environment.Version reports the CLR version, so 4.x frameworks all pass this check.
      if(Environment.Version.Major < 4)
      {
        MessageBox.Show(Properties.Resources._NET_version_4_or_above_needed_to_run_application__Please_upgrade_your__NET_framework__Your_version__ + Environment.Version, Properties.Resources.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
        Environment.Exit(0);
      }

      // Applies only to tooltips on that control type and keeps them open for Int32.MaxValue
      // milliseconds, effectively until the mouse leaves.
      ToolTipService.ShowDurationProperty.OverrideMetadata(typeof(RunScenarioItemWPFControl), new FrameworkPropertyMetadata(Int32.MaxValue));

      // The manager is created first: it captures the UI dispatcher, starts the log and reads
      // settings that the form may rely on.
      ProgramManager = new ProgramManager();
      AppMainForm = new MainForm(ProgramManager.ScriptDocument);
      AppMainForm.PostConstructActions();

      Application.Run(AppMainForm);
    }

    private static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args) //Added to handle loading the wpf control library from custom folder /GuiGenerator
    {
      string assemblyToLoadFile = new AssemblyName(args.Name).Name + ".dll"; //File name of the assembly we are loading
      // Fires only after normal probing fails; a file absent from GuiGenerator returns null so the
      // load error surfaces as usual.
      string resolveAssemblyPath = Path.Combine(ApplicationStartupPath + "\\GuiGenerator", assemblyToLoadFile); 

      if(File.Exists(resolveAssemblyPath)) //If the file we are loading exist in defined folder, load this instead
        return Assembly.LoadFrom(resolveAssemblyPath);

      return null;
    }

    /// <summary>
    /// Gets the program's starup path, where the EXE can be found
    /// </summary>
    public static string ApplicationStartupPath
    {
      // Taken from the executing assembly, so it stays correct when the working directory differs
      // from the exe folder.
      get { return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location); }
    }
  }
}

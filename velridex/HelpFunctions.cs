using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace velridex
{
  /// <summary>
  /// Locates and opens the user guide that sits in the folder above the executable, preferring a
  /// PDF so a page or named destination can be requested.
  /// </summary>
  internal static class HelpFunctions
  {
    public static void OpenHelp(string filemask = "QVScalabilityTools.*", string page = "", string nameddest = "")
    {
      string startUpPath = Program.ApplicationStartupPath;
      DirectoryInfo parentDirectory = new DirectoryInfo(startUpPath).Parent;
      if (parentDirectory == null)
        return;
      // The mask matches any extension, so a non-PDF guide is opened only when no PDF is found.
      FileInfo[] files = parentDirectory.GetFiles(filemask);
      if (files.Length > 0)
      {
        if (files.Any(file => file.Extension.ToLower().Equals(".pdf")))
        {
          //using Acrobat Reader   http://helpx.adobe.com/acrobat/using/pdf-properties-navigation-preferences.html
          using Process acrobatPdfReader = new Process {StartInfo = {FileName = "AcroRd32.exe", WorkingDirectory = startUpPath}};
          FileInfo fileInfo = files.First(file => file.Extension.ToLower().Equals(".pdf"));

          // Build arguments to open the PDF to a specific page #, etc...
          if(!page.Equals(String.Empty) || !nameddest.Equals(String.Empty))
          {
            acrobatPdfReader.StartInfo.Arguments += "/a ";  // /a indicates open with any optional params supplied to 
          }
          if(!page.Equals(String.Empty))
          {
            acrobatPdfReader.StartInfo.Arguments += String.Format("\"page={0}\" ", page);
          }
          if(!nameddest.Equals(String.Empty))
          {
            acrobatPdfReader.StartInfo.Arguments += String.Format("\"nameddest={0}\" ", nameddest); //page=x is parsed before nameddest=y, nameddest will always overshadow page param if both given
          }
          // Appended last with no quotes, so a path containing spaces reaches the reader unquoted.
          acrobatPdfReader.StartInfo.Arguments += fileInfo.FullName; // file name is always the last parameter

          try
          {
            acrobatPdfReader.Start();
          }
          catch //Error opening document with Acrobat Reader 
          {
            // Fallback order is Reader, then full Acrobat with the same arguments, then the shell
            // association, which ignores page and nameddest.
            try
            {
              //using Acrobat
              acrobatPdfReader.StartInfo.FileName = "Acrobat.exe";
              acrobatPdfReader.Start();
            }
            catch
            {
              try
              {
                //Have to use system default - will open file with what ever default program set for pdf files. Will not adhered to start page tho.
                Process.Start(fileInfo.FullName)?.Dispose();
              }
              catch (Exception ex)
              {
                MessageBox.Show(Properties.Resources.HelpFunctions_Error_opening_helpfile + ex.Message, Properties.Resources.Error);
              }
            }
          }
        }
        else
        {
          try
          {
            Process.Start(files[0].FullName)?.Dispose();
          }
          catch (Exception ex)
          {
            MessageBox.Show(Properties.Resources.HelpFunctions_Error_opening_helpfile + ex.Message, Properties.Resources.Error);
          }
        }
      }
      else
      {
        // No file matching the mask in the parent folder; nothing is started.
        MessageBox.Show(Properties.Resources.help_no_file, Properties.Resources.help_no_file_title);
      }
    }
  }
}

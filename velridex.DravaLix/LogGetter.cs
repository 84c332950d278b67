using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using velridex.DravaLix.wpf;
using velridex.VelteLin;

namespace velridex.DravaLix {
	/// <summary>
	/// Holds the log files listed in the log collection window, one collection per type, and
	/// copies them into the per-type folders of an output folder on a background thread.
	/// </summary>
	public class LogGetter {
		/// <summary>
		/// The GarvovexView version of the test; Qv11/Qv1011 and Qv12 are the short names.
		/// </summary>
		public enum QvVersionEnum {
			GarvovexView11,
			GarvovexView12,
			Qv11 = GarvovexView11,
			Qv1011 = GarvovexView11,
			Qv12 = GarvovexView12
		}

		/// <summary>
		/// The names are those of the output subfolders the files are copied into.
		/// </summary>
		public enum LogFileType {
			EventLogs,
			SessionLogs,
			JMeterLogs,
			ServerLogs
		}

		private readonly LogGetterWPFWindow _window;
		private readonly LogCollectionHelper _helper = new LogCollectionHelper();

		public event EventHandler CollectThreadFinished;

		public QvVersionEnum QvVersion { get; set; }
		public string OutputFolder { get; private set; }

		public Collection<FileInfo> EventLogFiles { get; } = new Collection<FileInfo>();
		public Collection<FileInfo> SessionLogFiles { get; } = new Collection<FileInfo>();
		public Collection<FileInfo> JMeterLogFiles { get; }
		public Collection<FileInfo> ServerLogFiles { get; } = new Collection<FileInfo>();

		/// <summary>
		/// Keeps the given JMeter collection itself, the one the window shows its items from.
		/// </summary>
		public LogGetter(LogGetterWPFWindow window, Collection<FileInfo> jMeterLogFiles) {
			_window = window;
			JMeterLogFiles = jMeterLogFiles ?? new Collection<FileInfo>();
			_helper.DataReceived += (sender, e) => Status(e.Data);
		}

		/// <summary>
		/// Writes a line to the window's output and the log; <paramref name="newSection"/> puts a
		/// blank line before it.
		/// </summary>
		public void Status(string message, bool newSection = false) {
			_window?.WriteOutput((newSection ? Environment.NewLine : "") + message + Environment.NewLine);
			Logger.Log("LogGetter: " + message);
		}

		/// <summary>
		/// Builds the folder tree in <paramref name="outputFolder"/>; an empty name gives a new unique
		/// folder under Analyzer beside the application folder.
		/// </summary>
		public void CreatePaths(string outputFolder) {
			if (string.IsNullOrWhiteSpace(outputFolder)) {
				var parent = new DirectoryInfo(System.Windows.Forms.Application.StartupPath).Parent;
				outputFolder = (parent != null ? parent.FullName + @"\Analyzer\" : "") + LogFileFolderStructure.CreateUniqueFolderName();
			}
			OutputFolder = outputFolder;
			Status("Creating output folder structure: " + OutputFolder);
			LogFileFolderStructure.CreateFolderStructure(OutputFolder);
		}

		/// <summary>
		/// Copies the item's file, or every listed file when <paramref name="item"/> is null, into
		/// the output folder's subfolder of its type (JMeter files are moved when asked). Each file is
		/// reported to the window when done; CollectThreadFinished is raised at the end.
		/// </summary>
		public void CollectLogFiles(LogGetterWPFWindowLogItem item, bool moveJMeterFiles) {
			if (string.IsNullOrWhiteSpace(OutputFolder)) {
				CreatePaths("");
			}
			var files = item != null
				? new List<KeyValuePair<LogFileType, FileInfo>> { new KeyValuePair<LogFileType, FileInfo>(item.LogFileType, item.ConnectedFile) }
				: Enum.GetValues(typeof(LogFileType)).Cast<LogFileType>()
					.SelectMany(type => GetFiles(type).Select(file => new KeyValuePair<LogFileType, FileInfo>(type, file))).ToList();
			string outputFolder = OutputFolder;
			new Thread(() => CollectFiles(files, outputFolder, moveJMeterFiles)) { IsBackground = true, Name = "LogGetter collect" }.Start();
		}

		private void CollectFiles(List<KeyValuePair<LogFileType, FileInfo>> files, string outputFolder, bool moveJMeterFiles) {
			int failed = 0;
			foreach (var entry in files) {
				FileInfo file = entry.Value;
				string targetFolder = $"{outputFolder}\\{entry.Key}";
				string target = $"{targetFolder}\\{file.Name}";
				try {
					Directory.CreateDirectory(targetFolder);
					if (entry.Key == LogFileType.JMeterLogs && moveJMeterFiles) {
						Status($"Moving {file.FullName} to {target}");
						if (File.Exists(target)) {
							File.Delete(target);
						}
						File.Move(file.FullName, target);
					} else {
						Status($"Copying {file.FullName} to {target}");
						File.Copy(file.FullName, target, true);
					}
					_window?.SetIndicatorFinished(file);
				} catch (Exception e) {
					failed++;
					Logger.Log(e, "LogGetter::CollectFiles: " + file.FullName);
					Status($"ERROR: Failed to collect {file.FullName}: {e.Message}");
					_window?.SetIndicatorFinished(file, true, e.Message);
				}
			}
			Status($"Collected {files.Count - failed} of {files.Count} files into {outputFolder}");
			CollectThreadFinished?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Asks the web server's settings (WebServer\config.xml in its GarvovexTech folder) for the
		/// QVS hosts it serves; every "QvsHost" element names one. The list is empty, never null, when
		/// none are found.
		/// </summary>
		public bool GetQvsServers(string webserver, out List<string> qvsServers) {
			qvsServers = new List<string>();
			Status($"Scanning webserver {webserver}...");
			string settingsFolder = _helper.GetAppSettingsFolder(webserver);
			if (settingsFolder == null) {
				return false;
			}
			string configPath = QVS.ToHostPath(webserver, settingsFolder) + @"\WebServer\config.xml";
			try {
				XmlDocument config = _helper.OpenXmlFromDisk(configPath);
				qvsServers.AddRange(config.SelectNodes("//QvsHost").Cast<XmlNode>()
					.Select(node => node.InnerText.Trim()).Where(host => host.Length > 0).Distinct(StringComparer.OrdinalIgnoreCase));
			} catch (Exception e) {
				Logger.Log(e, "LogGetter::GetQvsServers");
				Status($"Failed to read webserver settings {configPath}: {e.Message}");
				return false;
			}
			Status($"Webserver {webserver}: {qvsServers.Count} QVS found.");
			return qvsServers.Any();
		}

		/// <summary>
		/// Lets the user pick files of the type; returns those newly added to its list.
		/// </summary>
		public List<FileInfo> AddLogFile(LogFileType logFileType) {
			using (var dialog = new System.Windows.Forms.OpenFileDialog()) {
				dialog.Multiselect = true;
				dialog.Title = $"Add {logFileType}";
				dialog.Filter = "Log files (*.log;*.txt;*.csv;*.jtl)|*.log;*.txt;*.csv;*.jtl|All files (*.*)|*.*";
				if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK) {
					return new List<FileInfo>();
				}
				return dialog.FileNames.SelectMany(name => AddLogFile(logFileType, new FileInfo(name))).ToList();
			}
		}

		/// <summary>
		/// Adds the file, or every file of a folder, to the list of the type unless its path is
		/// listed already; returns the files added.
		/// </summary>
		public List<FileInfo> AddLogFile(LogFileType logFileType, FileInfo file) {
			var directory = new DirectoryInfo(file.FullName);
			IEnumerable<FileInfo> candidates = directory.Exists ? directory.GetFiles() : new[] { file };
			Collection<FileInfo> list = GetFiles(logFileType);
			var added = new List<FileInfo>();
			foreach (FileInfo candidate in candidates.Where(c => !list.Any(listed => listed.FullName.Equals(c.FullName)))) {
				list.Add(candidate);
				added.Add(candidate);
			}
			return added;
		}

		/// <summary>
		/// Merges scanned files into the lists; files listed already (same path) are kept, not doubled.
		/// </summary>
		public void AggregateAndPopulateListFromCollections(Collection<FileInfo> eventLogs, Collection<FileInfo> sessionLogs, Collection<FileInfo> serverLogs) {
			foreach (FileInfo file in eventLogs ?? new Collection<FileInfo>()) {
				AddLogFile(LogFileType.EventLogs, file);
			}
			foreach (FileInfo file in sessionLogs ?? new Collection<FileInfo>()) {
				AddLogFile(LogFileType.SessionLogs, file);
			}
			foreach (FileInfo file in serverLogs ?? new Collection<FileInfo>()) {
				AddLogFile(LogFileType.ServerLogs, file);
			}
		}

		private Collection<FileInfo> GetFiles(LogFileType logFileType) {
			switch (logFileType) {
				case LogFileType.EventLogs: return EventLogFiles;
				case LogFileType.SessionLogs: return SessionLogFiles;
				case LogFileType.JMeterLogs: return JMeterLogFiles;
				default: return ServerLogFiles;
			}
		}
	}
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using velridex.VelteLin;

namespace velridex.DravaLix {
	/// <summary>
	/// One GarvovexView Server service, named "QVS@host": finds its log folder under the host's
	/// GarvovexTech settings folder and the output folders of the host's performance counter sets.
	/// </summary>
	public class QVS {
		private const string SERVER_SETTINGS_FOLDER = "GarvovexViewServer";

		private readonly LogCollectionHelper _helper = new LogCollectionHelper();

		public event EventHandler<ReceivedDataEventArgs> DataReceived = delegate { };

		public string LogFolder { get; private set; }
		public int CountLogFiles { get; private set; }
		public IEnumerable<string> PerfmonOutputFolders { get; private set; } = new List<string>();

		public QVS() {
			_helper.DataReceived += (sender, e) => DataReceived(this, e);
		}

		/// <summary>
		/// Returns false when the host's settings folder cannot be read or holds no server folder.
		/// </summary>
		public bool Init(string serviceId) {
			string host = serviceId.Substring(serviceId.IndexOf('@') + 1).Trim();
			string settingsFolder = _helper.GetAppSettingsFolder(host);
			if (settingsFolder == null) {
				return false;
			}
			var logFolder = new DirectoryInfo(ToHostPath(host, settingsFolder) + "\\" + SERVER_SETTINGS_FOLDER);
			if (!logFolder.Exists) {
				Status($"QVS folder not found: {logFolder.FullName}");
				Logger.Log($"QVS::Init: folder not found for {serviceId}: {logFolder.FullName}");
				return false;
			}
			LogFolder = logFolder.FullName;
			// Counts the event and session logs, the files a scan of this folder collects.
			CountLogFiles = logFolder.GetFiles("*.*", SearchOption.AllDirectories)
				.Count(f => (f.Extension.Equals(".log", StringComparison.OrdinalIgnoreCase) || f.Extension.Equals(".txt", StringComparison.OrdinalIgnoreCase))
					&& (f.Name.ToLowerInvariant().StartsWith("events_") || f.Name.ToLowerInvariant().StartsWith("sessions_")));
			PerfmonOutputFolders = _helper.GetPerformanceCountersOutputFolders(host).Select(folder => ToHostPath(host, folder)).ToList();
			return true;
		}

		/// <summary>
		/// A local drive path read from a remote host ("C:\x") is reached through its admin share
		/// ("\\host\C$\x"); paths of this machine and share paths stay as they are.
		/// </summary>
		internal static string ToHostPath(string host, string path) {
			if (host.Equals(string.Empty) || host.Equals(Environment.MachineName, StringComparison.OrdinalIgnoreCase) || path.Length < 3 || path[1] != ':' || path[2] != '\\') {
				return path;
			}
			return $@"\\{host}\{path[0]}${path.Substring(2)}";
		}

		private void Status(string message) {
			DataReceived(this, new ReceivedDataEventArgs(message));
		}
	}
}

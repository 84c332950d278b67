/*
 * Locates diagnostic folders on a local or remote Windows machine: the shared application-data
 * folder, read from the remote registry when the host is not local, and the output folders of
 * performance-counter data collector sets, with a direct listing over the C$ share when the
 * collector query fails. Lookup failures are logged and reported as text through DataReceived via
 * Status, so callers get null or an empty list rather than an exception; only OpenXmlFromDisk lets
 * its Load errors propagate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;
using Microsoft.Win32;
using PlaLibrary;
using velridex.VelteLin;


namespace velridex.DravaLix {
	internal class LogCollectionHelper {
		public delegate void DataReceivedEventHandler(object sender, ReceivedDataEventArgs e);

		/// <summary>
		/// Starts with an empty handler, so the event is never null even when nobody has
		/// subscribed.
		/// </summary>
		public event DataReceivedEventHandler DataReceived = delegate { };

		/// <summary>
		/// Opens Xml Document from disk
		/// </summary>
		/// <param name="path">file path</param>
		/// <returns>the xml document</returns>
		public XmlDocument OpenXmlFromDisk(string path) {
			XmlDocument xDoc = new XmlDocument();
			xDoc.Load(path);
			return xDoc;
		}

		private void Status(string message) {
			DataReceived?.Invoke(this, new ReceivedDataEventArgs(message));
		}

		public string GetAppSettingsFolder(string hostName){
			// An empty name or the local machine name, in any letter case, reads the local common
			// application data folder instead of the remote registry.
			if (hostName.Equals(string.Empty) || hostName.Equals(Environment.MachineName, StringComparison.OrdinalIgnoreCase)) {
				return $"{Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)}\\GarvovexTech";
			}
			// Returns the remote shared data folder plus a fixed subfolder name, or null when the
			// registry lookup found nothing.
			string appDataFolder = GetCommonAppDataOnRemote(hostName);
			return appDataFolder != null ? $"{appDataFolder}\\GarvovexTech" : null;
		}

		private string GetCommonAppDataOnRemote(string machineName) {
			string folderPath = null;
			try {
				using(RegistryKey rkHKLM = RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, machineName)) {
					// The native registry view is tried first; the Wow6432Node copy is read only
					// if that yields a null, empty or whitespace value.
					using (RegistryKey rkCommonX64 = rkHKLM.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders")){
						if (rkCommonX64 != null) {
							folderPath = (string)rkCommonX64.GetValue("Common AppData");
						}
					}

					if (string.IsNullOrWhiteSpace(folderPath)) {
						using (RegistryKey rkCommonX86 = rkHKLM.OpenSubKey(@"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders")){
							if (rkCommonX86 != null) {
								folderPath = (string) rkCommonX86.GetValue("Common AppData");
							}
						}
					}
				}
			} catch(Exception e) {
				// Connection errors or a non-string registry value end here; whatever folderPath
				// held, usually null, is still returned.
				Status($"Failed to get Common AppData folder on machine: {machineName}");
				Logger.Log(e, "LogCollectionHelper::GetCommonAppDataOnRemote");
			}
			return folderPath;
		}

		public List<string> GetPerformanceCountersOutputFolders(string machineName){
			List<string> performanceCounterFolders = new List<string>();

			try {
				// Creates the COM object for the given CLSID, casts it to the collector-set
				// collection and fills it with the sets defined on machineName.
				DataCollectorSetCollection dataCollectorSetCollection = (DataCollectorSetCollection)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("03837525-098B-11D8-9414-505054503030")));
				dataCollectorSetCollection.GetDataCollectorSets(machineName, "");

				// Only sets whose name starts with the literal prefix are kept, and each kept set
				// contributes its OutputLocation.
				IEnumerable<IDataCollectorSet> underlyingDataCollectorsSets = dataCollectorSetCollection.Cast<IDataCollectorSet>().Where(x => x.name.StartsWith("New Data Collector Set"));

				performanceCounterFolders.AddRange(underlyingDataCollectorsSets.Select(dataCollectorSet => dataCollectorSet.OutputLocation));
			} catch(Exception e) {
				Logger.Log(e, "LogCollectionHelper::GetPerformanceCountersOutputFolders");

				Logger.Log("LogCollectionHelper::GetPerformanceCountersOutputFolders: Trying search path fallback...");
				Status($"Failed to get datacollector set on machine: {machineName} (possibly firewall active). Using fallback method.");
				// The fallback result replaces the list entirely, so any folders added before the
				// exception are dropped.
				performanceCounterFolders = GetPerformanceCountersOutputFolders_FallbackSearchPaths(machineName);
			}

			return performanceCounterFolders;
		}

		private List<string> GetPerformanceCountersOutputFolders_FallbackSearchPaths(string machineName){
			List<string> performanceCounterFolders = new List<string>();

			// Reads the administrative share path directly; each immediate subfolder is taken as
			// an output folder, and a missing folder yields an empty list, never null.
			string folderPath = $@"\\{machineName}\C$\PerfLogs\Admin";
			System.IO.DirectoryInfo folder = new System.IO.DirectoryInfo(folderPath);

			if (!folder.Exists){
				Status($"Failed to get datacollector set on machine: {machineName} using fallback method.");
				Logger.Log($"LogCollectionHelper::GetPerformanceCountersOutputFolders_FallbackSearchPaths: Fallback search faild, folder does not exist: {folderPath}");
				return performanceCounterFolders;
			}
			
			
			performanceCounterFolders.AddRange(folder.GetDirectories().Select(directoryInfo=>directoryInfo.FullName));

			return performanceCounterFolders;
		}
	}
}

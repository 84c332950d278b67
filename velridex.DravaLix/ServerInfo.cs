/*
 * Collects hardware and operating-system facts from a machine over WMI as soon as it is
 * constructed, then writes them as one Details entry into a TableBox XML file. The constructor
 * gives every field a default and runs four WMI queries against one connected scope through
 * ExecuteQuery, overwriting the string fields with the results. WriteToXML finds this machine's
 * entry by server name, reuses or assigns its numeric ID, and replaces or appends the node built
 * by CreateDetailsNode before saving.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Management;
using System.Xml.Linq;
using velridex.VelteLin;

namespace velridex.DravaLix {
	public class ServerInfo {
		public string MachineName { get; set; }

		private string Description { get; set; }
		private string BiosName { get; set; }

		private string OperatingSystemName { get; set; }
		private string OperatingSystemVersion { get; set; }
		private string OperatingSystemServicePackVersion { get; set; }
		private string OperatingSystemSizeStoredInPagingFiles { get; set; }

		private string ComputerName { get; set; }
		private string ComputerManufacturer { get; set; }
		private string ComputerModel { get; set; }
		private string ComputerNumberOfProcessors { get; set; }
		private string ComputerCurrentTimeZone { get; set; }
		private string ComputerTotalPhysicalMemory { get; set; }

		private string ProcessorDescription { get; set; }
		private string ProcessorNumberOfCores { get; set; }
		private string ProcessorNumberOfLogicalProcessors { get; set; }
		private string ProcessorMaxClockSpeed { get; set; }
		private string ProcessorName { get; set; }

		/// <summary>
		/// Never set from WMI; they keep the values given in the constructor and are written out
		/// unchanged.
		/// </summary>
		private string QVSWorkingSetMin { get; set; }
		private string QVSWorkingSetMax { get; set; }

		/// <summary>
		/// Blocks on remote WMI calls and throws AggregateException if the connection or any of the
		/// four queries fails, so no instance exists after a failed query.
		/// </summary>
		public ServerInfo(string machineName) {
			MachineName = machineName;

			// Empty strings rather than null, so a query that returns no objects still leaves
			// values CreateDetailsNode can assign to XElement.Value.
			Description = "";
			BiosName = "";

			OperatingSystemName = "";
			OperatingSystemVersion = "";
			OperatingSystemServicePackVersion = "";
			OperatingSystemSizeStoredInPagingFiles = "";

			ComputerName = "";
			ComputerManufacturer = "";
			ComputerModel = "";
			ComputerNumberOfProcessors = "";
			ComputerCurrentTimeZone = "";
			ComputerTotalPhysicalMemory = "";

			ProcessorDescription = "";
			ProcessorNumberOfCores = "";
			ProcessorNumberOfLogicalProcessors = "";
			ProcessorMaxClockSpeed = "";
			ProcessorName = "";

			QVSWorkingSetMin = "70";
			QVSWorkingSetMax = "90";

			GetServerInfo();
		}

		private void GetServerInfo() {
			//Connect to wmi on machine with supplied machine name.
			ManagementScope scope = new ManagementScope($@"\\{MachineName}\root\cimv2");
			List<Exception> exceptions = new List<Exception>();

			try {
				// A failed connection is fatal at once: it throws with a single inner exception
				// and no query is attempted.
				scope.Connect();
			} catch (Exception e) {
				Logger.Log(e, "ServerInfo::GetServerInfo");
				exceptions.Add(e);
				throw new AggregateException($"Failed getting serverinfo from server: {MachineName}", exceptions);
			}

			// Each WMI class has its own try, so one failing query does not stop the rest; errors
			// are collected and thrown together at the end.
			try {
				// If several objects come back, each overwrites the fields, so the last one's
				// values remain.
				foreach (ManagementObject queriedObject in ExecuteQuery(scope, @"SELECT Manufacturer,Name FROM Win32_BIOS")) {
					Description = queriedObject["Manufacturer"].ToString();
					BiosName = queriedObject["Name"].ToString();
				}
			} catch (Exception e) {
				Logger.Log(e, "ServerInfo::GetServerInfo: Failed to get info from Win32_BIOS");
				exceptions.Add(e);
			}

			try {
				foreach (ManagementObject queriedObject in ExecuteQuery(scope, @"SELECT Name,Version,ServicePackMajorVersion,ServicePackMinorVersion,SizeStoredInPagingFiles FROM Win32_OperatingSystem")) {
					OperatingSystemName = queriedObject["Name"].ToString();
					OperatingSystemVersion = queriedObject["Version"].ToString();
					// Joined as major.minor; for example major 1 and minor 0 give "1.0".
					OperatingSystemServicePackVersion = $"{queriedObject["ServicePackMajorVersion"]}.{queriedObject["ServicePackMinorVersion"]}";
					OperatingSystemSizeStoredInPagingFiles = queriedObject["SizeStoredInPagingFiles"].ToString();
				}
			} catch (Exception e) {
				Logger.Log(e, "ServerInfo::GetServerInfo: Failed to get info from Win32_OperatingSystem");
				exceptions.Add(e);
			}

			try {
				foreach (ManagementObject queriedObject in ExecuteQuery(scope, @"SELECT Name,Manufacturer,Model,NumberOfProcessors,CurrentTimeZone,TotalPhysicalMemory FROM Win32_ComputerSystem")) {
					ComputerName = queriedObject["Name"].ToString();
					ComputerManufacturer = queriedObject["Manufacturer"].ToString();
					ComputerModel = queriedObject["Model"].ToString();
					ComputerNumberOfProcessors = queriedObject["NumberOfProcessors"].ToString();
					ComputerCurrentTimeZone = queriedObject["CurrentTimeZone"].ToString();
					ComputerTotalPhysicalMemory = queriedObject["TotalPhysicalMemory"].ToString();
				}
			} catch (Exception e) {
				Logger.Log(e, "ServerInfo::GetServerInfo: Failed to get info from Win32_ComputerSystem");
				exceptions.Add(e);
			}

			try {
				// When Win32_Processor returns one object per processor, these fields end up
				// describing only the last one enumerated.
				foreach (ManagementObject queriedObject in ExecuteQuery(scope, @"SELECT Description,NumberOfCores,NumberOfLogicalProcessors,MaxClockSpeed,Name FROM Win32_Processor")) {
					ProcessorDescription = queriedObject["Description"].ToString();
					ProcessorNumberOfCores = queriedObject["NumberOfCores"].ToString();
					ProcessorNumberOfLogicalProcessors = queriedObject["NumberOfLogicalProcessors"].ToString();
					ProcessorMaxClockSpeed = queriedObject["MaxClockSpeed"].ToString();
					ProcessorName = queriedObject["Name"].ToString();
				}
			} catch (Exception e) {
				Logger.Log(e, "ServerInfo::GetServerInfo: Failed to get info from Win32_Processor");
				exceptions.Add(e);
			}

			
			// Runs after all four queries so the AggregateException lists every failed class, not
			// just the first.
			if (exceptions.Any()) {
				throw new AggregateException($"Failed getting serverinfo from server: {MachineName}", exceptions);
			}
		}

		/// <summary>
		/// writes the ServerInfo back to the detail File with the specified FileName (full path)
		/// If the DetailFile does not exist then it will be generated
		/// </summary>
		/// <param name="xmlPath">the FullPath/Filename to the TableBox/Detail XML used by the GarvovexViewTestScriptGenerator</param>
		public void WriteToXML(string xmlPath) {
			// An existing file is loaded and its TableBox root reused; otherwise a new document
			// with an XML declaration and an empty TableBox root is built.
			XDocument xDocument = new XDocument();
			FileInfo fileInfo = new FileInfo(xmlPath);
			XElement existingXElement = null;
			if (fileInfo.Exists) {
				xDocument = XDocument.Load(xmlPath);
				existingXElement = xDocument.Element("TableBox");
			}

			if(existingXElement == null) {
				xDocument.Declaration = new XDeclaration("1.0", "utf-8", "yes");
				existingXElement = new XElement("TableBox");
				xDocument.Add(existingXElement);
			}

			XElement existingDetailsForcurrentServerInfo = null;
			try {
				// Compares the stored ServerName, trimmed and lower-cased, with the lower-cased
				// MachineName; First throws InvalidOperationException when nothing matches, which
				// the catch turns into null.
				existingDetailsForcurrentServerInfo = existingXElement.Elements("Details").First(details => {
					XElement serverName = details.Element("ServerName");
					return serverName != null && serverName.Value.Trim().ToLowerInvariant().Equals(MachineName.ToLowerInvariant());
				});
			}
			catch (ArgumentException) { }
			catch (InvalidOperationException) { }

			// -1 means no usable ID yet; it stays so when no entry matches or the matched ID is
			// blank or not an integer.
			int id = -1;
			
			if(existingDetailsForcurrentServerInfo!=null) {
				XElement idNode = existingDetailsForcurrentServerInfo.Element("ID");
				if (idNode != null && !string.IsNullOrWhiteSpace(idNode.Value)) {
					if (int.TryParse(idNode.Value, out int idFromString)) {
						id = idFromString;
					}
				}
			}

			// Gathers every non-blank ID in the file to find the current maximum; an empty
			// TableBox gives max 0, so its first entry gets ID 1.
			List<int> detailsIds = existingXElement.Elements("Details")
				.Select(details => new { details, idNode = details.Element("ID") })
				.Where(e => e.idNode != null && !string.IsNullOrWhiteSpace(e.idNode.Value))
				.Select(e => int.Parse(e.idNode.Value)).ToList();
			int max = detailsIds.Any() ? detailsIds.Max() : 0;

			// Example: existing IDs 1, 2 and 5; a new server gets 6, while a matched server with
			// ID 2 keeps 2.
			if (id < 1) {
				id = max + 1;
			}

			string idString = id.ToString(CultureInfo.InvariantCulture);
			XElement newDetailsNode = CreateDetailsNode(idString);
			// A matched entry whose ID is at most max is replaced in place, keeping its position;
			// a new server, or one whose ID had to be assigned, is appended at the end.
			if (existingDetailsForcurrentServerInfo == null || id > max) {
				existingXElement.Add(newDetailsNode);
			}
			else {
				//We keep the element from the file so the element is in the same position in the output xml
				existingDetailsForcurrentServerInfo.ReplaceWith(newDetailsNode); 
			}

			// Overwrites the file at xmlPath, creating it if it did not exist.
			xDocument.Save(xmlPath);
		}

		/// <summary>
		/// creates a Details Column that can safely be used im a TableBox XML from the GarvovexViewTestScriptGenerator
		/// </summary>
		/// <param name="idString"></param>
		/// <returns></returns>
		public XElement CreateDetailsNode(string idString){
			// Child element order is fixed and each value comes from the current fields; idString
			// is written as given, without checks.
			return new XElement("Details",
				new XElement("ID") { Value = idString },
				new XElement("ServerName") { Value = MachineName },
				new XElement("Description") { Value = Description },
				new XElement("BIOSName") { Value = BiosName },
				new XElement("OperatingSystemName") { Value = OperatingSystemName },
				new XElement("OperatingSystemVersion") { Value = OperatingSystemVersion },
				new XElement("OperatingSystemServicePackVersion") { Value = OperatingSystemServicePackVersion },
				new XElement("OperatingSystemSizeStoredInPagingFiles") { Value = OperatingSystemSizeStoredInPagingFiles },
				new XElement("ComputerName") { Value = ComputerName },
				new XElement("ComputerManufacturer") { Value = ComputerManufacturer },
				new XElement("ComputerModel") { Value = ComputerModel },
				new XElement("ComputerNumberOfProcessors") { Value = ComputerNumberOfProcessors },
				new XElement("ComputerCurrentTimeZone") { Value = ComputerCurrentTimeZone },
				new XElement("ComputerTotalPhysicalMemory") { Value = ComputerTotalPhysicalMemory },
				new XElement("ProcessorDescription") { Value = ProcessorDescription },
				new XElement("ProcessorNumberOfCores") { Value = ProcessorNumberOfCores },
				new XElement("ProcessorNumberOfLogicalProcessors") { Value = ProcessorNumberOfLogicalProcessors },
				new XElement("ProcessorMaxClockSpeed") { Value = ProcessorMaxClockSpeed },
				new XElement("ProcessorName") { Value = ProcessorName },
				new XElement("QVSWorkingSetMin") { Value = QVSWorkingSetMin },
				new XElement("QVSWorkingSetMax") { Value = QVSWorkingSetMax }
			);
		}

		/// <summary>
		/// Executes a QUery against the <paramref name="scope"/>
		/// </summary>
		/// <param name="scope">Contains the Scope including the target</param>
		/// <param name="queryString">Query to run on wmi</param>
		/// <returns>ManagementObjectCollection containing the queried Managed objects</returns>
		private static ManagementObjectCollection ExecuteQuery(ManagementScope scope, string queryString){
			// The searcher is disposed once Get returns, and errors are logged here and rethrown
			// to the calling query's catch. Objects are enumerated later in the caller's foreach,
			// so failures there also reach that catch.
			ManagementObjectCollection queryCollection;
			try {
				ObjectQuery query = new ObjectQuery(queryString);
				ManagementObjectSearcher searcher = new ManagementObjectSearcher(scope, query);
				queryCollection = searcher.Get();
				searcher.Dispose();
			} catch(Exception e) {
				Logger.Log(e, "ServerInfo::ExecuteQuery");
				throw;
			}

			return queryCollection;
		}
	}
}

/*
 * Builds a nested tree of empty log folders under a base folder, from an XML definition next to
 * the application or, if that cannot be loaded, from a built-in default tree, and produces
 * timestamped names for new collection folders. CreateFolderStructure gets the tree, then walks it
 * recursively, creating one directory per folder element.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using velridex.VelteLin;

namespace velridex.DravaLix {
	public static class LogFileFolderStructure {
		private static void GetFolderStructure(out XElement folderStructureXMLNode) {
			try {
				// Any load failure, such as a missing file or malformed XML, falls through to the
				// default tree below.
				XDocument folderStructure = XDocument.Load($"{Application.StartupPath}\\GuiGenerator\\LogFilesFolderStructure.xml");

				folderStructureXMLNode = folderStructure.Root;
			} catch (Exception e) {
				Logger.Log(e, $"LogGetter::GetFolderStructure: Failed to load folder structure from xml, using default values");
				folderStructureXMLNode = null;
			}

			if (folderStructureXMLNode != null) {
				return;
			}


			Logger.Log("WARNING: Could not find folder structure definition, using default structure");
			// The default root has no name attribute, so it maps onto the base folder itself; QVD
			// and LogsQVD nest further levels.
			folderStructureXMLNode = new XElement("root",
				new XElement("folder", new XAttribute("name", "EventLogs")),
				new XElement("folder", new XAttribute("name", "JMeterLogs")),
				new XElement("folder", new XAttribute("name", "Archived Logs")),
				new XElement("folder", new XAttribute("name", "GarvovexView12")),
				new XElement("folder",
					new XAttribute("name", "QVD"),
					new XElement("folder", new XAttribute("name", "CalendarQVD")),
					new XElement("folder", new XAttribute("name", "EventLogQVD")),
					new XElement("folder", new XAttribute("name", "JMeterQVD")),
					new XElement("folder",
						new XAttribute("name", "LogsQVD"),
						new XElement("folder", new XAttribute("name", "ArchivedLogsQVD"))),
					new XElement("folder", new XAttribute("name", "PerformanceCounterQVD")),
					new XElement("folder", new XAttribute("name", "ExerciserQVD")),
					new XElement("folder", new XAttribute("name", "SessionLogQVD")),
					new XElement("folder", new XAttribute("name", "UsedQVWsQVD"))
				),
				new XElement("folder", new XAttribute("name", "GarvovexView12QVD")),
				new XElement("folder", new XAttribute("name", "Exerciser")),
				new XElement("folder", new XAttribute("name", "ServerLogs")),
				new XElement("folder", new XAttribute("name", "SessionLogs"))
			);
		}
		private static void CreateFolderFromNode(string path, XElement xElement) {
			XAttribute folderName = xElement.Attribute("name");
			string folderNameString;
			// Only the root element may lack a name; any other unnamed node is skipped along with
			// all of its children.
			if (string.IsNullOrEmpty(folderName?.ToString())) {
				if (!xElement.Name.LocalName.ToLowerInvariant().Equals("root")) {
					Logger.Log("WARNING: Folderstructure folder node has no name attribute");
					return;
				}
				folderNameString = "";
			} else {
				folderNameString = folderName.Value;
			}
			//Create Folder
			string currentPath = path + "\\" + folderNameString;
			// CreateDirectory creates missing parents and does nothing for an existing folder, so
			// running this over an existing tree leaves it in place.
			Directory.CreateDirectory(currentPath);

			//Create sub folder structures
			foreach (XElement folderNode in xElement.Elements("folder")) {
				// Only child elements named folder are followed. Example: root, QVD, LogsQVD,
				// ArchivedLogsQVD yields that three-level path under the base folder.
				CreateFolderFromNode(currentPath, folderNode);
			}
		}

		public static void CreateFolderStructure(string filesFolder) {
			GetFolderStructure(out XElement folderStructureNode);
			CreateFolderFromNode(filesFolder, folderStructureNode);
		}

		public static string CreateUniqueFolderName() {
			DateTime now = DateTime.Now;
			// Format is user-YYYY-MM-DD_HHMMSS in local time with two-digit padded fields, so two
			// calls within the same second return the same name.
			return $@"{Environment.UserName}-{now.Year}-{now.Month.ToString(CultureInfo.InvariantCulture).PadLeft(2, '0')}-{now.Day.ToString(CultureInfo.InvariantCulture).PadLeft(2, '0')}_{now.Hour.ToString(CultureInfo.InvariantCulture).PadLeft(2, '0')}{now.Minute.ToString(CultureInfo.InvariantCulture).PadLeft(2, '0')}{now.Second.ToString(CultureInfo.InvariantCulture).PadLeft(2, '0')}";
		}
	}
}

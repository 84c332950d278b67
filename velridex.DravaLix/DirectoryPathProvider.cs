using System;
using System.Collections.Generic;
using System.IO;
namespace velridex.DravaLix {
	/// <summary>
	/// class for autocompletion of Directory paths in comboboxes
	/// based on: https://codereview.stackexchange.com/questions/8718/getting-an-autocomplete-list-of-folders-only
	/// </summary>
	public sealed class DirectoryPathProvider {
		/// <summary>
		/// the number of characters that a user has to enter before the autocomplete kicks in
		/// </summary>
		private const int AUTOCOMPLETE_AFTER = 3;

		/// <summary>
		/// The text the list of matching folders is based on.
		/// </summary>
		public string TextPattern { private get; set; }

		/// <summary>
		/// Creates a file autocomplete list Provider.
		/// </summary>
		/// <param name="textPattern">Returns list of folders which match this Text</param>
		public DirectoryPathProvider(string textPattern) {
			TextPattern = textPattern;
		}

		/// <summary>
		/// This property allows the combobox / autocomplete textbox to query for and set the items
		/// to be shown by the autocomplete when you have typed enough.
		/// </summary>
		public IEnumerable<string> Items {
			get {
				// Assumption on drive letter and volume separator
				if (TextPattern.Length < AUTOCOMPLETE_AFTER || (TextPattern[1] != ':' && !TextPattern.StartsWith(@"\\"))) return null;

				// Everything up to the last backslash is the folder to list and the rest is the
				// name prefix, so "C:\Pro" lists C:\ with pattern "Pro*".
				int index = TextPattern.LastIndexOf('\\');
				string dirName = TextPattern;
				string searchPattern = null;

				if (index != -1) {
					dirName = TextPattern.Substring(0, index);
					searchPattern = TextPattern.Substring(index + 1);
				}

				try {
					// A trailing backslash is added so that a bare drive such as "C:" lists the
					// root rather than the current folder on that drive.
					return Directory.GetDirectories($"{dirName}\\", $"{searchPattern}*");
				} catch {
					// Ignore all errors!
					return null;
				}
			}
		}
	}
}

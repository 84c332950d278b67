/*
 * Model for an extractor action that keeps its FromFile flag inside Value: Value holds a sentinel
 * when the action is not from file, and setting Extractor recomputes FromFile.
 */
using System;
using velridex.Document;

namespace velridex.Actions.Models
{
	public class SimpleExtractorModel : BaseModel
	{
		private string _extractor = "";
		public string Value = "";

		private const string UNSEEDED = "{UNSEEDED}";

		private bool IsRandomExtractor => _extractor != null && _extractor.ToLower().StartsWith("random");

		private bool IsStaticExtractor => _extractor != null && _extractor.ToLower().Equals("static selection");

		public string Extractor
		{
			get => _extractor;
			set
			{
				_extractor = value;
				// Any extractor whose name starts with "random" (in any case) clears Value to
				// empty, so FromFile reads true; other extractors leave Value untouched.
				FromFile = IsRandomExtractor;
			}
		}

		public bool ShouldDisplayValueUI => !ShouldDisplayFromFileUI;
		public bool ShouldDisplayFromFileUI => IsRandomExtractor;

		public bool ShouldDisplayUseValueById => IsStaticExtractor;

		public bool FromFile
		{
			// True for anything but the exact sentinel, so a null Value or one the user typed
			// counts as from file.
			get => Value == null || !Value.Equals(UNSEEDED);
			set
			{
				// Only random extractors are affected; for any other extractor this setter does
				// nothing.
				if (!value && IsRandomExtractor) Value = UNSEEDED;
                else if (value && IsRandomExtractor)
                    Value = string.Empty;
            }
		}

		public bool UseValueById { get; set; }

		public SimpleExtractorModel()
		{
			Label = "";
			
		}

		public override bool IsValid()
		{
			return !string.IsNullOrEmpty(Action) &&
			       !string.IsNullOrEmpty(ObjectId) &&
			       !string.IsNullOrEmpty(Extractor);
		}
	}
}

/*
 * Shows a styled release-note badge. A ReleaseNotes value set through the property is checked by
 * ReleaseNotesHelper and falls back to Empty. On Loaded the control picks a label and a pair of
 * styles: non-blank ReleaseNoteText wins over the ReleaseNotes property when it parses, and
 * otherwise it is shown as raw text with the LimitedPreview styles.
 */
using SeltaRio.Utility;
using SeltaRio.Utility.Enums;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media.Animation;

namespace SeltaRio.Controls.CustomControls
{
	/// <summary>
	/// Interaction logic for ReleaseNote.xaml
	/// </summary>
	public partial class ReleaseNote : UserControl
	{
		public static readonly DependencyProperty ReleaseNotesProperty = DependencyProperty.Register(
		"ReleaseNotes", typeof(ReleaseNotes), typeof(ReleaseNote), new PropertyMetadata(ReleaseNotes.Empty));

		public static readonly DependencyProperty ReleaseNoteTextProperty = DependencyProperty.Register(
		"ReleaseNoteText", typeof(string), typeof(ReleaseNote), new PropertyMetadata(string.Empty));

		private ReleaseNotesHelper ReleaseNotesInstance
		{
			get { return ReleaseNotesHelper.Instance; }
		}

		public ReleaseNotes ReleaseNotes
		{
			get
			{
				return (ReleaseNotes)GetValue(ReleaseNotesProperty);
			}
			// A value that fails IsValid is stored as Empty instead of being rejected.
			set
			{
				ProcessReleaseNote(value);
			}
		}

		public string ReleaseNoteText
		{
			get
			{
				return (string)GetValue(ReleaseNoteTextProperty);
			}
			set
			{
				SetValue(ReleaseNoteTextProperty, value);
			}
		}
		public ReleaseNote()
		{
			InitializeComponent();
			Loaded += (s, e) =>
			{
				ReleaseNotes releaseNote = ReleaseNotes;
				// Whitespace-only text counts as absent, so the ReleaseNotes property decides.
				if (!string.IsNullOrWhiteSpace(ReleaseNoteText))
				{
					if (ReleaseNotesInstance.TryParse(ReleaseNoteText, out ReleaseNotes tReleaseNote))
					{
						releaseNote = tReleaseNote;
					}
					else
					{
						// The XAML binds to Notes on this anonymous object; here it holds the
						// unparsed text exactly as given.
						DataContext = new { Notes = ReleaseNoteText };
						ReleaseNote_Border.SetStyleByKey($"{ReleaseNotes.LimitedPreview.ToString()}_Border");
						ReleaseNote_Text.SetStyleByKey($"{ReleaseNotes.LimitedPreview.ToString()}_Text");
						return;
					}
				}
				DataContext = new { Notes = ReleaseNotesInstance.GetName(releaseNote) };
				// Style keys are the enum name plus a suffix, e.g. LimitedPreview gives
				// LimitedPreview_Border and LimitedPreview_Text.
				ReleaseNote_Border.SetStyleByKey($"{releaseNote.ToString()}_Border");
				ReleaseNote_Text.SetStyleByKey($"{releaseNote.ToString()}_Text");
			};
		}
		private void ProcessReleaseNote(ReleaseNotes releaseNote)
		{
			ReleaseNotes validReleaseNote = ReleaseNotes.Empty;
			if (ReleaseNotesInstance.IsValid(releaseNote))
				validReleaseNote = releaseNote;
			SetValue(ReleaseNotesProperty, validReleaseNote);
		}
	}
}

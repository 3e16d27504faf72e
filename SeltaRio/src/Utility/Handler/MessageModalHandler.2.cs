using DotNetPLog;
using SeltaRio.Controllers.Modals.Generic;
using SeltaRio.Controllers.Modals.MessageModals;
using SeltaRio.Models.MessageDisplaySettings;
using SeltaRio.Models.MessageDisplaySettings.Result;
using SeltaRio.Models.MessageDisplaySettings.Settings;
using SeltaRio.Utility.Enums.MessageDisplay;
using GartaTro.Collector.Common;
using System.Diagnostics.CodeAnalysis;

using Strings = DotNetPLog.Strings;

namespace SeltaRio.Utility.Handler
{
	/// <summary>
	/// Each Show method blocks on RunModal and returns that modal's result.
	/// </summary>
	[ExcludeFromCodeCoverage]
	public static class MessageModalHandler
	{
		#region .:: Public ::.

		/// <summary>
		/// This method will display the specified settings as an Error
		/// </summary>
		/// <param name="settings"><see cref="ErrorDisplaySettings"/></param>
		/// <returns>The result of the response</returns>
		public static ErrorModalResult ShowError(ErrorDisplaySettings settings)
		{
			// A null error setting is replaced by a generic error, so an error box is still shown
			// rather than nothing.
			if (settings == null)
				settings = new ErrorDisplaySettings("Process Error", "There was an error while processing the Error Display.", ModalButtonType.Split);

			ErrorModalController modal = new ErrorModalController();
			modal.LoadSettings(settings);

			return modal.RunModal();
		}

		/// <summary>
		/// This method will display the specified settings as a Warning
		/// </summary>
		/// <param name="settings"><see cref="WarningDisplaySettings"/></param>
		/// <returns>The result of the response</returns>
		public static WarningModalResult ShowWarning(WarningDisplaySettings settings)
		{
			if (settings == null)
			{
				// For non-error kinds, null settings show a generic error box first. The returned
				// result then carries ReturnType Error so callers can tell no modal of the
				// requested kind was shown.
				ShowError(new ErrorDisplaySettings("Process Error",
					"There was an error while processing the Warning Display.",
					Strings.GetString(Strings.StringIndex.Error_Generic)));

				return new WarningModalResult { ReturnType = WarningModalReturnType.Error };
			}

			WarningModalController modal = new WarningModalController();
			modal.LoadSettings(settings);

			return modal.RunModal();
		}

		/// <summary>
		/// This method will display the specified settings as Info
		/// </summary>
		/// <param name="settings"><see cref="InfoDisplaySettings"/></param>
		/// <returns>The result of the response</returns>
		public static InfoModalResult ShowInfo(InfoDisplaySettings settings)
		{
			if (settings == null)
			{
				ShowError(new ErrorDisplaySettings("Process Error",
					"There was an error while processing the Information Display.",
					Strings.GetString(Strings.StringIndex.Error_Generic)));

				return new InfoModalResult { ReturnType = InfoModalReturnType.Error };
			}

			InfoModalController modal = new InfoModalController();
			modal.LoadSettings(settings);

			return modal.RunModal();
		}

		/// <summary>
		/// This method will display the specified settings as Success
		/// </summary>
		/// <param name="settings"><see cref="SuccessDisplaySettings"/></param>
		/// <returns>The result of the response</returns>
		public static SuccessModalResult ShowSuccess(SuccessDisplaySettings settings)
		{
			if (settings == null)
			{
				ShowError(new ErrorDisplaySettings("Process Error",
					"There was an error while processing the Success Display.",
					Strings.GetString(Strings.StringIndex.Error_Generic)));

				return new SuccessModalResult { ReturnType = SuccessModalReturnType.Error };
			}

			SuccessModalController modal = new SuccessModalController();
			modal.LoadSettings(settings);

			return modal.RunModal();
		}

		public static MessageModalResult ShowMessage(MessageDisplaySettings settings)
		{
			if (settings == null)
			{
				ShowError(new ErrorDisplaySettings("Process Error",
					"There was an error while processing the Message Display.",
					Strings.GetString(Strings.StringIndex.Error_Generic)));

				return new MessageModalResult { ReturnType = MessageModalReturnType.Error };
			}

			MessageModalController modal = new MessageModalController();
			modal.LoadSettings(settings);

			return modal.RunModal();
		}

		#endregion
	}
}

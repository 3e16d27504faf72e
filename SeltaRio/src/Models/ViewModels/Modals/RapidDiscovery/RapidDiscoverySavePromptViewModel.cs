/*
 * Holds the title, paragraph and Yes/No buttons of a save prompt dialog. The constructor creates
 * both buttons, while Title and Paragraph stay null until the caller sets them.
 */
using System;
using System.Resources;
using System.Net.Http.Headers;
using SeltaRio.Utility.CustomObjects;
using GartaTro.Collector.Common.Helper.WinCredentialsUi;
using Security = System.Security;
using GartaTro.Collector.Next.Interfaces;

namespace SeltaRio.Models.ViewModels.Modals.RapidDiscovery
{
    public class RapidDiscoverySavePromptViewModel
    {
	    public RapidDiscoverySavePromptViewModel()
		{
			YesButton = new ButtonObject();
			NoButton = new ButtonObject();
		}
		
		public String Title { get; set; }
		
		public String Paragraph { get; set; }

		public ButtonObject YesButton { get; set; }
		
		public ButtonObject NoButton { get; set; }
    }
}

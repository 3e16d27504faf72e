/*
 * Holds the title, paragraph, Remove and No buttons, and a server count for a removal confirmation
 * dialog. The constructor creates only the two buttons, so Title, Paragraph and ServerCount are
 * left for the caller to fill.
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
    public class RapidDiscoveryRemoveViewModel
    {
	    public RapidDiscoveryRemoveViewModel()
	    {
		    RemoveButton = new ButtonObject();
		    NoButton = new ButtonObject();
	    }

	    public String Title { get; set; }
	    
	    public String Paragraph { get; set; }

	    public ButtonObject RemoveButton { get; set; }
	    
	    public ButtonObject NoButton { get; set; }

	    public int ServerCount { get; set; }
    }
}

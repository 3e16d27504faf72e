/*
 * Connection modal contract that adds a settable Status text and an integer Progress.
 */
using DotNetPLog;
using SeltaRio.Models.DataModels;
using SeltaRio.Models.ViewModels.Modals.ConnectToRemoteServerViewModels;
using SeltaRio.Utility.Enums;
using System;

namespace SeltaRio.Controllers.Modals.Interfaces
{
    public interface IConnectionService : IConnectionControllerModal
    {
        string Status { get; set; }
        int Progress { get; set; }
    }
}

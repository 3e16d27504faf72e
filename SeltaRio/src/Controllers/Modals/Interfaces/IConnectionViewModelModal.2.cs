/*
 * Connection view model with connecting text, status text and integer progress.
 */
using System;

namespace SeltaRio.Controllers.Modals.Interfaces
{
    public interface IConnectionViewModelModal
    {
        string ConnectingText { get; set; }

        string Status { get; set; }

        int Progress { get; set; }
    }
}

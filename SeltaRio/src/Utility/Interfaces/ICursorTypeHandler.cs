/*
 * Switches between the wait cursor and the default cursor. It is disposable, so its owner disposes
 * it.
 */
using System;

namespace SeltaRio.Utility.Interfaces
{
    public interface ICursorTypeHandler : IDisposable
    {
        void DisplayWaitCursor();
        void DisplayDefaultCursor();
    }
}

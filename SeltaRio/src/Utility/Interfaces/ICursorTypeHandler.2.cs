/*
 * Declares a disposable handler that switches between the wait cursor and the default cursor.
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

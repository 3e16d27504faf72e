/*
 * Remembers the Mouse.OverrideCursor in effect when the handler is created and lets callers switch
 * between the wait cursor and no override. Dispose puts back the remembered cursor, whatever was
 * shown in between.
 */
using System;
using System.Windows.Input;
using SeltaRio.Utility.Interfaces;

namespace SeltaRio.Utility
{
    public class CursorTypeHandler : ICursorTypeHandler, IDisposable
    {
        private readonly Cursor _previousCursor;

        public CursorTypeHandler()
        {
            _previousCursor = Mouse.OverrideCursor;
        }

        public void DisplayWaitCursor()
        {
            Mouse.OverrideCursor = Cursors.Wait;
        }

        public void DisplayDefaultCursor()
        {
            Mouse.OverrideCursor = null;
        }

        public void Dispose()
        {
            Mouse.OverrideCursor = _previousCursor;
        }
    }
}

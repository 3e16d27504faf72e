/*
 * Shows a wait or default cursor for the whole WPF application through Mouse.OverrideCursor,
 * remembering the override present at construction so Dispose, typically at the end of a using
 * block, puts it back.
 */
using SeltaRio.Utility.Interfaces;
using System;
using System.Windows.Input;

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

/*
 * Shows the wait cursor as soon as it is created and, on Dispose, restores the
 * Mouse.OverrideCursor that was set before, so it fits a using block. The static methods change
 * the cursor without touching the saved value.
 */
using System;
using System.Windows.Input;

namespace SeltaRio.Utility
{
    [Obsolete("Use CursorTypeHandler")]
    public class WaitCursor : IDisposable
    {
        private Cursor _previousCursor;

        public WaitCursor()
        {
            _previousCursor = Mouse.OverrideCursor;
            DisplayWaitCursor();
        }

        public static void DisplayWaitCursor()
        {
            Mouse.OverrideCursor = Cursors.Wait;
        }

        public static void DisplayDefaultCursor()
        {
            Mouse.OverrideCursor = null;
        }

        public void Dispose()
        {
            Mouse.OverrideCursor = _previousCursor;
        }
    }
}

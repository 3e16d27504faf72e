/*
 * Shows the wait cursor as soon as it is constructed and restores the override captured then when
 * disposed; its static methods change the application-wide cursor without remembering anything to
 * restore.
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

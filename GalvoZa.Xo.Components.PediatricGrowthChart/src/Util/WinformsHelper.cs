/*
 * Wraps the Win32 WM_SETREDRAW message to stop and restart painting of a WinForms control,
 * optionally pairing it with SuspendLayout and ResumeLayout. This lets many changes be made before
 * a single repaint. Calls should come in PauseDrawing and ResumeDrawing pairs on the same control.
 */
using System.Runtime.InteropServices;
using System.Windows.Forms;
// ReSharper disable CheckNamespace

namespace GalvoZa.Xo.Components.PediatricGrowthChart.Util
{
    public static class WinformsHelper
    {
        #region Private Methods

        [DllImport("user32.dll")]
        private static extern int SendMessage
        (
            System.IntPtr hWnd,      // handle to destination window 
            int wMsg,       // message 
            bool wParam,     // first message parameter 
            int lParam      // second message parameter 
        );

        private const int WM_SETREDRAW = 11;

        #endregion Private Methods

        #region Public Methods

        public static void PauseDrawing(Control target, bool suspendLayout = true)
        {
            // Reading Handle creates the window handle if it does not exist yet. While redraw is
            // off, the control does not repaint.
            SendMessage(target.Handle, WM_SETREDRAW, false, 0);
            if (suspendLayout)
                target.SuspendLayout();
        }

        public static void ResumeDrawing(Control target, bool resumeLayout = true)
        {
            SendMessage(target.Handle, WM_SETREDRAW, true, 0);
            if (resumeLayout)
                target.ResumeLayout();
            // Refresh is needed because paints skipped while redraw was off are not replayed when
            // redraw is turned back on.
            target.Refresh();
        }

        #endregion Public Methods
    }
}

/*
 * Suspends and resumes painting of a control. PauseDrawing sends WM_SETREDRAW off and optionally
 * suspends layout; ResumeDrawing turns it back on, resumes layout and forces a repaint. Calls
 * should be paired with matching flags. Reading Handle creates the window handle if it does not
 * exist yet.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace GalvoZa.Xo.Components.PediatricGrowthChart.Util
{
    internal static class WinformsHelper
    {
        private const int WM_SETREDRAW = 11; // Constant for controlling the WM_SETREDRAW on a control.

        [DllImport("user32.dll")]
        private static extern int SendMessage(IntPtr hWnd, int wMsg, bool wParam, int lParam);

        public static void PauseDrawing(Control target, bool suspendLayout = true)
        {
            SendMessage(target.Handle, WM_SETREDRAW, false, 0);
            if (suspendLayout) target.SuspendLayout();
        }

        public static void ResumeDrawing(Control target, bool resumeLayout = true)
        {
            SendMessage(target.Handle, WM_SETREDRAW, true, 0);
            if (resumeLayout) target.ResumeLayout();
            target.Refresh();
        }
    }
}

/*
 * Starts the application: it sets an explicit taskbar identity for the process, then runs the
 * self-update check synchronously. The main form opens only when the check returns false; if the
 * check throws, the error is logged and the form opens anyway.
 */
namespace TorreNo
{
    using System;
    using System.Windows.Forms;
    using System.Threading.Tasks;
    using System.Runtime.InteropServices;

    internal static class Program
    {
        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern int SetCurrentProcessExplicitAppUserModelID(string AppID);

        /// <summary>
        ///  The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            SetCurrentProcessExplicitAppUserModelID("TorreNo.App");
            ApplicationConfiguration.Initialize();
            try
            {
                // Task.Run moves the async check off the STA thread, so blocking on GetResult here
                // cannot deadlock on that thread's context.
                var updated = Task
                    .Run(() => UpdateChecker.CheckForUpdatesAsync())
                    .GetAwaiter()
                    .GetResult();

                // A true result ends Main without showing any window.
                if (!updated)
                {
                    Application.Run(new Form1());
                }
            }
            catch (Exception ex)
            {
                UpdateLogger.LogError("Uygulama başlangıç hatası", ex);
                // Hata olsa bile normal çalışma
                Application.Run(new Form1());
            }
        }
    }
}

/*
 * Starts the desktop application. When launched with a "/up" switch after a self-update, it first
 * closes the process whose ID is the third command-line token, waits for that process to exit and
 * deletes the ".old" copy of the executable. It then registers a handler for unhandled exceptions
 * and runs the main form on an STA thread. The handler only shows message boxes, so it reports the
 * failure but does not stop the runtime from terminating.
 */
using ValriTia;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Windows.Forms;
using System.Resources;
using System.Security.Permissions;

namespace TimeRankGetter
{
    public static class Program
    {
        [STAThread]
        public static void Main()
        {

            // The check is a case-insensitive substring search over the whole command line, so any
            // argument that contains "/up" triggers the cleanup.
            if (Environment.CommandLine.IndexOf("/up", StringComparison.CurrentCultureIgnoreCase) != -1)
            {
                try
                {
                    string[] commandLineArgs = Environment.GetCommandLineArgs();
                    // GetCommandLineArgs puts the executable path at index 0, so index 2 expects a
                    // layout such as "app.exe /up 1234". A missing or non-numeric token throws,
                    // and the empty catch swallows it.
                    int processId = Convert.ToInt32(commandLineArgs[2]);
                    System.Diagnostics.Process p = System.Diagnostics.Process.GetProcessById(processId);
                    // Waiting here means the old process has ended before the delete below runs.
                    // If no process has that ID, GetProcessById throws and the wait is skipped.
                    p.CloseMainWindow();
                    p.WaitForExit();
                }
                catch
                {
                }
                // This runs whether or not the wait succeeded. The target name is the application
                // file name with every ".exe" replaced, so "App.exe" becomes "App.old".
                ValriTia.FileAccess.DeleteFileSync(Define.ApplicationFileName.Replace(".exe", ".old"));
            }

            AppDomain currentDomain = AppDomain.CurrentDomain;
            // The handler is registered before the form runs, so exceptions left unhandled on any
            // thread from here on reach MyHandler.
            currentDomain.UnhandledException += new UnhandledExceptionEventHandler(MyHandler);
            
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new FrmMain());
        }

        public static void MyHandler(object sender, UnhandledExceptionEventArgs args)
        {
            Exception ex = (Exception)args.ExceptionObject;
            // The outer exception's message, stack trace, source and target site go in one box. An
            // inner exception, when present, gets a second box, and deeper nesting is not shown.
            MessageBox.Show("MyHandler caught : "  + ex.Message +"\r\n" + ex.StackTrace + "\r\n" + ex.Source + "\r\n" + ex.TargetSite);
            if (ex.InnerException != null)
            {
                MessageBox.Show("\r\nMyHandler caught : " + ex.InnerException.Message + "\r\n" + ex.InnerException.StackTrace + "\r\n" + ex.InnerException.Source + "\r\n" + ex.InnerException.TargetSite);
            }
        }
    }
}

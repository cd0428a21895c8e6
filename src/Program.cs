/*
 * A named mutex lets only the first instance run the report window; later launches pass their
 * request to that instance. The first instance logs to SmartReports.log under the local
 * application data IBIS folder and runs the form. It shuts the logger down even if the form
 * throws. A later launch looks for other processes of the same name. It posts them a show message,
 * or, with three extra arguments, a create-report message carrying a start time, an hour count and
 * a binder number.
 */
using IBIS.Logging;
using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace SmartReports
{
    static class Program
    {
        /// <summary>
        /// Requests ownership at creation; the name is shared across processes, so only one
        /// instance passes the check in Main.
        /// </summary>
        static System.Threading.Mutex mutex =  new System.Threading.Mutex(true, "{8F6F0AC4-B9A1-45fd-A8CF-72F04E6BDE8F}");

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // A zero timeout makes this a test, not a wait: a second launch gets false at once.
            if (mutex.WaitOne(TimeSpan.Zero, true))
            {
                //We're running for the first time...
                var logPath =
        System.IO.Directory.CreateDirectory(
           System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData)
            + "/IBIS").FullName + "/SmartReports.log";

                var logFile = new System.IO.FileInfo(logPath);

                Logger.LogToConsole = true;
                Logger.Start(logFile);
                try
                {
                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);
                    Application.Run(new Form1());
                }
                finally
                {
                    Logger.ShutDown();
                }
                mutex.ReleaseMutex();


            }
            else
            {
                //Find the currently running instance
                Process[] processes = Process.GetProcessesByName("SmartReports");
                Process current = Process.GetCurrentProcess();

                foreach (Process process in processes)
                {
                    // The name search also returns this process, so it is skipped.
                    if (process.Id != current.Id)
                    {
                        
                        string[] args = Environment.GetCommandLineArgs();

                        // The first argument is the executable path, so a length of 1 means no
                        // extra arguments.
                        if (args.Length == 1)
                        {
                            //Pop it open.
                            NativeMethods.PostMessage(
                                process.MainWindowHandle,
                                NativeMethods.WM_SHOWME,
                                IntPtr.Zero,
                                IntPtr.Zero);
                        }
                        else if (args.Length == 4)
                        {
                            //Jump them to a specific report
                            //first parameter is on 64 bit systems a long (Int64)
                            //third is string but will always be 3 numeric digits.
                            //second can fit in 32 bit.

                            long startTimeTicks = long.Parse( args[1]);
                            int hours = int.Parse(args[2]);
                            // The binder number fills the upper 32 bits and hours the lower:
                            // "SB122" with 8 hours gives (122 << 32) | 8.
                            long binderId = ((long)int.Parse(args[3].Substring(2, 3)) << 32) | hours; //strip SB from the front

                            IntPtr wparam = new IntPtr(startTimeTicks);
                            IntPtr lparam = new IntPtr(binderId);
                            NativeMethods.PostMessage(
                                process.MainWindowHandle,
                                NativeMethods.WM_CREATEREPORT,
                                wparam,
                                lparam);
                        }


                    }



                }





            }
        }

    }
}

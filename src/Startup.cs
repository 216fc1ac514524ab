/*
 * Entry point: allows one running copy through a named mutex, maps one command-line switch to a
 * tab index, opens the device, then loads the language file and exits for /t:hide or shows the
 * main window or a password box depending on IsNeedPassword.
 */
using SelsaTia.ReadXml;
using SelsaTia.MyMessageBox;
using log4net;
using log4net.Config;
using System;
using System.Threading;
using System.Windows;

[assembly: XmlConfigurator(Watch = true)]

namespace SelsaTia
{
    internal class Startup
    {
        public static int TabIndex;

        [STAThread]
        public static void Main(string[] args)
        {
            Application app = new Application();

            bool ret;
            // ret is true only in the process that created the mutex; later launches activate the
            // first copy's window and return.
            Mutex mutex = new Mutex(true, "hwsetup", out ret);

            if(!ret)
            {
                var proce = SingleInstance.GetRunningInstance();
                if (proce != null)
                {
                    SingleInstance.HandleRunningInstance(proce);
                }
                return;
            }

            TabIndex = 0;

            if(args.Length==0)
            {
                TabIndex = 0;
            }
            else if(args.Length==1)
            {
                if (args[0] == "/t:password")
                    TabIndex = 1;
                if (args[0] == "/t:boot")
                    TabIndex = 2;
                if (args[0] == "/t:hide")
                    TabIndex = 9;
            }

            Operate.CreateFileR();
            int temp = 0;
            if (TabIndex == 9)
            {
                LanguageXml.LoadXml();
                app.Shutdown();
            }
            else
            {
                // A result of -1, a failed flag query, opens no window and Main ends.
                temp = Operate.IsNeedPassword();
                if (temp == 0)
                {
                    app.Run(new MainWindow(true));
                }
                else if (temp == 1)
                {
                    app.Run(new MessageBoxWindow(string.Empty));                  
                }
            }

            // Keeps the mutex referenced until Main ends so it is not collected and released while
            // the window runs.
            GC.KeepAlive(mutex);
        }


    }
}

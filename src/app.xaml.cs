/*
 * Reads the command-line arguments at startup. A "full" argument shows the lock window maximized;
 * without it the window is created but stays hidden.
 */
using System;
using System.Windows;

namespace LockClient
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private void App_Startup(object sender, StartupEventArgs e)
        {
            Boolean full = false;
            for (int i = 0; i < e.Args.Length; i++)
            {
                if (e.Args[i] == "full")
                {
                    full = true;
                }
            }
            MainWindow mw = new MainWindow();
            if (full == true)
            {
                mw.WindowState = WindowState.Maximized;
                mw.Show();
            }
            else
            {
                // The window stays hidden, but its constructor has already started listening, so a
                // "shutdown" command still ends the process.
                mw.Visibility = Visibility.Hidden;
            }
            
        }
    }
}

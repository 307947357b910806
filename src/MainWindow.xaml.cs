/*
 * Shows a lock image in a window and waits for text commands from a separate service over
 * XDMessaging, logging each one to a file. The listener is static and uses Compatibility mode, so
 * all windows share it. The constructor registers the "commands" channel and attaches a handler,
 * so each new window adds another handler. Every message is first appended to the log through
 * WriteLog. A "shutdown" message then ends the whole process with exit code 0.
 */
using System;
using System.Windows;
using System.IO;
using XDMessaging;


namespace LockClient
{
    public partial class MainWindow : Window
    {
        // Create Log-Files
        private static string logFilePath = @"C:\Users\jdoe\Lockscreen.log";

        // Create XD-Communicator
        private static XDMessagingClient client = new XDMessagingClient();
        private static IXDListener listener = client.Listeners.GetListenerForMode(XDTransportMode.Compatibility);

        public MainWindow()
        {
            InitializeComponent();
            

            System.Windows.Media.Imaging.BitmapImage imageSource = new System.Windows.Media.Imaging.BitmapImage();
            imageSource.BeginInit();
            imageSource.UriSource = new Uri(@"C:\Windows\ClientControl\lock\lock.png");
            // OnLoad reads the whole image into memory at EndInit, so the file is not held open
            // after loading.
            imageSource.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
            imageSource.EndInit();

            LockScreen.Source = imageSource;

            // Subscribe to a channel
            listener.RegisterChannel("commands");

            // Handle the MessageReceived event and do something
            listener.MessageReceived += (o, e) => {
                // Every message is logged before the channel check, including messages on other
                // channels and unknown commands.
                WriteLog("Command recieved from Service: " + e.DataGram.Message);
                // Check to see if it is the channel you want to listen for
                if (e.DataGram.Channel == "commands")
                {
                    // Any message other than "shutdown" is only logged and otherwise ignored.
                    switch (e.DataGram.Message)
                    {
                        case "shutdown":
                            try
                            {
                                // The process ends right here in the listener callback, without
                                // the window closing normally.
                                Environment.Exit(0);
                            }
                            catch (Exception ex)
                            {
                                WriteLog("Fehler ist: " + ex.Message);
                            }

                            break;

                    }
                }
            };
        }

        /// <summary>
        /// Each call opens the file, writes one line and closes it again. It creates the directory
        /// and the file if they are missing, and otherwise appends.
        /// </summary>
        public static void WriteLog(string strLog)
        {
            StreamWriter log;
            FileStream fileStream = null;
            DirectoryInfo logDirInfo = null;
            FileInfo logFileInfo = new FileInfo(logFilePath);
            logDirInfo = new DirectoryInfo(logFileInfo.DirectoryName);
            if (!logDirInfo.Exists) logDirInfo.Create();
            if (!logFileInfo.Exists)
            {
                fileStream = logFileInfo.Create();
            }
            else
            {
                fileStream = new FileStream(logFilePath, FileMode.Append);
            }
            log = new StreamWriter(fileStream);
            log.WriteLine(strLog);
            log.Close();
        }
    }
}

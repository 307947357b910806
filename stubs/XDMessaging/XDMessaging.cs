// Stand-in for the XDMessaging library, which the package registry here doesn't serve.
// Only the compatibility mode between processes on one machine: a message to channel C is a
// file dropped into Path.Combine(Path.GetTempPath(), "XDMessaging", C), its text the message.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace XDMessaging
{
    public enum XDTransportMode
    {
        Compatibility
    }

    public class XDMessagingClient
    {
        public Listeners Listeners { get; } = new Listeners();
    }

    public class Listeners
    {
        public IXDListener GetListenerForMode(XDTransportMode mode)
        {
            // The mode argument is ignored here: every call returns a new file-polling listener,
            // whereas XDMessaging picks the listener's transport by the mode it is given.
            return new FileListener();
        }
    }

    public interface IXDListener
    {
        event EventHandler<XDMessageEventArgs> MessageReceived;

        void RegisterChannel(string channelName);
    }

    public class DataGram
    {
        public DataGram(string channel, string message)
        {
            Channel = channel;
            Message = message;
        }

        public string Channel { get; }

        public string Message { get; }
    }

    public class XDMessageEventArgs : EventArgs
    {
        public XDMessageEventArgs(DataGram dataGram)
        {
            DataGram = dataGram;
        }

        public DataGram DataGram { get; }
    }

    internal class FileListener : IXDListener
    {
        private readonly List<string> channels = new List<string>();
        private Thread poller;

        public event EventHandler<XDMessageEventArgs> MessageReceived;

        public void RegisterChannel(string channelName)
        {
            Directory.CreateDirectory(Folder(channelName));
            lock (channels)
            {
                if (!channels.Contains(channelName)) channels.Add(channelName);
                if (poller != null) return;
                poller = new Thread(Poll) { IsBackground = true };
                poller.Start();
            }
        }

        private static string Folder(string channel)
        {
            return Path.Combine(Path.GetTempPath(), "XDMessaging", channel);
        }

        private void Poll()
        {
            while (true)
            {
                Thread.Sleep(200);
                string[] registered;
                lock (channels) registered = channels.ToArray();
                foreach (string channel in registered)
                {
                    foreach (string file in Directory.GetFiles(Folder(channel)).OrderBy(File.GetLastWriteTimeUtc))
                    {
                        string message;
                        try
                        {
                            // Exclusive, so a file that its writer still has open waits for the next round.
                            using (var reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.None)))
                            {
                                message = reader.ReadToEnd().Trim();
                            }
                            File.Delete(file);
                        }
                        catch (IOException)
                        {
                            continue;
                        }
                        MessageReceived?.Invoke(this, new XDMessageEventArgs(new DataGram(channel, message)));
                    }
                }
            }
        }
    }
}

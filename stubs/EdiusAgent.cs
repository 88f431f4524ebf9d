// Stand-in for the video editor's agent: reads its messages, one per line, and publishes them as events.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using EdiusMamAgent;
using Microsoft.Practices.CompositeUI.EventBroker;

namespace EdiusMamAgent
{
    public enum MamCommandMessages { BeginCapture, BeginCaptureFile, EndCapture, MXFOpenFile, MXFCloseFile, MXFSaveFile }

    public class EdiusEventArgs : EventArgs
    {
        public EdiusEventArgs(MamCommandMessages msg, string info)
        {
            Msg = msg;
            Info = info;
        }

        public MamCommandMessages Msg { get; }
        public string Info { get; }
    }
}

namespace MamClient2.EdiusAgent
{
    public class EdiusAgentService
    {
        [EventPublication("EdiusEventReceived", PublicationScope.Global)]
        public event EventHandler<EdiusEventArgs> EdiusEventReceived;

        /// <summary>Raises the event for each line "MessageName info" until the input ends.</summary>
        public void Listen(TextReader input)
        {
            string line;
            while ((line = input.ReadLine()) != null)
            {
                string[] parts = line.Trim().Split(new[] { ' ', '\t' }, 2);
                string name = Enum.GetNames(typeof(MamCommandMessages)).FirstOrDefault(n => string.Equals(n, parts[0], StringComparison.OrdinalIgnoreCase));
                if (name == null)
                    continue;
                string info = parts.Length > 1 ? parts[1].Trim() : "";
                MamCommandMessages msg = (MamCommandMessages)Enum.Parse(typeof(MamCommandMessages), name);
                EdiusEventReceived?.Invoke(this, new EdiusEventArgs(msg, info.Length > 0 ? info : null));
            }
        }

        /// <summary>Listens on a background thread.</summary>
        public void Start(TextReader input)
        {
            new Thread(() => Listen(input)) { IsBackground = true, Name = "EdiusAgent" }.Start();
        }
    }
}

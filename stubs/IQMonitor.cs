// Stand-in for the IQMonitor device, which sniffs an IO-Link line. It captures nothing: it replays
// the trace segment file named by the environment variable IQMONITOR_REPLAY, one record a line.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using com.galnoria.iqtools.IoLink.Parser;

namespace com.galnoria.iqtools.IoLinkMasters.IQMonitor
{
    public class IQMonitor
    {
        public const string ReplayVariable = "IQMONITOR_REPLAY";
        private const double MaxDelayMs = 100;

        private volatile bool running;
        private Thread thread;

        public event Action<List<byte>> RawMessageReceived;

        public event Action<string> Error;

        /// <summary>
        /// Replays on a background thread, waiting between records as their timestamps do (at
        /// most 100 ms). Without a replay file the thread reports, after that wait, that the
        /// device is not connected.
        /// </summary>
        public void Start()
        {
            string path = Environment.GetEnvironmentVariable(ReplayVariable);
            running = true;
            thread = new Thread(() => Replay(path)) { IsBackground = true };
            thread.Start();
        }

        public void Stop()
        {
            running = false;
            thread?.Join();
            thread = null;
        }

        private void Replay(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                Thread.Sleep(TimeSpan.FromMilliseconds(MaxDelayMs));
                Error?.Invoke("monitor device is not connected");
                return;
            }
            List<List<byte>> records = TracePersistance.LoadRawFromHexTxt(path);
            for (int i = 0; i < records.Count && running; i++)
            {
                if (i > 0)
                {
                    ulong previous = TraceParser.ReadTimestamp(records[i - 1]);
                    ulong current = TraceParser.ReadTimestamp(records[i]);
                    Thread.Sleep(TimeSpan.FromMilliseconds(current > previous ? Math.Min(MaxDelayMs, (current - previous) / 1000.0) : 0));
                }
                RawMessageReceived?.Invoke(records[i]);
            }
        }
    }
}

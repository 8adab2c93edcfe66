/*
 * Collects a refresh run's progress text in one string. Each append or clear swaps in a whole new
 * string through Interlocked.Exchange.
 */
using System;
using System.Threading;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGPlasticSCMStateLog
    {
        private string log = "";

        public string Log
        {
            get { return log; }
            private set { Interlocked.Exchange(ref log, value); }
        }

        public void AddLog(string log)
        {
            Log = Log + log + Environment.NewLine;
        }

        public void Clear()
        {
            Log = "";
        }
    }
}

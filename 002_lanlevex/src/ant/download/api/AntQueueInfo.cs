using System;
using lanlevex.BO;
using lanlevex.api;
using Newtonsoft.Json;

namespace ant.download.api
{
    /// <summary>
    /// A download queue: its schedule, its rate limit and what happens when it has finished. The
    /// main queue has an empty Guid; a queue with a null Guid is new to AddUpdateQueue.
    /// </summary>
    public class AntQueueInfo
    {
        public enum StartTypeEnum { StartOnce, StartEvery }

        public string Name { get; set; }
        public string Guid { get; set; }
        public bool StartAtStartup { get; set; }

        public bool StartAtEnabled { get; set; }
        public TimeSpan StartAtTime { get; set; }
        public StartTypeEnum StartType { get; set; }
        public DateTime StartOnceDate { get; set; }
        public bool StartMon { get; set; }
        public bool StartTue { get; set; }
        public bool StartWed { get; set; }
        public bool StartThu { get; set; }
        public bool StartFri { get; set; }
        public bool StartSat { get; set; }
        public bool StartSun { get; set; }
        public bool StopAtEnabled { get; set; }
        public TimeSpan StopAtTime { get; set; }

        public AntMaxDownloadRate MaxDownloadRate { get; set; }

        public bool CloseDNWhenFinished { get; set; }
        public bool RunFileWhenFinished { get; set; }
        public string RunFile { get; set; }
        public bool ShutdownWhenFinished { get; set; }
        public SystemShutdownType ShutdownType { get; set; }
        public bool ForceProcesses { get; set; }

        /// <summary>Downloads of the queue are started only while it runs.</summary>
        [JsonIgnore] public bool Running { get; set; }

        /// <summary>Bytes of all the queue's connections, for its limit.</summary>
        internal ConnectionSpeedLog SpeedLog = new ConnectionSpeedLog();

        /// <summary>A download of the queue ended since it last finished.</summary>
        [JsonIgnore] internal bool HadWork { get; set; }

        /// <summary>The scheduled start lies in (from, to].</summary>
        internal bool StartDue(DateTime from, DateTime to)
        {
            if (!StartAtEnabled) return false;
            if (StartType == StartTypeEnum.StartOnce) return Within(StartOnceDate.Date + StartAtTime, from, to);
            for (var day = from.Date; day <= to.Date; day = day.AddDays(1))
                if (OnDay(day.DayOfWeek) && Within(day + StartAtTime, from, to)) return true;
            return false;
        }

        internal bool StopDue(DateTime from, DateTime to)
        {
            if (!StopAtEnabled) return false;
            for (var day = from.Date; day <= to.Date; day = day.AddDays(1))
                if (Within(day + StopAtTime, from, to)) return true;
            return false;
        }

        static bool Within(DateTime t, DateTime from, DateTime to) { return t > from && t <= to; }

        bool OnDay(DayOfWeek d)
        {
            switch (d)
            {
                case DayOfWeek.Monday: return StartMon;
                case DayOfWeek.Tuesday: return StartTue;
                case DayOfWeek.Wednesday: return StartWed;
                case DayOfWeek.Thursday: return StartThu;
                case DayOfWeek.Friday: return StartFri;
                case DayOfWeek.Saturday: return StartSat;
                default: return StartSun;
            }
        }
    }
}

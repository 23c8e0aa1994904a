using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace lanlevex.BO
{
    public enum SystemShutdownType { Shutdown, Hibernate, Sleep }

    /// <summary>
    /// Turns the computer off, hibernates or suspends it through the Windows programs for that
    /// (shutdown.exe, rundll32.exe), as a queue asks when it has finished.
    /// </summary>
    public static class SystemShutdownManager
    {
        [DllImport("powrprof.dll")]
        static extern bool IsPwrHibernateAllowed();

        [DllImport("powrprof.dll")]
        static extern bool IsPwrSuspendAllowed();

        /// <summary>Shutdown always; hibernate and sleep when the power settings allow them.</summary>
        public static List<SystemShutdownType> ListAvailableTypes()
        {
            var list = new List<SystemShutdownType> { SystemShutdownType.Shutdown };
            try
            {
                if (IsPwrHibernateAllowed()) list.Add(SystemShutdownType.Hibernate);
                if (IsPwrSuspendAllowed()) list.Add(SystemShutdownType.Sleep);
            }
            catch (Exception)
            {
            }
            return list;
        }

        /// <summary>force closes programs that would hold the shutdown up.</summary>
        public static void Shutdown(SystemShutdownType type, bool force)
        {
            string program = "shutdown.exe", args;
            switch (type)
            {
                case SystemShutdownType.Hibernate:
                    args = "/h";
                    break;
                case SystemShutdownType.Sleep:
                    program = "rundll32.exe";
                    args = "powrprof.dll,SetSuspendState 0,1,0";
                    force = false;
                    break;
                default:
                    args = "/s /t 0";
                    break;
            }
            if (force) args += " /f";
            Process.Start(new ProcessStartInfo(program, args) { UseShellExecute = false, CreateNoWindow = true });
        }
    }
}

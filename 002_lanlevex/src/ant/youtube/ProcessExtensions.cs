/*
 * Adds an IsRunning extension: a process counts as running while GetProcessById still finds its
 * id, and as stopped when that lookup throws ArgumentException.
 */
namespace ant.youtube {
    using System;
    using System.Diagnostics;
    

    public static class ProcessExtensions {

        public static bool IsRunning(this Process process) {
            if (process == null) {
                throw new ArgumentNullException("process");
            }

            try {
                Process.GetProcessById(process.Id);
            } catch (ArgumentException) {
                return false;
            }
            return true;
        }
    }

}

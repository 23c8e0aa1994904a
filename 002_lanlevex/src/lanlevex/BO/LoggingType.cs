namespace lanlevex.BO
{
    /// <summary>Log levels; the numbers are the colour index LoggingBO.Log takes (1 info, 2 default, 3 error).</summary>
    public static class LoggingType
    {
        public enum LogLevel
        {
            Info = 1,
            Error = 2,
            CriticalError = 3
        }
    }
}

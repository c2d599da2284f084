// Stand-in for the host application: the log, written to the standard error stream.
using System;

namespace WH.Common
{
    public static class Logger
    {
        public static void LogVerbose(string message)
        {
            Write("VERBOSE", message);
        }

        public static void LogInformation(string message)
        {
            Write("INFO", message);
        }

        public static void LogWarning(string message)
        {
            Write("WARNING", message);
        }

        public static void LogException(Exception exception)
        {
            Write("ERROR", exception.ToString());
        }

        public static void LogException(Exception exception, string message)
        {
            Write("ERROR", message + ": " + exception);
        }

        private static void Write(string level, string message)
        {
            Console.Error.WriteLine("{0} {1}", level, message);
        }
    }
}

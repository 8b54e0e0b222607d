// Stand-in for UnityEngine's Debug and ILogger (the engine is not rebuilt): messages go to standard error; Log and LogWarning only while unityLogger.logEnabled.
using System;

namespace UnityEngine
{
    public interface ILogger
    {
        bool logEnabled { get; set; }
    }

    public static class Debug
    {
        private sealed class ConsoleLogger : ILogger
        {
            public bool logEnabled { get; set; } = true;
        }

        public static ILogger unityLogger { get; } = new ConsoleLogger();

        public static void Log(object message)
        {
            if (unityLogger.logEnabled)
            {
                Console.Error.WriteLine(message);
            }
        }

        public static void LogWarning(object message)
        {
            if (unityLogger.logEnabled)
            {
                Console.Error.WriteLine("Warning: " + message);
            }
        }

        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);

        public static void LogException(Exception exception) => Engine.Report(exception);
    }
}

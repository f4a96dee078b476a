using System;

namespace Engine
{
    public static class Logger
    {
        public enum LogLevel
        {
            Debug,
            Warning,
            Error
        }

        public static event Action<string, LogLevel> LogHandlers;

        /// <summary>
        /// A message is passed to every subscribed handler. When nothing is subscribed it is
        /// dropped, and the level defaults to Debug.
        /// </summary>
        public static void Log(string message, LogLevel level = LogLevel.Debug)
        {
            if (LogHandlers != null)
            {
                LogHandlers(message, level);
            }
        }
    }
}

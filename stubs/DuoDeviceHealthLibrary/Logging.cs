// Stand-in for the outside device-health library's Logging namespace: writes to System.Diagnostics.Trace.
using System.Diagnostics;

namespace DuoDeviceHealthLibrary.Logging
{
    public interface ILog
    {
        void Error(string message, Exception exception = null);
        void Warn(string message, Exception exception = null);
    }

    public static class LogManager
    {
        public static ILog GetLogger<T>() => new TraceLog(typeof(T).Name);

        public static ILog GetLogger(string name) => new TraceLog(name);

        private class TraceLog(string name) : ILog
        {
            public void Error(string message, Exception exception = null) => Trace.TraceError($"{name}: {message} {exception}");

            public void Warn(string message, Exception exception = null) => Trace.TraceWarning($"{name}: {message} {exception}");
        }
    }
}

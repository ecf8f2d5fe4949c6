/*
 * Filters Unity console logging by a level stored in each logger. A lazily created shared instance
 * starts at LogLevel.Debug.
 */
using UnityEngine;

public class TieredLogger
{
    static TieredLogger _instance;

    public LogLevel _logLevel;
        public TieredLogger(LogLevel level)
        {
            _logLevel = level;
        }

        public static TieredLogger Instance
        {
            get
            {
                // Created on first access without locking. Because _logLevel is public, changing
                // it on Instance affects every caller that uses the shared logger.
                if (_instance == null)
                {
                    //Give a default setting if there isn't an instance
                    _instance = new TieredLogger(LogLevel.Debug);
                }
                return _instance;
            }
        }

        public void Debug(object message)
        {
            // Each method prints only when the stored level compares at or above its own level in
            // LogLevel's numeric order.
            if(_logLevel >= LogLevel.Debug)
            UnityEngine.Debug.Log(message);
        }

        public void Verbose1(object message)
        {
            if (_logLevel >= LogLevel.Verbose1)
                UnityEngine.Debug.Log(message);
        }
        public void Verbose2(object message)
        {
            if (_logLevel >= LogLevel.Verbose2)
                UnityEngine.Debug.Log(message);
        }
        public void Info(object message)
        {
            if (_logLevel >= LogLevel.Info)
            UnityEngine.Debug.Log(message);
        }

        public void Error(object message)
        {
            // Error and Fatal also go through Debug.Log, so Unity shows them at the same severity
            // as the other levels.
            if (_logLevel >= LogLevel.Error)
            UnityEngine.Debug.Log(message);
        }

        public void Fatal(object message)
        {
            if (_logLevel >= LogLevel.Fatal)
                UnityEngine.Debug.Log(message);
        }

}

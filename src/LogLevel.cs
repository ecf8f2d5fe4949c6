/// <summary>
/// Logging levels for TieredLogger, ordered so that a higher level logs more.
/// </summary>
public enum LogLevel
{
    Fatal,
    Error,
    Info,
    Debug,
    Verbose1,
    Verbose2
}

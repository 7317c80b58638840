/// <summary>
/// Log levels of KLog, from least to most severe. A sink writes a message when its level is at
/// least the sink's threshold: All (0, the default threshold) lets everything through, NONE
/// silences the sink. The category names (Load, XML, Mod, game, ...) rank as plain log lines.
/// </summary>
public enum KLogLevel
{
    All = 0,
    Dbg = 1,
    Debug = 1,
    Log = 2,
    Default = 2,
    Normal = 2,
    Base = 2,
    Load = 2,
    XML = 2,
    Mod = 2,
    game = 2,
    Warn = 3,
    Error = 4,
    ERROR = 4,
    Die = 4,
    Crash = 5,
    NONE = 6,
}

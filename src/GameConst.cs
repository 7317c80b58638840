/// <summary>
/// Names of the hot keys: each is the ID of its row in Settings/Input/InputSetting.txt, which
/// InputMgr.GetInputKeyDown takes.
/// </summary>
public static class GameConst
{
    /// <summary>
    /// Each value is the constant's own identifier through nameof, so renaming a constant also
    /// changes the key it passes, and the new name must still match a row ID in the settings. Being
    /// const strings, the values are built into calling code when it compiles.
    /// </summary>
    public const string ShowOrHide = nameof(ShowOrHide);
    public const string QuickSave = nameof(QuickSave);
    public const string GamePauseOrPlay = nameof(GamePauseOrPlay);
    /// <summary>
    /// SpeedP and SpeedN are two separate keys, and each needs its own row.
    /// </summary>
    public const string SpeedP = nameof(SpeedP);
    public const string SpeedN = nameof(SpeedN);
    public const string Work = nameof(Work);
    public const string School = nameof(School);
    public const string World = nameof(World);
    public const string Help = nameof(Help);
    public const string BuildPanel = nameof(BuildPanel);
    public const string RepeatBuild = nameof(RepeatBuild);
    public const string Harvest = nameof(Harvest);
    public const string Cutoff = nameof(Cutoff);
    public const string Mine = nameof(Mine);
    public const string Log = nameof(Log);
    public const string RemoveFloor = nameof(RemoveFloor);
    public const string Explore = nameof(Explore);
    public const string Melting = nameof(Melting);
    public const string Hunting = nameof(Hunting);
    public const string CancelCMD = nameof(CancelCMD);
    public const string Dismantle = nameof(Dismantle);
    public const string SwitchWMShow = nameof(SwitchWMShow);
    public const string SwitchNMShow = nameof(SwitchNMShow);
    public const string SimpleMode = nameof(SimpleMode);
    public const string SwichNpc = nameof(SwichNpc);
}

/// <summary>
/// Message ids that code raises and clears by name (MessageMgr.AddMessage/RemoveMessage): rows of
/// Settings/Ui/NpcUIEvent/NpcUIEvent.txt of their own (the old MsgMgr numbers 38 and 39 are other messages
/// there).
/// </summary>
public static class MessageShowKind
{
    /// <summary>The cold warning of late autumn (old message 38).</summary>
    public const int Cold = 69;

    /// <summary>The heat warning of early summer (old message 39).</summary>
    public const int Hot = 70;
}

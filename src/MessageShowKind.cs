/// <summary>
/// Message ids that code raises and clears by name (MessageMgr.AddMessage/RemoveMessage); they
/// keep the numbers of the old MsgMgr messages they replace.
/// </summary>
public static class MessageShowKind
{
    /// <summary>The cold warning of late autumn (old message 38).</summary>
    public const int Cold = 38;

    /// <summary>The heat warning of early summer (old message 39).</summary>
    public const int Hot = 39;
}

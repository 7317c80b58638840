using FairyGUI;

/// <summary>
/// The teaching mask: it lies over the whole screen, leaves one object to be clicked, and goes
/// away when the player clicks that object (or the mask).
/// </summary>
public class Wnd_TeachMash : Window
{
    private GGraph Mask;

    private GObject Locked;

    protected override void OnInit()
    {
        var pane = new GComponent();
        Mask = new GGraph();
        Mask.name = "mask";
        Mask.SetSize(GRoot.inst.width, GRoot.inst.height);
        Mask.onClick.Add(Hide);
        pane.AddChild(Mask);
        contentPane = pane;
        MakeFullScreen();
    }

    /// <summary>Shows the mask, leaving obj free: a click on it closes the mask.</summary>
    public void LockObject(GObject obj)
    {
        Locked = obj;
        Show();
        if (Locked != null)
            Locked.onClick.Add(OnClickLocked);
    }

    void OnClickLocked()
    {
        Hide();
    }

    protected override void OnHide()
    {
        if (Locked != null)
            Locked.onClick.Remove(OnClickLocked);
        Locked = null;
    }
}

using System.Collections;
using XiaWorld.SaveLoad;

/// <summary>
/// Base of the managers that MainManager holds and drives, in list order: Init (at the menu for
/// PreInit managers, otherwise when the game starts), PreRun before a world is made or loaded,
/// Step and Render each tick (while paused only those with PauseUpdate), Save and Load with the
/// save data, AfterLoad then AfterLoad2 once every manager has loaded, and Destroy in reverse
/// order when the game ends.
/// </summary>
public abstract class IManagerModule
{
    /// <summary>Shown while the manager initialises.</summary>
    public virtual string Desc
    {
        get { return GetType().Name; }
    }

    /// <summary>Whether Init already runs at the main menu (data the menus need).</summary>
    public virtual bool PreInit
    {
        get { return false; }
    }

    /// <summary>Whether Step, Render and OnGui also run while the game is paused.</summary>
    public virtual bool PauseUpdate
    {
        get { return false; }
    }

    public virtual void Init()
    {
    }

    public virtual void PreRun()
    {
    }

    public virtual void Step(float dt)
    {
    }

    public virtual void Render(float dt)
    {
    }

    public virtual void OnGui()
    {
    }

    public virtual void Save(SL_GAME data)
    {
    }

    public virtual IEnumerator Load(SL_GAME data)
    {
        yield break;
    }

    public virtual void AfterLoad(SL_GAME data)
    {
    }

    public virtual void AfterLoad2(SL_GAME data)
    {
    }

    public virtual void Destroy()
    {
    }
}

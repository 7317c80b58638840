namespace XiaWorld
{
    /// <summary>
    /// 界面设置
    /// A manager slot in MainManager's list for the in-game interface settings. No code reads it
    /// yet: it only holds its Instance and saves nothing, so the save order of the managers after it
    /// stays as MainManager lists them.
    /// </summary>
    public class UiSetting : IManagerModule
    {
        public static UiSetting Instance { get; private set; }

        public UiSetting()
        {
            Instance = this;
        }

        public override void Init()
        {
            Instance = this;
        }

        public override void Destroy()
        {
        }
    }
}

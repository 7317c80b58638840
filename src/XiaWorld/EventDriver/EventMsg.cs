/*
 * Shows the event's name and description, separated by a newline, in a notice window titled with
 * text fetched by TFMgr.Get.
 */
namespace XiaWorld.EventDriver
{
    /// <summary>
    /// 弹框消息
    /// </summary>
    public class EventMsg : EventBase
    {
        public override bool Enter(GameEventMgr.EventData data, GameEventMgr.EventSaveData save)
        {
            Wnd_Message.Show($"{data.Name}\n{data.Desc}",(int)Wnd_Message.WindowTypes.Notice,null,false,TFMgr.Get("信鸽信息"));
            return true;
        }
    }
}

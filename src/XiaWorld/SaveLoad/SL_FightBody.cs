using Newtonsoft.Json;

namespace XiaWorld.SaveLoad
{
    /// <summary>
    /// A fight body keeps everything in its own JSON members, so its record is empty.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SL_FightBody
    {
    }
}

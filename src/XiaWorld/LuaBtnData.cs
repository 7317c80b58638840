/*
 * Plain holder of strings for a button, with no logic of its own.
 */
using XiaWorld.UI;

namespace XiaWorld
{
    public class LuaBtnData
    {
        public string name;
        public string icon;
        public string desc;
        public string lua;
        public string cmd;
    }
}

/*
 * A toil with no behaviour of its own beyond the ToilBase defaults.
 */
using XiaWorld.UI;
using UnityEngine;

namespace XiaWorld
{
    public class ToilRest : ToilBase
    {
        public ToilRest()
        { }
        
    }
}

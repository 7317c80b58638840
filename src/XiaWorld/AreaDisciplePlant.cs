/*
 * A plant area that marks itself as a disciple area when constructed. At init it shows its HUD and
 * takes a default name from TFMgr.Get when none is set.
 */
using Newtonsoft.Json;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class AreaDisciplePlant : AreaPlant
    {
        public AreaDisciplePlant() : base()
        {
            this.IsDisciple = true;
        }

        protected override int TiledID => -38;

        protected override void OnInit(AreaTypeDef def)
        {
            if (string.IsNullOrEmpty(Name))
            {
                this.Name = TFMgr.Get("药田");
            }
            this.HasHUD = true;
        }
    }
}

// Stands in for Unity: UnityEngine.UI and UnityEngine.EventSystems, the uGUI pieces the game's files name (the game's
// own windows are FairyGUI). They hold what is set on them.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
    }

    public interface IEventSystemHandler
    {
    }

    public interface ISelectHandler : IEventSystemHandler
    {
        void OnSelect(BaseEventData eventData);
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
        public int fontSize { get; set; } = 14;
    }
}

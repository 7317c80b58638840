// Stands in for FairyGUI: the plain display objects GImage, GGraph, GGroup and GLoader (art is a
// blank placeholder: a loader only keeps its url).
using System;

namespace FairyGUI
{
    public partial class GImage : GObject
    {
        public FlipType flip;
        public FillMethod fillMethod;
        public int fillOrigin;
        public bool fillClockwise = true;
        public float fillAmount = 1;
    }

    public partial class GGraph : GObject
    {
        public object nativeObject { get; private set; }

        /// <summary>Puts a wrapped scene object inside the graph's place.</summary>
        public void SetNativeObject(object obj) { nativeObject = obj; }
    }

    public class GGroup : GObject
    {
        public GroupLayoutType layout;
        public int lineGap;
        public int columnGap;
        public bool excludeInvisibles;
        public bool autoSizeDisabled;
        public int mainGridIndex = -1;
        public int mainGridMinSize = 10;

        /// <summary>
        /// Both methods are empty in this stub, so a group's bounds are never recomputed from its
        /// children as FairyGUI does.
        /// </summary>
        public void SetBoundsChangedFlag() { }
        public void EnsureBoundsCorrect() { }
    }

    public partial class GLoader : GObject
    {
        protected string _url;

        public AlignType align;
        public VertAlignType verticalAlign;
        public FillType fill;
        public bool shrinkOnly;
        public bool autoSize;
        public bool playing = true;
        public int frame;
        public float timeScale = 1;
        public bool showErrorSign;
        public FillMethod fillMethod;
        public int fillOrigin;
        public bool fillClockwise = true;
        public float fillAmount = 1;
        public GComponent component { get; private set; }

        public string url
        {
            get { return _url; }
            set
            {
                if (_url == value)
                    return;
                _url = value;
                LoadContent();
            }
        }

        public override string icon
        {
            get { return url; }
            set { url = value; }
        }

        /// <summary>
        /// Only a package URL that yields a component does anything here; an image item from a
        /// package leaves component null. The base LoadExternal is empty, where FairyGUI loads a
        /// texture from Resources.
        /// </summary>
        protected virtual void LoadContent()
        {
            component = null;
            _texture = null;
            if (string.IsNullOrEmpty(_url))
                return;
            if (_url.StartsWith(UIPackage.URL_PREFIX, StringComparison.Ordinal))
                component = UIPackage.CreateObjectFromURL(_url) as GComponent;
            else
                LoadExternal();
        }

        /// <summary>Loads what is not in a package (a file or a custom scheme); subclasses do it.</summary>
        protected virtual void LoadExternal() { }

        protected virtual void FreeExternal(NTexture texture) { }

        protected void onExternalLoadSuccess(NTexture texture) { _texture = texture; }
        protected void onExternalLoadFailed() { _texture = null; }
    }

    public enum FlipType { None, Horizontal, Vertical, Both }
}

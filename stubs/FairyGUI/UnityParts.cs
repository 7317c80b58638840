// Stands in for FairyGUI: the parts that take Unity values (positions, colours, textures, scene
// objects, keys).
using System;
using UnityEngine;

namespace FairyGUI
{
    public partial class GObject
    {
        public Vector2 xy
        {
            get { return new Vector2(x, y); }
            set { SetXY(value.x, value.y); }
        }

        public Vector3 position
        {
            get { return new Vector3(x, y, z); }
            set { SetPosition(value.x, value.y, value.z); }
        }

        public Vector2 size
        {
            get { return new Vector2(width, height); }
            set { SetSize(value.x, value.y); }
        }

        public Vector2 scale
        {
            get { return new Vector2(scaleX, scaleY); }
            set { SetScale(value.x, value.y); }
        }

        public Vector2 pivot
        {
            get { return new Vector2(pivotX, pivotY); }
            set { SetPivot(value.x, value.y); }
        }

        /// <summary>A point of this object in root coordinates (objects are not scaled on screen here).</summary>
        public Vector2 LocalToGlobal(Vector2 pt)
        {
            // Only each object's x and y are added, from this object up through its parents;
            // FairyGUI also applies scale, rotation, skew and pivot.
            for (GObject p = this; p != null; p = p.parent)
            {
                pt.x += p.x;
                pt.y += p.y;
            }
            return pt;
        }

        public Vector2 GlobalToLocal(Vector2 pt)
        {
            for (GObject p = this; p != null; p = p.parent)
            {
                pt.x -= p.x;
                pt.y -= p.y;
            }
            return pt;
        }

        public Vector2 LocalToRoot(Vector2 pt, GRoot r) { return LocalToGlobal(pt); }
        public Vector2 RootToLocal(Vector2 pt, GRoot r) { return GlobalToLocal(pt); }

        public Rect LocalToGlobal(Rect rect)
        {
            Vector2 p = LocalToGlobal(new Vector2(rect.x, rect.y));
            return new Rect(p.x, p.y, rect.width, rect.height);
        }
    }

    public partial class GImage
    {
        public readonly Image image = new Image();

        public Color color
        {
            get { return image.color; }
            set { image.color = value; }
        }
    }

    /// <summary>The drawn picture of a GImage: only its tint is kept.</summary>
    public class Image : DisplayObject
    {
        public Color color = Color.white;
        public NTexture texture;
    }

    public partial class GGraph
    {
        public Color color = Color.white;

        /// <summary>
        /// lineSize and lineColor are ignored and nothing is drawn, so only the size and fill
        /// colour are kept; FairyGUI draws the shape with its outline.
        /// </summary>
        public void DrawRect(float aWidth, float aHeight, int lineSize, Color lineColor, Color fillColor)
        {
            SetSize(aWidth, aHeight);
            color = fillColor;
        }

        public void DrawEllipse(float aWidth, float aHeight, Color fillColor)
        {
            SetSize(aWidth, aHeight);
            color = fillColor;
        }
    }

    public partial class GLoader
    {
        NTexture _texture;

        public Color color = Color.white;

        /// <summary>A texture shown directly instead of the url's.</summary>
        public NTexture texture
        {
            get { return _texture; }
            set
            {
                _texture = value;
                if (value != null)
                {
                    _url = null;
                    component = null;
                }
            }
        }
    }

    public partial class GTextField
    {
        public Color color
        {
            get { return textFormat.color; }
            set { textFormat.color = value; }
        }

        public Color strokeColor = Color.black;
        public Vector2 shadowOffset;
    }

    public partial class TextFormat
    {
        public Color color = Color.black;
        public Color outlineColor = Color.black;
    }

    public partial class GLabel
    {
        public Color titleColor
        {
            get { return GetTextField()?.color ?? Color.black; }
            set { if (GetTextField() != null) GetTextField().color = value; }
        }

        public Color color
        {
            get { return titleColor; }
            set { titleColor = value; }
        }
    }

    public partial class GButton
    {
        public Color titleColor
        {
            get { return GetTextField()?.color ?? Color.black; }
            set { if (GetTextField() != null) GetTextField().color = value; }
        }

        public Color color
        {
            get { return titleColor; }
            set { titleColor = value; }
        }
    }

    public partial class GSlider
    {
        /// <summary>The range the user may drag the value within (x: lowest, y: highest).</summary>
        public Vector2 MoveRange = new Vector2(float.MinValue, float.MaxValue);
    }

    public partial class GRoot
    {
        /// <summary>Where a popup goes below target, in root coordinates.</summary>
        public Vector2 GetPoupPosition(GObject popup, GObject target, PopupDirection dir)
        {
            // dir is ignored: the popup goes below target, or above it when it would pass the
            // root's height; FairyGUI also honours the Up and Down directions.
            Vector2 pos = target != null ? target.LocalToGlobal(new Vector2(0, target.height)) : Stage.inst.touchPosition;
            if (pos.x + popup.width > width)
                pos.x = width - popup.width;
            if (pos.y + popup.height > height)
                pos.y = (target != null ? target.LocalToGlobal(Vector2.zero).y : pos.y) - popup.height;
            return pos;
        }

        public Vector2 GetPoupPosition(GObject popup) { return GetPoupPosition(popup, null, PopupDirection.Auto); }
        public Vector2 GetPoupPosition(GObject popup, GObject target) { return GetPoupPosition(popup, target, PopupDirection.Auto); }
    }

    public partial class InputEvent
    {
        public KeyCode keyCode;
        public Vector2 position { get { return new Vector2(x, y); } }
    }

    public partial class Stage
    {
        /// <summary>The pointer's last position on the screen.</summary>
        public Vector2 touchPosition;

        /// <summary>
        /// touchId is ignored and the one stored position is returned, whereas FairyGUI looks up
        /// that touch.
        /// </summary>
        public Vector2 GetTouchPosition(int touchId) { return touchPosition; }
    }

    /// <summary>A texture as the UI holds it.</summary>
    public class NTexture
    {
        public Texture nativeTexture { get; private set; }
        public Rect uvRect = new Rect(0, 0, 1, 1);

        public NTexture(Texture texture)
        {
            nativeTexture = texture;
        }

        public int width { get { return nativeTexture != null ? nativeTexture.width : 0; } }
        public int height { get { return nativeTexture != null ? nativeTexture.height : 0; } }

        public void Dispose() { nativeTexture = null; }
    }

    /// <summary>Holds a scene object shown inside a GGraph's place.</summary>
    public class GoWrapper : DisplayObject
    {
        GameObject _wrapTarget;

        public GoWrapper() { }

        public GoWrapper(GameObject go)
        {
            SetWrapTarget(go, false);
        }

        public GameObject wrapTarget { get { return _wrapTarget; } }

        /// <summary>
        /// cloneMaterial is ignored and the object is only stored; FairyGUI also parents it under
        /// the wrapper.
        /// </summary>
        public void SetWrapTarget(GameObject target, bool cloneMaterial)
        {
            _wrapTarget = target;
        }

        public void CacheRenderers() { }

        public void Dispose()
        {
            _wrapTarget = null;
        }
    }
}

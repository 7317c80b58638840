// Stands in for FairyGUI: GObject, the base of every UI object.
using System;

namespace FairyGUI
{
    public delegate string TooltipTextDelegate(GObject obj, object data);

    public partial class GObject : EventDispatcher
    {
        static uint _gInstanceCounter;

        public string id { get; private set; }
        public string name = string.Empty;
        public object data;
        public object data2;
        public object data3;
        public object data4;
        public int ndata;
        public string resourceURL { get; internal set; }
        public GComponent parent { get; internal set; }
        public GGroup group;
        public bool isDisposed { get; private set; }

        float _x, _y, _width, _height;
        float _scaleX = 1, _scaleY = 1;
        bool _visible = true;
        bool _internalVisible = true;
        bool _enabled = true;
        protected bool _grayed;
        int _sortingOrder;
        string _tooltips;

        public GObject()
        {
            id = "_n" + (_gInstanceCounter++);
        }

        public EventListener onClick { get { return GetListener("onClick"); } }
        public EventListener onRightClick { get { return GetListener("onRightClick"); } }
        public EventListener onTouchBegin { get { return GetListener("onTouchBegin"); } }
        public EventListener onTouchEnd { get { return GetListener("onTouchEnd"); } }
        public EventListener onRollOver { get { return GetListener("onRollOver"); } }
        public EventListener onRollOut { get { return GetListener("onRollOut"); } }
        public EventListener onAddedToStage { get { return GetListener("onAddedToStage"); } }
        public EventListener onRemovedFromStage { get { return GetListener("onRemovedFromStage"); } }
        public EventListener onKeyDown { get { return GetListener("onKeyDown"); } }
        public EventListener onClickLink { get { return GetListener("onClickLink"); } }
        public EventListener onPositionChanged { get { return GetListener("onPositionChanged"); } }
        public EventListener onSizeChanged { get { return GetListener("onSizeChanged"); } }
        public EventListener onDragStart { get { return GetListener("onDragStart"); } }
        public EventListener onDragMove { get { return GetListener("onDragMove"); } }
        public EventListener onDragEnd { get { return GetListener("onDragEnd"); } }
        public EventListener onDrop { get { return GetListener("onDrop"); } }
        public EventListener onFocusIn { get { return GetListener("onFocusIn"); } }
        public EventListener onFocusOut { get { return GetListener("onFocusOut"); } }

        public float x { get { return _x; } set { SetXY(value, _y); } }
        public float y { get { return _y; } set { SetXY(_x, value); } }
        public float z;

        public void SetXY(float xv, float yv)
        {
            if (_x == xv && _y == yv)
                return;
            _x = xv;
            _y = yv;
            onPositionChanged.Call();
        }

        public void SetPosition(float xv, float yv, float zv)
        {
            z = zv;
            SetXY(xv, yv);
        }

        public float width { get { return _width; } set { SetSize(value, _height); } }
        public float height { get { return _height; } set { SetSize(_width, value); } }
        public float actualWidth { get { return _width * _scaleX; } }
        public float actualHeight { get { return _height * _scaleY; } }
        public float initWidth;
        public float initHeight;
        public float minWidth, maxWidth, minHeight, maxHeight;

        public void SetSize(float wv, float hv) { SetSize(wv, hv, false); }

        public virtual void SetSize(float wv, float hv, bool ignorePivot)
        {
            if (_width == wv && _height == hv)
                return;
            _width = wv;
            _height = hv;
            onSizeChanged.Call();
        }

        /// <summary>
        /// Scale is only stored in this stub. FairyGUI also applies it to the display object, so
        /// actualWidth and actualHeight are the only places scale shows here.
        /// </summary>
        public float scaleX { get { return _scaleX; } set { _scaleX = value; } }
        public float scaleY { get { return _scaleY; } set { _scaleY = value; } }
        public void SetScale(float wv, float hv) { _scaleX = wv; _scaleY = hv; }
        public float rotation;
        public float rotationX;
        public float rotationY;
        public float skewX, skewY;
        public float pivotX, pivotY;
        public bool pivotAsAnchor;
        public void SetPivot(float xv, float yv) { SetPivot(xv, yv, false); }
        public void SetPivot(float xv, float yv, bool asAnchor) { pivotX = xv; pivotY = yv; pivotAsAnchor = asAnchor; }

        public float alpha = 1;
        public bool touchable = true;
        public bool draggable;
        public bool focusable;
        public bool pixelSnapping;
        public string blendMode;

        public bool visible
        {
            get { return _visible; }
            set
            {
                if (_visible == value)
                    return;
                _visible = value;
                parent?.ChildStateChanged(this);
            }
        }

        /// <summary>Visibility as a controller or group sets it, apart from the object's own flag.</summary>
        internal bool internalVisible
        {
            get { return _internalVisible; }
            set { _internalVisible = value; }
        }

        public bool enabled
        {
            get { return _enabled; }
            // The getter returns its own flag in this stub. FairyGUI derives enabled from grayed
            // and touchable, so here setting grayed or touchable afterwards does not change
            // enabled.
            set
            {
                _enabled = value;
                grayed = !value;
                touchable = value;
            }
        }

        public virtual bool grayed
        {
            get { return _grayed; }
            set { _grayed = value; }
        }

        public int sortingOrder
        {
            get { return _sortingOrder; }
            set
            {
                _sortingOrder = value < 0 ? 0 : value;
                parent?.ChildSortingOrderChanged(this);
            }
        }

        /// <summary>Text for the tooltip made when it is shown, from fn(this, data).</summary>
        public void SetTooltip(TooltipTextDelegate fn) { SetTooltip(fn, null); }

        public void SetTooltip(TooltipTextDelegate fn, object data)
        {
            tooltipFunc = fn;
            tooltipData = data;
            HookTooltip();
        }

        public TooltipTextDelegate tooltipFunc { get; private set; }
        public object tooltipData { get; private set; }

        /// <summary>The tooltip as it would show now.</summary>
        public string GetTooltipText()
        {
            return tooltipFunc != null ? tooltipFunc(this, tooltipData) : _tooltips;
        }

        public string tooltips
        {
            get { return _tooltips; }
            set
            {
                _tooltips = value;
                HookTooltip();
            }
        }

        /// <summary>An object with a tip shows it when the pointer rolls over it and hides it when the pointer leaves.</summary>
        void HookTooltip()
        {
            if (tooltipFunc != null || !string.IsNullOrEmpty(_tooltips))
            {
                onRollOver.Add(TooltipRollOver);
                onRollOut.Add(TooltipRollOut);
            }
            else
            {
                onRollOver.Remove(TooltipRollOver);
                onRollOut.Remove(TooltipRollOut);
            }
        }

        void TooltipRollOver(EventContext context)
        {
            string tip = GetTooltipText();
            if (!string.IsNullOrEmpty(tip))
                root.ShowTooltips(tip);
        }

        void TooltipRollOut(EventContext context)
        {
            root.HideTooltips();
        }

        public virtual string text
        {
            get { return null; }
            set { }
        }

        public virtual string icon
        {
            get { return null; }
            set { }
        }

        /// <summary>True while the object and all its parents are shown on the root.</summary>
        public bool onStage
        {
            get
            {
                GObject p = this;
                while (p != null)
                {
                    if (p is GRoot)
                        return true;
                    p = p.parent;
                }
                return false;
            }
        }

        public GRoot root
        {
            get
            {
                GObject p = this;
                while (p.parent != null)
                    p = p.parent;
                return p as GRoot ?? GRoot.inst;
            }
        }

        public bool isVisibleOnStage
        {
            get
            {
                GObject p = this;
                while (p != null)
                {
                    if (!p.visible || !p.internalVisible)
                        return false;
                    if (p is GRoot)
                        return true;
                    p = p.parent;
                }
                return false;
            }
        }

        public GComponent asCom { get { return this as GComponent; } }
        public GButton asButton { get { return this as GButton; } }
        public GLabel asLabel { get { return this as GLabel; } }
        public GProgressBar asProgress { get { return this as GProgressBar; } }
        public GSlider asSlider { get { return this as GSlider; } }
        public GComboBox asComboBox { get { return this as GComboBox; } }
        public GTextField asTextField { get { return this as GTextField; } }
        public GRichTextField asRichTextField { get { return this as GRichTextField; } }
        public GTextInput asTextInput { get { return this as GTextInput; } }
        public GLoader asLoader { get { return this as GLoader; } }
        public GList asList { get { return this as GList; } }
        public GGraph asGraph { get { return this as GGraph; } }
        public GGroup asGroup { get { return this as GGroup; } }
        public GImage asImage { get { return this as GImage; } }

        public void RemoveFromParent()
        {
            parent?.RemoveChild(this);
        }

        public void Center() { Center(false); }

        /// <summary>
        /// restraint is ignored in this stub. In FairyGUI it adds center and middle relations to
        /// the parent, so the object stays centred when the parent resizes. Here the object is
        /// centred once and then stays where it is.
        /// </summary>
        public void Center(bool restraint)
        {
            GComponent r = parent ?? GRoot.inst;
            SetXY((int)((r.width - width) / 2), (int)((r.height - height) / 2));
        }

        public void MakeFullScreen()
        {
            SetSize(GRoot.inst.width, GRoot.inst.height);
        }

        /// <summary>
        /// Relations are not kept in this stub, so position and size never follow the target.
        /// FairyGUI records the relation and updates this object when the target moves or resizes.
        /// </summary>
        public void AddRelation(GObject target, RelationType relationType) { }
        public void AddRelation(GObject target, RelationType relationType, bool usePercent) { }
        public void RemoveRelation(GObject target, RelationType relationType) { }

        public virtual void Dispose()
        {
            if (isDisposed)
                return;
            isDisposed = true;
            RemoveFromParent();
            RemoveEventListeners();
        }

        public override string ToString()
        {
            return GetType().Name + "(" + name + ")";
        }

        TimerCallback _moveTween;

        /// <summary>Moves in a straight line to END over DURATION seconds of the timers; a new move replaces a running one.</summary>
        public void TweenMove(UnityEngine.Vector2 end, float duration)
        {
            if (_moveTween != null)
                Timers.inst.Remove(_moveTween);
            float sx = _x, sy = _y, start = Timers.time;
            TimerCallback step = null;
            step = _ =>
            {
                float p = duration <= 0 ? 1 : Math.Min(1, (Timers.time - start) / duration);
                SetXY(sx + (end.x - sx) * p, sy + (end.y - sy) * p);
                if (p >= 1)
                {
                    Timers.inst.Remove(step);
                    if (_moveTween == step)
                        _moveTween = null;
                }
            };
            _moveTween = step;
            if (duration <= 0)
                step(null);
            else
                Timers.inst.AddUpdate(step);
        }
    }
}

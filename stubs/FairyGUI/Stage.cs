// Stands in for FairyGUI: Stage, the screen that takes the pointer and keys, and the keyboard focus.
using System;

namespace FairyGUI
{
    public partial class Stage : EventDispatcher
    {
        static Stage _inst;
        public static Stage inst
        {
            get
            {
                if (_inst == null)
                    _inst = new Stage();
                return _inst;
            }
        }

        /// <summary>True while the pointer is over a shown UI object (the driver sets it while it clicks).</summary>
        public static bool isTouchOnUI { get { return inst.touchTarget != null; } }

        public static bool touchScreen;
        public static bool keyboardInput = true;

        DisplayObject _focus;

        public GObject touchTarget { get; internal set; }

        public EventListener onKeyDown { get { return GetListener("onKeyDown"); } }
        public EventListener onTouchBegin { get { return GetListener("onTouchBegin"); } }
        public EventListener onTouchEnd { get { return GetListener("onTouchEnd"); } }
        public EventListener onStageResized { get { return GetListener("onStageResized"); } }
        public EventListener onFocusChanged { get { return GetListener("onFocusChanged"); } }

        public DisplayObject focus
        {
            get { return _focus; }
            set
            {
                if (_focus == value)
                    return;
                DisplayObject old = _focus;
                _focus = value;
                old?.gOwner?.onFocusOut.Call();
                _focus?.gOwner?.onFocusIn.Call();
                onFocusChanged.Call();
            }
        }

        public int touchCount { get { return 0; } }
        public float soundVolume = 1;
    }
}

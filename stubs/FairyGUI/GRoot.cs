// Stands in for FairyGUI: GRoot, the screen's root holding the shown windows and popups.
using System;
using System.Collections.Generic;

namespace FairyGUI
{
    public partial class GRoot : GComponent
    {
        static GRoot _inst;
        public static GRoot inst
        {
            get
            {
                if (_inst == null)
                    _inst = new GRoot();
                return _inst;
            }
        }

        public static float contentScaleFactor = 1;
        public static int contentScaleLevel;

        readonly List<GObject> _popupStack = new List<GObject>();
        GObject _modalWaitPane;
        GObject _tooltipWin;
        GLabel _defaultTooltipWin;

        public GRoot()
        {
            name = "GRoot";
            SetSize(UIContentScaler.designResolutionX, UIContentScaler.designResolutionY);
            Timers.inst.AddUpdate(UpdateWindows);
        }

        /// <summary>The windows shown now, bottom to top.</summary>
        public List<Window> windows
        {
            get
            {
                var list = new List<Window>();
                foreach (GObject c in _children)
                    if (c is Window w)
                        list.Add(w);
                return list;
            }
        }

        void UpdateWindows(object param)
        {
            foreach (Window w in windows)
                if (w.isShowing)
                    w.Tick();
        }

        public void SetContentScaleFactor(int designResolutionX, int designResolutionY) { SetContentScaleFactor(designResolutionX, designResolutionY, UIContentScaler.ScreenMatchMode.MatchWidthOrHeight); }

        public void SetContentScaleFactor(int designResolutionX, int designResolutionY, UIContentScaler.ScreenMatchMode screenMatchMode)
        {
            UIContentScaler.designResolutionX = designResolutionX;
            UIContentScaler.designResolutionY = designResolutionY;
            UIContentScaler.scaleMode = UIContentScaler.ScaleMode.ScaleWithScreenSize;
            UIContentScaler.screenMatchMode = screenMatchMode;
            SetSize(designResolutionX, designResolutionY);
        }

        /// <summary>
        /// This stub only stores the factor. FairyGUI switches the content scaler to a constant
        /// pixel size with this factor and applies it to the root.
        /// </summary>
        public void SetContentScaleFactor(float constantScaleFactor)
        {
            contentScaleFactor = constantScaleFactor;
        }

        public void ShowWindow(Window win)
        {
            AddChild(win);
            AdjustModalLayer();
        }

        public void HideWindow(Window win)
        {
            win.Hide();
        }

        public void HideWindowImmediately(Window win) { HideWindowImmediately(win, false); }

        public void HideWindowImmediately(Window win, bool dispose)
        {
            if (win.parent == this)
            {
                RemoveChild(win);
                win.Removed();
            }
            if (dispose)
                win.Dispose();
            AdjustModalLayer();
        }

        public void BringToFront(Window win)
        {
            if (win.parent == this)
                SetChildIndex(win, _children.Count - 1);
        }

        public void CloseAllExceptModals()
        {
            foreach (Window w in windows)
                if (!w.modal)
                    w.Hide();
        }

        public void CloseAllWindows()
        {
            foreach (Window w in windows)
                w.Hide();
        }

        public Window GetTopWindow()
        {
            for (int i = _children.Count - 1; i >= 0; i--)
                if (_children[i] is Window w)
                    return w;
            return null;
        }

        public bool hasModalWindow
        {
            get
            {
                foreach (Window w in windows)
                    if (w.modal && w.isShowing)
                        return true;
                return false;
            }
        }

        public bool modalWaiting { get { return _modalWaitPane != null && _modalWaitPane.parent != null; } }

        /// <summary>
        /// Empty in this stub, so modal windows get no layer beneath them. FairyGUI places a modal
        /// layer under the topmost modal window and removes it when none is shown.
        /// </summary>
        void AdjustModalLayer() { }

        public void ShowModalWait()
        {
            if (_modalWaitPane == null)
                _modalWaitPane = new GComponent { name = "modalWait" };
            AddChild(_modalWaitPane);
        }

        public void CloseModalWait()
        {
            _modalWaitPane?.RemoveFromParent();
        }

        public void ShowPopup(GObject popup) { ShowPopup(popup, null, PopupDirection.Auto); }
        public void ShowPopup(GObject popup, GObject target) { ShowPopup(popup, target, PopupDirection.Auto); }
        public void ShowPopup(GObject popup, GObject target, bool downward) { ShowPopup(popup, target, downward ? PopupDirection.Down : PopupDirection.Up); }

        /// <summary>
        /// target and dir are ignored in this stub, so the popup is only added to the root at its
        /// own position. FairyGUI places it next to the target or the pointer and closes it when
        /// the user touches outside.
        /// </summary>
        public void ShowPopup(GObject popup, GObject target, PopupDirection dir)
        {
            if (_popupStack.Contains(popup))
                ClosePopup(popup);
            _popupStack.Add(popup);
            AddChild(popup);
        }

        public void TogglePopup(GObject popup) { TogglePopup(popup, null); }

        public void TogglePopup(GObject popup, GObject target)
        {
            if (_popupStack.Contains(popup))
                HidePopup(popup);
            else
                ShowPopup(popup, target);
        }

        public void HidePopup() { HidePopup(null); }

        public void HidePopup(GObject popup)
        {
            if (popup != null)
            {
                if (_popupStack.Contains(popup))
                    ClosePopup(popup);
            }
            else
            {
                foreach (GObject p in _popupStack.ToArray())
                    ClosePopup(p);
            }
        }

        void ClosePopup(GObject popup)
        {
            _popupStack.Remove(popup);
            if (popup is Window w)
                w.Hide();
            else
                popup.RemoveFromParent();
        }

        public bool hasAnyPopup { get { return _popupStack.Count > 0; } }

        /// <summary>The popups shown now, bottom to top.</summary>
        public List<GObject> popups { get { return new List<GObject>(_popupStack); } }

        /// <summary>Shows msg in the default tip (a label with its title) after 0.1 s, as FairyGUI does.</summary>
        public void ShowTooltips(string msg)
        {
            if (_defaultTooltipWin == null)
            {
                _defaultTooltipWin = new GLabel { name = "tooltips", touchable = false };
                _defaultTooltipWin.AddChild(new GTextField { name = "title" });
            }
            _defaultTooltipWin.text = msg;
            ShowTooltipsWin(_defaultTooltipWin);
        }

        public void ShowTooltipsWin(GObject tooltipWin)
        {
            HideTooltips();
            _tooltipWin = tooltipWin;
            // The 0.1 s delay matches FairyGUI. This stub adds the tip at its own position, while
            // FairyGUI places it near the pointer and keeps it on screen.
            Timers.inst.Add(0.1f, 1, ShowTooltipsNow);
        }

        void ShowTooltipsNow(object param)
        {
            if (_tooltipWin != null)
                AddChild(_tooltipWin);
        }

        public void HideTooltips()
        {
            if (_tooltipWin != null)
            {
                _tooltipWin.RemoveFromParent();
                _tooltipWin = null;
            }
        }

        /// <summary>
        /// Always null in this stub. FairyGUI returns the object under the current touch.
        /// </summary>
        public GObject touchTarget { get { return null; } }
    }
}

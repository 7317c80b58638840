// Stands in for FairyGUI: Window, a component shown on the root with a content pane, opened and
// closed through OnInit/OnShown/OnShowUpdate/OnHide and updated every frame while shown.
using System;

namespace FairyGUI
{
    public class Window : GComponent
    {
        GComponent _contentPane;
        GObject _closeButton;
        bool _inited;
        bool _loading;
        object[] _showArgs = new object[0];

        public bool bringToFontOnClick = true;
        public GObject dragArea;
        public GObject contentArea;

        public Window()
        {
            focusable = true;
        }

        public GComponent contentPane
        {
            get { return _contentPane; }
            set
            {
                if (_contentPane == value)
                    return;
                if (_contentPane != null)
                    RemoveChild(_contentPane);
                _contentPane = value;
                if (_contentPane != null)
                {
                    AddChild(_contentPane);
                    SetSize(_contentPane.width, _contentPane.height);
                    frame = _contentPane.GetChild("frame") as GComponent;
                    if (frame != null)
                    {
                        if (closeButton == null)
                            closeButton = frame.GetChild("closeButton");
                        if (dragArea == null)
                            dragArea = frame.GetChild("dragArea");
                        if (contentArea == null)
                            contentArea = frame.GetChild("contentArea");
                    }
                }
            }
        }

        public GComponent frame { get; private set; }

        /// <summary>Clicking it hides the window.</summary>
        public GObject closeButton
        {
            get { return _closeButton; }
            set
            {
                _closeButton?.onClick.Remove(CloseEventHandler);
                _closeButton = value;
                _closeButton?.onClick.Add(CloseEventHandler);
            }
        }

        protected virtual void CloseEventHandler(EventContext context)
        {
            Hide();
        }

        public bool modal;

        public bool isShowing { get { return parent != null; } }

        public bool isTop
        {
            get { return parent != null && parent.GetChildIndex(this) == parent.numChildren - 1; }
        }

        /// <summary>Shows the window: OnInit the first time, then DoShowAnimation, whose default calls OnShown(objs).</summary>
        public void Show(params object[] objs)
        {
            _showArgs = objs ?? new object[0];
            bool wasShowing = isShowing;
            GRoot.inst.ShowWindow(this);
            if (!_inited)
                Init();
            else if (!wasShowing)
                DoShowAnimation();
        }

        public void ShowOn(GRoot r)
        {
            // Unlike FairyGUI, where ShowOn shows the window on the given root, r is ignored here:
            // the window goes to GRoot.inst with the last show arguments.
            Show(_showArgs);
        }

        /// <summary>Shows the window if it is not shown (OnShown, and through it OnShowUpdate), else only OnShowUpdate with the arguments.</summary>
        public void ShowOrUpdate(params object[] objs)
        {
            if (!isShowing)
                Show(objs);
            else
                OnShowUpdate(objs ?? new object[0]);
        }

        public void Hide()
        {
            if (isShowing)
                DoHideAnimation();
        }

        public void HideImmediately()
        {
            GRoot.inst.HideWindowImmediately(this);
        }

        public void ToggleStatus()
        {
            if (isTop)
                Hide();
            else
                Show(_showArgs);
        }

        public void BringToFront()
        {
            GRoot.inst.BringToFront(this);
        }

        public void CenterOn(GRoot r, bool restraint)
        {
            // r is ignored and Center(restraint) is called instead, while FairyGUI centers the
            // window on r and, with restraint, ties it to r.
            Center(restraint);
        }

        public void Init()
        {
            if (_inited || _loading)
                return;
            _loading = true;
            OnInit();
            _loading = false;
            _inited = true;
            if (isShowing)
                DoShowAnimation();
        }

        public void ShowModalWait() { ShowModalWait(0); }

        public void ShowModalWait(int requestingCmd)
        {
            // The command is ignored and the root's wait pane is shown, while FairyGUI records the
            // command and puts its wait pane inside the window.
            GRoot.inst.ShowModalWait();
        }

        public bool CloseModalWait() { return CloseModalWait(0); }

        public bool CloseModalWait(int requestingCmd)
        {
            GRoot.inst.CloseModalWait();
            // Always true here, while FairyGUI returns false when a nonzero command differs from
            // the one ShowModalWait recorded.
            return true;
        }

        internal void Tick()
        {
            if (_inited)
                OnUpdate();
        }

        internal void Removed()
        {
            if (_inited)
                OnHide();
        }

        protected virtual void OnInit() { }
        /// <summary>The window is shown; by default it updates its content with the show arguments.</summary>
        protected virtual void OnShown(params object[] objs)
        {
            OnShowUpdate(objs ?? new object[0]);
        }
        protected virtual void OnShowUpdate(params object[] objs) { }
        protected virtual void OnHide() { }
        protected virtual void OnUpdate() { }

        protected virtual void DoShowAnimation()
        {
            OnShown(_showArgs);
        }

        protected virtual void DoHideAnimation()
        {
            HideImmediately();
        }

        public override void Dispose()
        {
            if (parent != null)
                HideImmediately();
            base.Dispose();
        }

        /// <summary>Puts the window in the top right corner of the root.</summary>
        public void RightTop()
        {
            GComponent r = parent ?? GRoot.inst;
            SetXY((int)(r.width - width), 0);
        }
    }
}

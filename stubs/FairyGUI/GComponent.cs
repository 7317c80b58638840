// Stands in for FairyGUI: GComponent, an object holding children, controllers and transitions.
using System;
using System.Collections.Generic;
using FairyGUI.Utils;

namespace FairyGUI
{
    public class GComponent : GObject
    {
        internal readonly List<GObject> _children = new List<GObject>();
        internal readonly List<Controller> _controllers = new List<Controller>();
        internal readonly List<Transition> _transitions = new List<Transition>();
        ScrollPane _scrollPane;

        public bool opaque = true;
        public Margin margin;
        public bool fairyBatching;
        public ChildrenRenderOrder childrenRenderOrder;
        public int apexIndex;

        public int numChildren { get { return _children.Count; } }
        public List<Controller> Controllers { get { return _controllers; } }
        public List<Transition> Transitions { get { return _transitions; } }

        /// <summary>Every component can scroll; the pane only keeps its position.</summary>
        public ScrollPane scrollPane
        {
            get
            {
                if (_scrollPane == null)
                    _scrollPane = new ScrollPane(this);
                return _scrollPane;
            }
        }

        /// <summary>
        /// Both are the component's own width and height here; FairyGUI leaves out margins and, on
        /// a scrolling component, the scroll bars.
        /// </summary>
        public float viewWidth { get { return width; } set { width = value; } }
        public float viewHeight { get { return height; } set { height = value; } }

        public virtual GObject AddChild(GObject child)
        {
            AddChildAt(child, _children.Count);
            return child;
        }

        public virtual GObject AddChildAt(GObject child, int index)
        {
            if (child == null)
                throw new ArgumentNullException(nameof(child));
            if (index < 0 || index > _children.Count)
                throw new ArgumentOutOfRangeException(nameof(index), "Invalid child index: " + index + ">" + _children.Count);
            if (child.parent == this)
            {
                SetChildIndex(child, index);
                return child;
            }
            child.RemoveFromParent();
            _children.Insert(index, child);
            child.parent = this;
            child.onAddedToStage.Call();
            return child;
        }

        public GObject RemoveChild(GObject child) { return RemoveChild(child, false); }

        public GObject RemoveChild(GObject child, bool dispose)
        {
            int i = _children.IndexOf(child);
            if (i != -1)
                RemoveChildAt(i, dispose);
            return child;
        }

        public GObject RemoveChildAt(int index) { return RemoveChildAt(index, false); }

        public virtual GObject RemoveChildAt(int index, bool dispose)
        {
            if (index < 0 || index >= _children.Count)
                throw new ArgumentOutOfRangeException(nameof(index), "Invalid child index: " + index + ">" + _children.Count);
            GObject child = _children[index];
            _children.RemoveAt(index);
            child.parent = null;
            child.onRemovedFromStage.Call();
            if (dispose)
                child.Dispose();
            return child;
        }

        public void RemoveChildren() { RemoveChildren(0, -1, false); }
        public void RemoveChildren(int beginIndex, int endIndex) { RemoveChildren(beginIndex, endIndex, false); }

        public void RemoveChildren(int beginIndex, int endIndex, bool dispose)
        {
            if (endIndex < 0 || endIndex >= _children.Count)
                endIndex = _children.Count - 1;
            for (int i = beginIndex; i <= endIndex; ++i)
                RemoveChildAt(beginIndex, dispose);
        }

        public GObject GetChildAt(int index)
        {
            if (index < 0 || index >= _children.Count)
                throw new ArgumentOutOfRangeException(nameof(index), "Invalid child index: " + index + ">" + _children.Count);
            return _children[index];
        }

        public GObject GetChild(string name)
        {
            foreach (GObject child in _children)
                if (child.name == name)
                    return child;
            return null;
        }

        /// <summary>Finds a child by a dotted path of names through nested components.</summary>
        public GObject GetChildByPath(string path)
        {
            GComponent gcom = this;
            GObject obj = null;
            string[] parts = path.Split('.');
            for (int i = 0; i < parts.Length; i++)
            {
                if (gcom == null)
                    return null;
                obj = gcom.GetChild(parts[i]);
                if (obj == null)
                    return null;
                gcom = obj as GComponent;
            }
            return obj;
        }

        public GObject GetChildById(string id)
        {
            foreach (GObject child in _children)
                if (child.id == id)
                    return child;
            return null;
        }

        public GObject[] GetChildren() { return _children.ToArray(); }

        public int GetChildIndex(GObject child) { return _children.IndexOf(child); }

        public void SetChildIndex(GObject child, int index)
        {
            int old = _children.IndexOf(child);
            if (old == -1)
                throw new ArgumentException("Not a child of this container");
            _children.RemoveAt(old);
            if (index > _children.Count)
                index = _children.Count;
            if (index < 0)
                index = 0;
            _children.Insert(index, child);
        }

        public void SwapChildren(GObject child1, GObject child2)
        {
            int i1 = _children.IndexOf(child1);
            int i2 = _children.IndexOf(child2);
            _children[i1] = child2;
            _children[i2] = child1;
        }

        public bool IsAncestorOf(GObject obj)
        {
            GObject p = obj?.parent;
            while (p != null)
            {
                if (p == this)
                    return true;
                p = p.parent;
            }
            return false;
        }

        internal virtual void ChildStateChanged(GObject child) { }

        internal virtual void ChildSortingOrderChanged(GObject child)
        {
            // Higher sorting orders go to the top, keeping the order of equals.
            if (_children.Remove(child))
            {
                int i = _children.Count;
                while (i > 0 && _children[i - 1].sortingOrder > child.sortingOrder)
                    i--;
                _children.Insert(i, child);
            }
        }

        public void AddController(Controller controller)
        {
            _controllers.Add(controller);
            controller.parent = this;
        }

        public Controller GetControllerAt(int index) { return _controllers[index]; }

        public Controller GetController(string name)
        {
            foreach (Controller c in _controllers)
                if (c.name == name)
                    return c;
            return null;
        }

        public void RemoveController(Controller c)
        {
            if (_controllers.Remove(c))
                c.parent = null;
        }

        public void AddTransition(Transition transition)
        {
            _transitions.Add(transition);
            transition.owner = this;
        }

        public Transition GetTransitionAt(int index) { return _transitions[index]; }

        public Transition GetTransition(string name)
        {
            foreach (Transition t in _transitions)
                if (t.name == name)
                    return t;
            return null;
        }

        /// <summary>Called when a controller of this component changes page.</summary>
        internal virtual void ApplyController(Controller c) { }

        /// <summary>
        /// These three do nothing in this stub; FairyGUI recomputes bounds and batching state
        /// through them.
        /// </summary>
        public void EnsureBoundsCorrect() { }
        public void InvalidateBatchingState() { }
        public void SetBoundsChangedFlag() { }

        /// <summary>
        /// Runs after the component's controllers, children and transitions exist; the binders
        /// override it to pick them up by index.
        /// </summary>
        public virtual void ConstructFromXML(XML xml) { }

        public override void Dispose()
        {
            foreach (GObject child in _children.ToArray())
                child.Dispose();
            _children.Clear();
            foreach (Transition t in _transitions)
                t.Stop();
            base.Dispose();
        }
    }

    public class ScrollPane
    {
        readonly GComponent _owner;

        public ScrollPane(GComponent owner)
        {
            _owner = owner;
        }

        public GComponent owner { get { return _owner; } }
        public float posX;
        public float posY;
        public float percX { get; set; }
        public float percY { get; set; }
        /// <summary>
        /// Read from percX and percY alone in this stub, which only the Top, Bottom, Left and Right
        /// calls and SetPerc change; ScrollUp and ScrollDown move posY without touching percY.
        /// </summary>
        public bool isBottomMost { get { return percY >= 1; } }
        public bool isRightMost { get { return percX >= 1; } }
        public bool bouncebackEffect;
        public bool touchEffect;
        public bool mouseWheelEnabled = true;
        public int currentPageX;
        public int currentPageY;
        public EventListener onScroll { get { return _owner.GetListener("onScroll"); } }

        public void ScrollTop() { ScrollTop(false); }
        /// <summary>
        /// ani is ignored by every call here, so each move is instant and fires onScroll at once;
        /// ScrollToView moves nothing, and ScrollBottom and ScrollRight leave posY and posX as they
        /// were.
        /// </summary>
        public void ScrollTop(bool ani) { percY = 0; posY = 0; onScroll.Call(); }
        public void ScrollBottom() { ScrollBottom(false); }
        public void ScrollBottom(bool ani) { percY = 1; onScroll.Call(); }
        public void ScrollLeft() { ScrollLeft(false); }
        public void ScrollLeft(bool ani) { percX = 0; posX = 0; onScroll.Call(); }
        public void ScrollRight() { ScrollRight(false); }
        public void ScrollRight(bool ani) { percX = 1; onScroll.Call(); }
        public void ScrollUp() { ScrollUp(1, false); }
        public void ScrollUp(float ratio, bool ani) { posY = Math.Max(0, posY - ratio); onScroll.Call(); }
        public void ScrollDown() { ScrollDown(1, false); }
        public void ScrollDown(float ratio, bool ani) { posY += ratio; onScroll.Call(); }
        public void ScrollToView(GObject obj) { ScrollToView(obj, false, false); }
        public void ScrollToView(GObject obj, bool ani) { ScrollToView(obj, ani, false); }
        public void ScrollToView(GObject obj, bool ani, bool setFirst) { onScroll.Call(); }
        public void SetPercY(float value, bool ani) { percY = value; onScroll.Call(); }
        public void SetPercX(float value, bool ani) { percX = value; onScroll.Call(); }
    }

    public struct Margin
    {
        public int left;
        public int right;
        public int top;
        public int bottom;
    }
}

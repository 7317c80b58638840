// Stands in for FairyGUI: events (EventContext, EventListener, EventDispatcher and the callback delegates).
using System;
using System.Collections.Generic;

namespace FairyGUI
{
    public delegate void EventCallback0();
    public delegate void EventCallback1(EventContext context);

    /// <summary>What the pointer or keyboard did when an event fired.</summary>
    public partial class InputEvent
    {
        public float x;
        public float y;
        public int button;
        public int clickCount = 1;
        public bool isDoubleClick { get { return clickCount > 1; } }
        public bool ctrl;
        public bool shift;
        public bool alt;
        public bool command;
        public char character;
        public int mouseWheelDelta;
    }

    public class EventContext
    {
        public object sender { get; internal set; }
        public object initiator { get; internal set; }
        public string type { get; internal set; }
        public object data;
        public InputEvent inputEvent { get; internal set; } = new InputEvent();
        internal bool _stopsPropagation;
        internal bool _defaultPrevented;
        internal bool _touchCaptured;

        public bool isDefaultPrevented { get { return _defaultPrevented; } }

        public void StopPropagation() { _stopsPropagation = true; }
        public void PreventDefault() { _defaultPrevented = true; }
        public void CaptureTouch() { _touchCaptured = true; }
    }

    /// <summary>One named event of one object: the callbacks added to it, called in order.</summary>
    public class EventListener
    {
        readonly EventDispatcher _owner;
        readonly string _type;
        readonly List<Delegate> _callbacks = new List<Delegate>();

        public EventListener(EventDispatcher owner, string type)
        {
            _owner = owner;
            _type = type;
        }

        public string type { get { return _type; } }
        public EventDispatcher owner { get { return _owner; } }
        public bool isEmpty { get { return _callbacks.Count == 0; } }
        public bool isDispatching { get; private set; }

        /// <summary>
        /// In this stub, capture callbacks join the same list as ordinary ones and run in the order
        /// they were added, with no separate capture phase as in FairyGUI.
        /// </summary>
        public void AddCapture(EventCallback1 callback) { Add(callback); }
        public void RemoveCapture(EventCallback1 callback) { Remove(callback); }

        public void Add(EventCallback1 callback)
        {
            if (callback != null && !_callbacks.Contains(callback))
                _callbacks.Add(callback);
        }

        /// <summary>Adds a callback without context (EventListenerExtensions.Add calls it).</summary>
        internal void AddCallback0(EventCallback0 callback)
        {
            if (callback != null && !_callbacks.Contains(callback))
                _callbacks.Add(callback);
        }

        public void Remove(EventCallback1 callback) { _callbacks.Remove(callback); }
        public void Remove(EventCallback0 callback) { _callbacks.Remove(callback); }

        public void Set(EventCallback1 callback)
        {
            _callbacks.Clear();
            Add(callback);
        }

        public void Set(EventCallback0 callback)
        {
            _callbacks.Clear();
            AddCallback0(callback);
        }

        public void Clear() { _callbacks.Clear(); }

        public bool Call() { return Call(null); }

        public bool Call(object data)
        {
            var context = new EventContext { sender = _owner, initiator = _owner, type = _type, data = data };
            // The pointer's place on the stage (from the top left), as FairyGUI's input events carry it.
            context.inputEvent.x = UnityEngine.Input.mousePosition.x;
            context.inputEvent.y = UnityEngine.Screen.height - UnityEngine.Input.mousePosition.y;
            Invoke(context);
            return context._defaultPrevented;
        }

        /// <summary>
        /// BubbleCall and BroadcastCall only reach this object's own callbacks here. FairyGUI also
        /// passes bubbled events up to parents and broadcast events down to children.
        /// </summary>
        public bool BubbleCall() { return Call(null); }
        public bool BubbleCall(object data) { return Call(data); }
        public bool BroadcastCall() { return Call(null); }
        public bool BroadcastCall(object data) { return Call(data); }

        internal void Invoke(EventContext context)
        {
            if (_callbacks.Count == 0)
                return;
            isDispatching = true;
            try
            {
                foreach (Delegate d in _callbacks.ToArray())
                {
                    if (d is EventCallback1 c1)
                        c1(context);
                    else if (d is EventCallback0 c0)
                        c0();
                    if (context._stopsPropagation)
                        break;
                }
            }
            finally
            {
                isDispatching = false;
            }
        }
    }

    public class EventDispatcher
    {
        Dictionary<string, EventListener> _listeners;

        internal EventListener GetListener(string type)
        {
            if (_listeners == null)
                _listeners = new Dictionary<string, EventListener>();
            if (!_listeners.TryGetValue(type, out EventListener listener))
            {
                listener = new EventListener(this, type);
                _listeners[type] = listener;
            }
            return listener;
        }

        public void AddEventListener(string strType, EventCallback1 callback) { GetListener(strType).Add(callback); }
        public void AddEventListener(string strType, EventCallback0 callback) { GetListener(strType).Add(callback); }
        public void RemoveEventListener(string strType, EventCallback1 callback) { GetListener(strType).Remove(callback); }
        public void RemoveEventListener(string strType, EventCallback0 callback) { GetListener(strType).Remove(callback); }
        public void RemoveEventListeners() { _listeners?.Clear(); }
        public void RemoveEventListeners(string strType) { _listeners?.Remove(strType); }
        public bool hasEventListeners(string strType) { return _listeners != null && _listeners.TryGetValue(strType, out EventListener l) && !l.isEmpty; }

        public bool DispatchEvent(string strType) { return DispatchEvent(strType, null); }

        public bool DispatchEvent(string strType, object data)
        {
            if (_listeners == null || !_listeners.TryGetValue(strType, out EventListener listener))
                return false;
            return listener.Call(data);
        }
    }

    /// <summary>
    /// Add of a callback without context. An anonymous `delegate { ... }` fits both callback forms;
    /// as an extension this form is only taken when the one with context does not fit, so such a
    /// delegate is added with context instead of being ambiguous.
    /// </summary>
    public static class EventListenerExtensions
    {
        public static void Add(this EventListener listener, EventCallback0 callback) { listener.AddCallback0(callback); }
    }
}

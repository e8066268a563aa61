// Stand-in for the FairyGUI UI library: event callbacks, EventContext and EventListener.
using System;
using System.Collections.Generic;

namespace FairyGUI
{
    public delegate void EventCallback0();
    public delegate void EventCallback1(EventContext context);

    public class EventContext
    {
        // The object whose listener is running; initiator is where the event started (they differ while bubbling).
        public object sender { get; internal set; }
        public object initiator { get; internal set; }
        public object data;
    }

    public class EventListener
    {
        readonly object owner;
        readonly List<Delegate> callbacks = new List<Delegate>();

        public EventListener(object owner)
        {
            this.owner = owner;
        }


        /// <summary>
        /// Adding a callback that is already listed adds it again here, so it runs twice per
        /// dispatch; FairyGUI removes it first and keeps one copy.
        /// </summary>
        public void Add(EventCallback0 callback) { if (callback != null) callbacks.Add(callback); }
        public void Add(EventCallback1 callback) { if (callback != null) callbacks.Add(callback); }
        public void Set(EventCallback0 callback) { callbacks.Clear(); Add(callback); }
        public void Set(EventCallback1 callback) { callbacks.Clear(); Add(callback); }

        public void Call() { Dispatch(owner, null); }

        internal void Dispatch(object initiator, object data)
        {
            if (callbacks.Count == 0)
            {
                return;
            }
            var context = new EventContext { sender = owner, initiator = initiator, data = data };
            foreach (Delegate d in callbacks.ToArray())
            {
                if (d is EventCallback1 c1)
                {
                    c1(context);
                }
                else
                {
                    ((EventCallback0)d)();
                }
            }
        }
    }
}

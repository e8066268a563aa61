// Stand-in for the FairyGUI UI library: Controller (pages of a component) and Transition (a timed animation that calls back when done).
using System;
using System.Collections.Generic;

namespace FairyGUI
{
    public delegate void PlayCompleteCallback();

    public class Controller
    {
        public string name;
        int _selectedIndex;

        internal Controller(string name, int pageCount)
        {
            this.name = name;
            this.pageCount = pageCount;
            onChanged = new EventListener(this);
        }

        public GComponent parent { get; internal set; }
        public int pageCount { get; private set; }
        public EventListener onChanged { get; private set; }

        // onChanged fires only when the page really changes; a page the view does not have is an error.
        public int selectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                if (value < -1 || value >= pageCount)
                {
                    throw new IndexOutOfRangeException("Controller '" + name + "' has " + pageCount + " pages, not page " + value);
                }
                if (value != _selectedIndex)
                {
                    _selectedIndex = value;
                    onChanged.Call();
                }
            }
        }
    }

    // Plays for its duration of scaled time (its owner being alive), then calls back once.
    public class Transition
    {
        static readonly List<Transition> active = new List<Transition>();

        public string name;
        public float duration;
        readonly GComponent owner;
        PlayCompleteCallback onComplete;
        float elapsed;

        internal Transition(GComponent owner, string name, float duration)
        {
            this.owner = owner;
            this.name = name;
            this.duration = duration;
        }

        public bool playing { get; private set; }

        public void Play()
        {
            Play(null);
        }

        // Playing again restarts it; the earlier callback is dropped. A zero duration completes at once.
        public void Play(PlayCompleteCallback onComplete)
        {
            Stop();
            this.onComplete = onComplete;
            elapsed = 0;
            playing = true;
            active.Add(this);
            Stage.Hook();
            if (duration <= 0)
            {
                Complete();
            }
        }

        // Stops without calling back.
        public void Stop()
        {
            playing = false;
            onComplete = null;
            active.Remove(this);
        }

        void Complete()
        {
            PlayCompleteCallback cb = onComplete;
            Stop();
            cb?.Invoke();
        }

        internal static void Update(float dt)
        {
            foreach (Transition t in active.ToArray())
            {
                if (!t.playing)
                {
                    continue;
                }
                if (t.owner.isDisposed)
                {
                    t.Stop();
                    continue;
                }
                t.elapsed += dt;
                if (t.elapsed >= t.duration - 1e-5f)
                {
                    Stage.Safely(t.Complete);
                }
            }
        }

        internal static void Clear()
        {
            active.Clear();
        }
    }
}

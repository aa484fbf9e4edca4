// Stand-in for the LWF runtime (LWF.Movie, LWF.Button, LWF.LWFInstance): a loaded LWF animation and its movie clips.
// No .lwf file is read and nothing is drawn: the root movie has a nominal timeline (TotalFrames frames at FrameRate
// fps) that plays, stops, jumps and loops as asked. Each frame calls the enterFrame handlers of the movie. Because the
// timeline's own events are not known, each event handler registered with AddEventHandler/SetEventHandler is called
// once, on the first frame played after its registration (again after a GotoAndPlay), so code waiting on them goes on.
using System;
using System.Collections.Generic;

namespace LWF
{
    /// <summary>A button instance of an LWF; event handlers get null when no button raised the event.</summary>
    public class Button
    {
        public Button(string name)
        {
            this.name = name;
        }

        public string name;
    }

    public class Movie
    {
        private readonly LWFInstance _lwf;
        private readonly Dictionary<string, Movie> _children = new Dictionary<string, Movie>();
        internal bool playing = true;
        internal readonly List<Action<Movie>> enterFrameHandlers = new List<Action<Movie>>();

        internal Movie(LWFInstance lwf, string name, int totalFrames)
        {
            _lwf = lwf;
            this.name = name;
            this.totalFrames = totalFrames < 1 ? 1 : totalFrames;
            currentFrame = 1;
        }

        public string name;

        /// <summary>The frame shown, from 1 to totalFrames.</summary>
        public int currentFrame { get; private set; }

        public int totalFrames { get; private set; }

        public bool visible { get; private set; } = true;

        public bool isPlaying
        {
            get { return playing; }
        }

        public void SetVisible(bool visible)
        {
            this.visible = visible;
        }

        public void Play()
        {
            playing = true;
        }

        public void Stop()
        {
            playing = false;
        }

        /// <summary>Goes to the next frame (wrapping at the end) and stops there.</summary>
        public void NextFrame()
        {
            playing = false;
            Advance();
        }

        public void GotoAndPlay(int frame)
        {
            currentFrame = Clamp(frame);
            playing = true;
            _lwf.ArmEvents();
        }

        /// <summary>Labels are not known, so a label plays from the first frame.</summary>
        public void GotoAndPlay(string label)
        {
            GotoAndPlay(1);
        }

        public void GotoAndStop(int frame)
        {
            currentFrame = Clamp(frame);
            playing = false;
        }

        public void GotoAndStop(string label)
        {
            GotoAndStop(1);
        }

        /// <summary>The child clip with this instance name (kept from then on, so what is set on it stays).</summary>
        public Movie SearchMovieInstance(string instanceName, bool recursive = true)
        {
            if (string.IsNullOrEmpty(instanceName))
            {
                return null;
            }
            Movie child;
            if (!_children.TryGetValue(instanceName, out child))
            {
                child = new Movie(_lwf, instanceName, totalFrames);
                child.playing = false;
                _children[instanceName] = child;
            }
            return child;
        }

        internal IEnumerable<Movie> Children
        {
            get { return _children.Values; }
        }

        /// <summary>One frame forward (back to 1 after the last), then the enterFrame handlers.</summary>
        internal void Advance()
        {
            currentFrame = currentFrame >= totalFrames ? 1 : currentFrame + 1;
            foreach (Action<Movie> handler in enterFrameHandlers.ToArray())
            {
                if (handler != null)
                {
                    handler(this);
                }
            }
        }

        private int Clamp(int frame)
        {
            if (frame < 1) return 1;
            if (frame > totalFrames) return totalFrames;
            return frame;
        }
    }

    /// <summary>A loaded LWF: its root movie, event handlers and movie handlers.</summary>
    public class LWFInstance
    {
        /// <summary>Nominal timeline of every LWF: 60 frames at 30 fps, two seconds.</summary>
        public const int TotalFrames = 60;
        public const float FrameRate = 30f;

        private sealed class EventHandler
        {
            public string Name;
            public Action<Movie, Button> Handler;
            public bool Fired;
        }

        private readonly List<EventHandler> _eventHandlers = new List<EventHandler>();
        private float _time;

        public LWFInstance(string name)
        {
            this.name = name;
            rootMovie = new Movie(this, name, TotalFrames);
        }

        public string name;
        public Movie rootMovie;
        public float alpha = 1f;

        public void AddEventHandler(string eventName, Action<Movie, Button> eventHandler)
        {
            if (eventHandler == null) return;
            _eventHandlers.Add(new EventHandler { Name = eventName, Handler = eventHandler });
        }

        /// <summary>Replaces the handlers of this event with this one.</summary>
        public void SetEventHandler(string eventName, Action<Movie, Button> eventHandler)
        {
            _eventHandlers.RemoveAll(h => h.Name == eventName);
            AddEventHandler(eventName, eventHandler);
        }

        public void RemoveEventHandler(string eventName)
        {
            _eventHandlers.RemoveAll(h => h.Name == eventName);
        }

        /// <summary>Handlers of the movie with this instance name (the root movie's name or a child's): load and
        /// postLoad are called at once, since the movie is already there; enterFrame on each frame; update and render
        /// on each Exec; unload when the LWF is destroyed.</summary>
        public void AddMovieEventHandler(string instanceName, Action<Movie> load = null, Action<Movie> postLoad = null, Action<Movie> unload = null, Action<Movie> enterFrame = null, Action<Movie> update = null, Action<Movie> render = null)
        {
            Movie movie = instanceName == rootMovie.name ? rootMovie : rootMovie.SearchMovieInstance(instanceName);
            if (movie == null) return;
            if (enterFrame != null) movie.enterFrameHandlers.Add(enterFrame);
            if (update != null) _updateHandlers.Add(new KeyValuePair<Movie, Action<Movie>>(movie, update));
            if (render != null) _updateHandlers.Add(new KeyValuePair<Movie, Action<Movie>>(movie, render));
            if (unload != null) _unloadHandlers.Add(new KeyValuePair<Movie, Action<Movie>>(movie, unload));
            if (load != null) load(movie);
            if (postLoad != null) postLoad(movie);
        }

        public Movie SearchMovieInstance(string instanceName)
        {
            return rootMovie.SearchMovieInstance(instanceName);
        }

        private readonly List<KeyValuePair<Movie, Action<Movie>>> _unloadHandlers = new List<KeyValuePair<Movie, Action<Movie>>>();
        private readonly List<KeyValuePair<Movie, Action<Movie>>> _updateHandlers = new List<KeyValuePair<Movie, Action<Movie>>>();

        /// <summary>Lets every event handler run again (a replay from GotoAndPlay).</summary>
        internal void ArmEvents()
        {
            foreach (EventHandler h in _eventHandlers)
            {
                h.Fired = false;
            }
        }

        /// <summary>Advances the timeline by dt seconds while the root movie plays.</summary>
        public void Exec(float dt)
        {
            foreach (KeyValuePair<Movie, Action<Movie>> u in _updateHandlers.ToArray())
            {
                u.Value(u.Key);
            }
            if (!rootMovie.playing)
            {
                _time = 0f;
                return;
            }
            _time += dt;
            float frameTime = 1f / FrameRate;
            int guard = 0;
            while (_time >= frameTime && rootMovie.playing && guard++ < TotalFrames)
            {
                _time -= frameTime;
                rootMovie.Advance();
                foreach (Movie child in new List<Movie>(rootMovie.Children))
                {
                    if (child.playing) child.Advance();
                }
                FireEvents();
            }
        }

        private void FireEvents()
        {
            foreach (EventHandler h in _eventHandlers.ToArray())
            {
                if (h.Fired || !_eventHandlers.Contains(h))
                {
                    continue;
                }
                h.Fired = true;
                h.Handler(rootMovie, null);
                if (!rootMovie.playing)
                {
                    // A handler stopped the movie: the rest wait until it plays again.
                    break;
                }
            }
        }

        internal void Destroy()
        {
            foreach (KeyValuePair<Movie, Action<Movie>> u in _unloadHandlers.ToArray())
            {
                u.Value(u.Key);
            }
            _unloadHandlers.Clear();
            _updateHandlers.Clear();
            _eventHandlers.Clear();
        }
    }
}

using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using GlasshouseEngine.Managers;

namespace GlasshouseEngine.Events
{
    /// <summary>
    /// Represents a scripting event. Used in simple scripting for levels.
    /// </summary>
    public class ScriptingEvent : ICloneable, IDisposable
    {
        /// <summary>
        /// The display name of the event.
        /// </summary>
        public string Name;
        /// <summary>
        /// The description of what the event does.
        /// </summary>
        public string Description;
        /// <summary>
        /// The scene objects that this event will trigger an action upon.
        /// </summary>
        public List<String> Targets;
        /// <summary>
        /// Specific destination points for the targets if required.
        /// </summary>
        public List<String> PositionTargets;
        /// <summary>
        /// The property that this scripting event will change on the scene object.
        /// </summary>
        public string TargetProperty;
        /// <summary>
        /// The starting value of the targetted property.
        /// </summary>
        public Vector3 StartValue;
        /// <summary>
        /// The end value of the targetted property.
        /// </summary>
        public Vector3 EndValue;
        /// <summary>
        /// The duration of the event (in seconds).
        /// </summary>
        public int Duration;
        /// <summary>
        /// The speed function to use (name of a EaseFunction supported by Tweener).
        /// </summary>
        public string EasingFunction;
        /// <summary>
        /// The key the player requires to trigger this event.
        /// </summary>
        public string RequiredKey;
        /// <summary>
        /// The minimum bounds the player must be in to trigger this event.
        /// </summary>
        public Vector3 RequiredLocationMin;
        /// <summary>
        /// The maximum bounds the player must be in to trigger this event.
        /// </summary>
        public Vector3 RequiredLocationMax;
        /// <summary>
        /// Does this event loop indefinitely?
        /// </summary>
        public bool IsLooping;
        /// <summary>
        /// Is this event relative (does it take the original value of the object
        /// as the starting value and increment it by a given amount?
        /// </summary>
        public bool IsRelative;
        /// <summary>
        /// Does each loop run back from the end value to the start value?
        /// </summary>
        public bool IsReverseLoop;
        /// <summary>
        /// Never unactivate this event?
        /// </summary>
        public bool IsNeverDisabled;
        /// <summary>
        /// The bounding box around this event.
        /// </summary>
        public BoundingBox BoundingBox;
        /// <summary>
        /// The delay between this event occuring and everything else.
        /// </summary>
        public int Delay;
        /// <summary>
        /// List of sounds to play when this event is triggered.
        /// </summary>
        public List<String> TriggerSounds;
        /// <summary>
        /// Is this event enabled (since events are evaluated in the editor this refers to in the currently
        /// loaded level).
        /// </summary>
        private float isEnabled;

        public float IsEnabled
        {
            get { return isEnabled; }
            set { isEnabled = value; }
        }

        /// <summary>
        /// The tweens for this scripting event.
        /// </summary>
        private List<Tweener> _currentTweens;

        /// <summary>
        /// The tweens for this scripting event.
        /// </summary>
        public List<Tweener> CurrentlyRunningTweens
        {
            get { return _currentTweens; }
            set { _currentTweens = value; }
        }
        
        
        /// <summary>
        /// The events that exit this ScriptingEvent
        /// NB. this is more for the editor, it'll be easier this way in the end.
        /// </summary>
        public List<String> ExitEvents;

        /// <summary>
        /// The events that are activated on the completion of this ScriptingEvent
        /// </summary>
        public List<String> CompleteEvents;
        public bool AlwaysLoopOnceStarted;

        /// <summary>
        /// Constructs a new ScriptingEvent.
        /// </summary>
        public ScriptingEvent()
        {
            _currentTweens = new List<Tweener>();
        }

        /// <summary>
        /// Pauses all the tweens that are currently running in this event.
        /// </summary>
        /// <param name="paused">Are we pausing the event?</param>
        public void Pause( bool paused )
        {
            foreach ( Tweener t in _currentTweens )
                t.Pause( paused );
        }

        #region ICloneable and IDisposable Members

        /// <summary>
        /// Makes a shallow copy of this ScriptingEvent.
        /// </summary>
        /// <returns>A copied ScriptingEvent.</returns>
        public object Clone()
        {
            return MemberwiseClone();
        }

        /// <summary>
        /// Disposes of this ScriptingEvent.
        /// </summary>
        public void Dispose()
        {
            _currentTweens.Clear();
        }

        #endregion
    }
}

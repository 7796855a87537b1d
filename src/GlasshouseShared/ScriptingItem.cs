/*
 * Plain data for one scripted event: the named objects it drives, the property and its start and
 * end values, timing, sounds, the events it chains to, the key and location conditions, and
 * looping flags. It carries no logic of its own.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace GlasshouseShared
{
    /// <summary>
    /// A scripted event of a level; the game copies it into a ScriptingEvent.
    /// </summary>
    public class ScriptingItem
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public List<string> Targets { get; set; }
        public List<string> PositionTargets { get; set; }
        public string TargetProperty { get; set; }
        public Vector3 StartValue { get; set; }
        public Vector3 EndValue { get; set; }
        public int Duration { get; set; }
        public int Delay { get; set; }
        public List<string> TriggerSounds { get; set; }
        public List<string> ExitEvents { get; set; }
        public List<string> OnCompleteEvents { get; set; }
        public string EasingFunction { get; set; }
        public string RequiredKey { get; set; }
        public Vector3 RequiredLocationMin { get; set; }
        public Vector3 RequiredLocationMax { get; set; }
        public bool IsLooping { get; set; }
        public bool IsRelative { get; set; }
        public bool IsEnabled { get; set; }
        public bool IsReverseLoop { get; set; }
        public bool IsNeverDisabled { get; set; }
        public bool AlwaysLoopOnceStarted { get; set; }

        /// <summary>
        /// Every list starts empty and RequiredKey starts as "", so an event with no targets,
        /// sounds, chained events or key has empty values instead of null.
        /// </summary>
        public ScriptingItem()
        {
            Targets = new List<string>();
            PositionTargets = new List<string>();
            TriggerSounds = new List<string>();
            ExitEvents = new List<string>();
            OnCompleteEvents = new List<string>();
            RequiredKey = "";
        }
    }
}

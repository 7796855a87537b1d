/*
 * Runs level scripts. Each ScriptingEvent is polled every Update and fires when it is enabled, its
 * key (if any) is pressed and a position target lies inside its box. Firing tweens a float or
 * Vector3 property on each named target, resolved first in ScriptedItemList, then among events,
 * then among active audio cues. A finished tween can start a copy of its event to loop (optionally
 * reversed), re-enable never-disabled events and trigger chained complete events. All state is
 * static and is created by the constructor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GlasshouseEngine.Events;
using GlasshouseEngine.SceneObject;
using Microsoft.Xna.Framework;
using GlasshouseEngine.Settings;
using Microsoft.Xna.Framework.Graphics;
using GlasshouseShared;
using Microsoft.Xna.Framework.Input;

namespace GlasshouseEngine.Managers
{
    public class ScriptingManager : GameComponent
    {
        /// <summary>
        /// IsEnabled is stored as an int, and these are the two values compared against it.
        /// </summary>
        public const int TRUE = 1;
        public const int FALSE = 0;

        /// <summary>
        /// Every registered event, polled on each Update.
        /// </summary>
        private static List<ScriptingEvent> _scriptingEvents;
        /// <summary>
        /// Never-disabled events that have fired and not yet been left. While an event is in this
        /// list Update will not fire it again; leaving its box while it is enabled removes it and
        /// fires its ExitEvents.
        /// </summary>
        private static List<ScriptingEvent> _neverDisabledEvents;
        /// <summary>
        /// Events with tweens in flight. An event is removed here as soon as any one of its tweens
        /// completes.
        /// </summary>
        private static List<ScriptingEvent> _runningEvents;
        /// <summary>
        /// Map from script name to object, read by GetObjectFromGraph; the Hashtable indexer gives
        /// null for a missing name.
        /// </summary>
        private static Hashtable _scriptedItemList;

        public static Hashtable ScriptedItemList
        {
            get { return _scriptedItemList; }
            set { _scriptedItemList = value; }
        }

        public static List<ScriptingEvent> ScriptingItems
        {
            get { return _scriptingEvents; }
        }

        public static List<ScriptingEvent> RunningEvents
        {
            get { return _runningEvents; }
        }

        public ScriptingManager(Game game) : base(game)
        {
            // The lists only exist after construction, so the static methods need the component to
            // have been created first.
            _scriptingEvents = new List<ScriptingEvent>();
            _neverDisabledEvents = new List<ScriptingEvent>();
            _runningEvents = new List<ScriptingEvent>();
        }

        public static void AddScriptingEvent(ScriptingEvent scriptingEvent)
        {
            // Outlines the trigger box in aqua through the line manager.
            GlasshouseEngine.LineManager.AddBox(scriptingEvent.BoundingBox, Color.Aqua);

            _scriptingEvents.Add(scriptingEvent);
        }

        /// <summary>
        /// Called by saved game pausing and unpausing
        /// </summary>
        public static void PauseEvents(bool paused)
        {
            // Only affects events with tweens in flight; events still waiting for their trigger
            // are untouched.
            foreach (var evt in RunningEvents)
            {
                evt.Pause(paused);
            }
        }

        public static void Clear()
        {
            // _scriptedItemList is only ever assigned through its property, so it may still be
            // null here.
            if (_scriptedItemList != null)
            {
                _scriptedItemList.Clear();
            }
            _scriptingEvents.Clear();
            RunningEvents.Clear();
            _neverDisabledEvents.Clear();
        }

        /// <summary>
        /// True when any listed target is fully inside the event's box (Contains, not Intersects).
        /// The name "player" means the active camera position. An empty PositionTargets list gives
        /// false, so such an event never fires from Update.
        /// </summary>
        private static bool AreRequiredObjectsInPosition(ScriptingEvent scriptingEvent)
        {
            foreach (string requiredPath in scriptingEvent.PositionTargets)
            {
                var position = CameraManager.ActiveCamera.Position;

                if (requiredPath != "player")
                {
                    var requiredObject = GetObjectFromGraph(requiredPath);
                    try
                    {
                        // A name that resolves to null passes the cast, but then fails on
                        // Position; both that failure and a failed cast surface as this same
                        // exception.
                        var sceneObject = (GlasshouseSceneObject)requiredObject;
                        position = sceneObject.Position;
                    }
                    catch (Exception)
                    {
                        throw new Exception("A PositionTarget didnt have the a position property");
                    }
                }
                //if required object is in the active event, then we can continue
                if (scriptingEvent.BoundingBox.Contains(position) == ContainmentType.Contains)
                {
                    return true;
                }
            }

            return false;
        }

        //Returns anything that is referenced in lua scripts
        public static object GetObjectByName(string name)
        {
            // Tries the three sources in order, and the first non-null result wins.
            return GetObjectFromGraph(name) 
                ??  
                GetEventFromScripts(name) 
                ?? 
                GetCueFromAudio(name);
        }

        private static void TriggerScriptingEvent(ScriptingEvent scriptingEvent)
        {            
            // Cuts off tweens that other events run on the same object and property, so two tweens
            // do not fight over one value.
            RemoveAlreadyRunningEvents(scriptingEvent);

            // Replaced only after RemoveAlreadyRunningEvents has run, so that call can still see
            // and stop this event's own earlier tweens.
            scriptingEvent.CurrentlyRunningTweens= new List<Tweener>();
           
            RunningEvents.Add(scriptingEvent);

            foreach (var target in scriptingEvent.Targets)
            {
                var obj = GetObjectByName(target);
                if (obj == null)
                {
                    // A missing target is fatal for a one-shot event but is skipped for a looping
                    // one.
                    if (!scriptingEvent.IsLooping)
                    {
                        throw new Exception("Couldnt find the object that some event was refering to!");
                    }
                    continue;
                }
                System.Reflection.PropertyInfo prop = obj.GetType().GetProperty(scriptingEvent.TargetProperty);
                var startValue = scriptingEvent.StartValue;
                var endValue = scriptingEvent.EndValue;

                //if there is a specified start value
                if (scriptingEvent.StartValue != new Vector3(float.MaxValue, float.MaxValue, float.MaxValue))
                {
                    if (prop.PropertyType == typeof(Vector3))
                    {
                        if (scriptingEvent.IsRelative)
                        {
                            var currentValue = prop.GetValue(obj, null);
                            startValue = (Vector3)currentValue + scriptingEvent.StartValue;
                            prop.SetValue(obj, startValue, null);
                        }
                        else
                        {
                            prop.SetValue(obj, scriptingEvent.StartValue, null);
                        }
                    }
                    // Float properties use only the X component of the start and end vectors.
                    if (prop.PropertyType == typeof(float))
                    {
                        if (scriptingEvent.IsRelative)
                        {
                            var currentValue = prop.GetValue(obj, null);
                            startValue.X = (float)currentValue + scriptingEvent.StartValue.X;
                            prop.SetValue(obj, startValue.X, null);
                        }
                        else
                        {
                            try
                            {
                                prop.SetValue(obj, scriptingEvent.StartValue.X, null);
                            }
                            catch (Exception e)
                            {
                                throw new Exception((e.InnerException ?? e).ToString());
                            }
                        }
                    }
                }
                else if (scriptingEvent.IsLooping)
                {
                    // A looping event with no start value captures the property's current value as
                    // its start, so a reverse loop returns to where it began.
                    var oldVal = prop.GetValue(obj, null);
                    Type valType = oldVal.GetType();
                    if (valType == typeof(float))
                    {
                        startValue = new Vector3((float)oldVal, 0f, 0f);
                    }
                    else if (valType == typeof(Vector3))
                    {
                        startValue = (Vector3)oldVal;
                    }
                }
                var toTargetProperty = new TweenPairs();

                // A relative end value is added to the value read now, after any start was
                // applied: a start of (0,6,0) with a relative end of (0,2,0) gives an end of
                // (0,8,0).
                if (prop.PropertyType == typeof(Vector3))
                {
                    if (scriptingEvent.IsRelative)
                    {
                        var currentValue = prop.GetValue(obj, null);
                        endValue = (Vector3)currentValue + scriptingEvent.EndValue;
                    }
                    toTargetProperty.Add(scriptingEvent.TargetProperty, endValue);

                }
                else if (prop.PropertyType == typeof(float))
                {
                    if (scriptingEvent.IsRelative)
                    {
                        var currentValue = prop.GetValue(obj, null);
                        endValue.X = (float)currentValue + scriptingEvent.EndValue.X;

                    }
                    toTargetProperty.Add(scriptingEvent.TargetProperty, endValue.X);
                }
                else
                {
                    // Any property type other than float or Vector3 is rejected.
                    throw new Exception("Target property must be either a float or a Vector3. Other property types are not currently supported.");
                }

                // The event keeps the values resolved against its only target, so later triggers
                // use them; with several targets each target resolves its own on each trigger.
                if (scriptingEvent.Targets.Count == 1)
                {
                    scriptingEvent.StartValue = startValue;
                    scriptingEvent.EndValue = endValue;
                    scriptingEvent.IsRelative = false;
                }

                // Duration and Delay are passed to Tweener unchanged, in whatever units it uses.
                var tween = new Tweener(obj, toTargetProperty, GetEasingFunctionFromString(scriptingEvent.EasingFunction), scriptingEvent.Duration, scriptingEvent.Delay);

                tween.OnBegun += (b) =>
                {
                    // Trigger sounds play when the tween begins, and only for scene objects, which
                    // have an audio emitter.
                    if (obj is GlasshouseSceneObject)
                    {
                        PlayEventSounds(scriptingEvent, (GlasshouseSceneObject)obj);
                    }
                };

                if (obj is GlasshouseSceneObject)
                {
                    Tweener.onUpdateFunction tweenForceActivation = null;
                    var sObj = (GlasshouseSceneObject)obj;

                    //dirty hack to get some models to jiggle when hit
                    if (sObj.Body.IsBodyEnabled)
                    {
                        // While the tween runs on a body with physics enabled, each update applies
                        // an impulse of 70 times the object's position change, with any downward
                        // part set to zero; a change of (0.1,-0.2,0) gives (7,0,0). Immovable is
                        // lifted for the call and then restored.
                        tween.OnUpdate += tweenForceActivation = (b) =>
                                                                 {
                                                                     var currentImmovableState = sObj.Immovable;
                                                                     sObj.Immovable = false;
                                                                     var pd = sObj.PositionDelta * 70;
                                                                     if (pd.Y < 0)
                                                                     {
                                                                         pd.Y = 0;
                                                                     }

                                                                     sObj.Body.ApplyBodyImpulse( pd);
                                                                     sObj.Immovable = currentImmovableState;
                                                                 };
                    }
                }

                tween.OnComplete += (b) =>
                                                 {
                                                     // AlwaysLoopOnceStarted skips the position check;
                                                     // otherwise a loop only continues while a position
                                                     // target is still inside the box.
                                                     var loopStable = true;
                                                     if (!scriptingEvent.AlwaysLoopOnceStarted)
                                                     {
                                                         loopStable = AreRequiredObjectsInPosition(scriptingEvent);
                                                     }

                                                     if (scriptingEvent.IsLooping)
                                                     {
                                                         if (loopStable)
                                                         {
                                                             // Swaps the captured start and end so the next pass
                                                             // runs the opposite way.
                                                             if (scriptingEvent.IsReverseLoop)
                                                             {
                                                                 var t = startValue;
                                                                 startValue = endValue;
                                                                 endValue = t;
                                                             }
                                                             // The copy has absolute values and this single
                                                             // target, so each target of a multi-target event
                                                             // loops on its own.
                                                             var newEvent = (ScriptingEvent)scriptingEvent.Clone();
                                                             newEvent.IsRelative = false;
                                                             newEvent.StartValue = startValue;
                                                             newEvent.EndValue = endValue;
                                                             newEvent.Targets = new List<string> { target };
                                                             TriggerScriptingEvent(newEvent);
                                                         }
                                                     }

                                                     if (scriptingEvent.IsNeverDisabled)
                                                     {
                                                         // Makes a never-disabled event fireable again;
                                                         // Update still waits until it has left
                                                         // _neverDisabledEvents.
                                                         scriptingEvent.IsEnabled = TRUE;
                                                     }

                                                     RunningEvents.Remove(scriptingEvent);

                                                     // Complete events are looked up by name and
                                                     // triggered once per finished tween, so an event
                                                     // with three targets triggers each of them three
                                                     // times.
                                                     foreach (var completeEvent in scriptingEvent.CompleteEvents)
                                                     {
                                                         TriggerScriptingEvent(GetEventFromScripts(completeEvent));
                                                     }
                                                 };

                scriptingEvent.CurrentlyRunningTweens.Add(tween);

                GlasshouseEngine.TweenManager.Add(tween);                
            }
        }
        private static void RemoveAlreadyRunningEvents(ScriptingEvent evt)
        {
            // Matches by object reference, using the same name lookup that triggering uses.
            var ourTargets = new List<object>();
            foreach (string target in evt.Targets)
            {
                ourTargets.Add(GetObjectByName(target));
            }

            foreach (var scriptingEvent in _scriptingEvents)
            {
                foreach (var tween in scriptingEvent.CurrentlyRunningTweens)
                {
                    foreach (var ourTarget in ourTargets)
                    {
                        if (tween.Target == ourTarget && evt.TargetProperty == scriptingEvent.TargetProperty)
                        {
                            GlasshouseEngine.TweenManager.Remove(tween);
                            if (scriptingEvent.IsNeverDisabled)
                            {
                                // A never-disabled event whose tween was cut off becomes fireable
                                // again.
                                scriptingEvent.IsEnabled = TRUE;
                            }
                        }
                    }
                }
            }
        }
        private static void PlayEventSounds(ScriptingEvent scriptingEvent, GlasshouseSceneObject obj)
        {
            foreach (var sound in scriptingEvent.TriggerSounds)
            {
                AudioManager.Play3DCue(sound, obj.SceneObjectGlasshouseAudioEmitter, AudioManager.DEFAULT_VOLUME_LEVEL);
            }
        }
        public override void Update(GameTime gameTime)
        {
            // Enabled is switched by GlasshouseGame.Enabled, so nothing is polled while the player
            // has no control.
            if (!Enabled)
            {
                return;
            }
            foreach (ScriptingEvent scriptingEvent in _scriptingEvents)
            {
                Keys requiredKey = Keys.None;
                if (scriptingEvent.RequiredKey != "")
                {
                    // The key name is parsed case-insensitively on every frame, and Enum.Parse
                    // throws on a name that Keys does not contain.
                    requiredKey = (Keys)Enum.Parse(typeof(Keys), scriptingEvent.RequiredKey, true);
                }

                //if our event is not disabled, and we have no required key
                //or the user is requestng a key
                if (scriptingEvent.IsEnabled == TRUE)
                {
                    // An empty RequiredKey needs no key press; otherwise the named key must have
                    // just been pressed this frame.
                    if (GlasshouseEngine.Input.KeyboardKeyJustPressed(requiredKey) || scriptingEvent.RequiredKey == "")
                    {
                        if (AreRequiredObjectsInPosition(scriptingEvent))
                        {
                            //Only Trigger the event once
                            if (!_neverDisabledEvents.Contains(scriptingEvent))
                            {
                                // Firing sets IsEnabled to FALSE, so a one-shot event never fires
                                // again unless something sets it back to TRUE.
                                scriptingEvent.IsEnabled = FALSE;
                                if (scriptingEvent.IsNeverDisabled)
                                {
                                    _neverDisabledEvents.Add(scriptingEvent);
                                }

                                TriggerScriptingEvent(scriptingEvent);
                            }
                        }
                    }
                }
              
            }           

            int neverDisabledCount = _neverDisabledEvents.Count;

            // Walks backwards so that removing an entry does not skip the one after it.
            for (int i = neverDisabledCount - 1; i >= 0; i--)
            {
                if (!AreRequiredObjectsInPosition(_neverDisabledEvents[i]) && _neverDisabledEvents[i].IsEnabled == TRUE)
                {
                    var evt = _neverDisabledEvents[i];
                    if (evt.ExitEvents.Count > 0)
                    {
                        foreach (var exitEvent in evt.ExitEvents)
                        {
                            TriggerScriptingEvent(GetEventFromScripts(exitEvent));
                        }
                    }
                    _neverDisabledEvents.Remove(_neverDisabledEvents[i]);
                }
            }
        }

        private static ScriptingEvent GetEventFromScripts(string s)
        {
            // Returns the first event with that name, or null.
            return _scriptingEvents.Find(evt => evt.Name == s);
        }

        private static object GetObjectFromGraph(string uniqueName)
        {
            return _scriptedItemList[uniqueName];
        }

        private static object GetCueFromAudio(string s)
        {
            // Returns the first active cue with that name, or null.
            return AudioManager.ActiveCues.Find(c => c.Name == s);
        }

        private static Tweener.ease GetEasingFunctionFromString(string easingString)
        {
            // Accepts either a numeric code or a name; "2" and "easeInQuad" give the same curve.
            // Linear is reachable only by "0" or by falling through to the default for any unknown
            // string.
            switch (easingString)
            {
                case "0":
                return new Tweener.ease(TweenManager.linear);
                case "1":
                case "easeOutQuad":
                    return new Tweener.ease(TweenManager.easeOutQuad);
                case "2":
                case "easeInQuad":
                    return new Tweener.ease(TweenManager.easeInQuad);
                case "3":
                case "easeInOutQuad":
                    return new Tweener.ease(TweenManager.easeInOutQuad);
                case "4":
                case "easeInCubic":
                    return new Tweener.ease(TweenManager.easeInCubic);
                case "5":
                case "easeOutCubic":
                    return new Tweener.ease(TweenManager.easeOutCubic);
                case "6":
                case "easeInOutCubic":
                    return new Tweener.ease(TweenManager.easeInOutCubic);
                case "7":
                case "easeInQuart":
                    return new Tweener.ease(TweenManager.easeInQuart);
                case "8":
                case "easeInExpo":
                    return new Tweener.ease(TweenManager.easeInExpo);
                case "9":
                case "easeOutExpo":
                    return new Tweener.ease(TweenManager.easeOutExpo);
                case "10":
                case "easeOutBack":
                    return new Tweener.ease(TweenManager.easeOutBack);
                default:
                    return new Tweener.ease(TweenManager.linear);
            }
        }
    }
}

/*
 * Animates numeric members of arbitrary objects over time by reflection. A TweenPairs list names
 * the members and their target values, and vector targets are split into one entry per component,
 * such as "Color.X". Each Tweener turns those entries into TweenItems that record each member's
 * start value. Animate then writes eased values between start and target, with a plain member set
 * directly and a struct component set by reading the owning property, changing the field and
 * writing the copy back. TweenManager steps every registered Tweener each frame, snaps finished
 * ones to their targets, runs their callbacks and drops them. The static easing functions supply
 * the curves.
 */
using System.Collections.Generic;
using System;
using Microsoft.Xna.Framework;
using System.Reflection;

namespace GlasshouseEngine.Managers
{
    public class TweenPairs : List<KeyValuePair<string, float>>
    {
        public void Add(string s, float f)
        {
            this.Add(new KeyValuePair<string, float>(s, f));
        }


        /// <summary>
        /// A Vector3 becomes three keys "name.X", "name.Y" and "name.Z", which the Tweener
        /// constructor splits on the dot to reach the fields of the property's value.
        /// </summary>
        public void Add(string s, Vector3 c)
        {
            this.Add(new KeyValuePair<string, float>(s + ".X", c.X));
            this.Add(new KeyValuePair<string, float>(s + ".Y", c.Y));
            this.Add(new KeyValuePair<string, float>(s + ".Z", c.Z));
        }

        public void Add(string s, Vector4 c)
        {
            this.Add(new KeyValuePair<string, float>(s + ".W", c.W));
            this.Add(new KeyValuePair<string, float>(s + ".X", c.X));
            this.Add(new KeyValuePair<string, float>(s + ".Y", c.Y));
            this.Add(new KeyValuePair<string, float>(s + ".Z", c.Z));
        }

        public void Add(string s, Vector2 c)
        {
            this.Add(new KeyValuePair<string, float>(s + ".X", c.X));
            this.Add(new KeyValuePair<string, float>(s + ".Y", c.Y));
        }
    }

    public class Tweener
    {
        /// <summary>
        /// Arguments are elapsed time t, begin value b, duration d and total change c, all in the
        /// same units Tween passes (milliseconds for time).
        /// </summary>
        public delegate float ease(float t, float b, float d, float c);
        public delegate void onCompleteFunction(Tweener t);
        public delegate void onUpdateFunction(Tweener t);
        public delegate void onBegunFunction(Tweener t);
        public onCompleteFunction OnComplete { get; set; }
        public onUpdateFunction OnUpdate { get; set; }
        public onBegunFunction OnBegun { get; set; }

        bool _begun = false;
        bool _paused = false;
        readonly int _duration;
        int _delay;
        int _elapsedTime;
        readonly ease _easingFunction;
        readonly TweenPairs _transitionItems;
        readonly List<TweenItem> _tweenDataList;
        readonly object _target;

        public object Target { get { return _target; } }

        public Tweener(object targetObject, TweenPairs transitionItems, ease easingFunction, int duration)
            : this(targetObject, transitionItems, easingFunction, duration, 0)
        { }

        /// <param name="transitionItems">KeyValuePair(string Member, float TargetValue)</param>
        public Tweener(object targetObject, TweenPairs transitionItems, ease easingFunction, int duration, int delay)
        {
            _target = targetObject;
            _transitionItems = transitionItems;
            _easingFunction = easingFunction;
            _duration = duration;
            _delay = delay;
            _elapsedTime = 0;
            _tweenDataList = new List<TweenItem>();

			foreach (KeyValuePair<string, float> pair in _transitionItems) 
            {
                string propertyName = pair.Key;
                // A dotted key names a field inside a property's value: the part before the dot
                // picks a property of the target, and the part after it must match a public field
                // of that value. A key with no match adds no item.
                if (propertyName.Contains("."))
                {
                    Type t = _target.GetType();
                    string[] subitems = propertyName.Split('.');
                    PropertyInfo pi = t.GetProperty(subitems[0]);

					// For a struct property such as a Vector3 this is a boxed copy, so the item
					// starts from that copy's field and later writes go back through the property.
					object value = pi.GetValue(_target, null);
                    var fields = value.GetType().GetFields();
                    foreach (FieldInfo field in fields)
                    {
                        if (field.Name == subitems[1])
                        {
							var item = new TweenItem(value, field.Name, pair.Value);
							// TargetObject must be set before UpdateItem, because the UpdateItem
							// setter reads the property from TargetObject to find the field.
							item.TargetObject = targetObject;
							item.UpdateItem = pi;
							_tweenDataList.Add(item);
                            break;
                        }
                    }
                }
                else
                {
                    _tweenDataList.Add(new TweenItem(_target, pair.Key, pair.Value));
                }
            }
        }

		public void Animate(GameTime gameTime)
		{        
            if (!_paused)
            {
                // While delayed, only the delay counts down; elapsed time does not start until the
                // delay reaches zero or below, and the overshoot is dropped.
                if (_delay > 0)
                {
                    _delay -= (int)gameTime.ElapsedGameTime.TotalMilliseconds;
                    return;
                }
                if (!_begun && OnBegun != null)
                {
                    OnBegun(this);
                }
                _begun = true;
                // Values are written from the elapsed time before this frame is added, so the
                // first animated frame writes the value for t = 0.
                foreach (var item in _tweenDataList)
                {
                    item.SetProperty(Tween(item.start, item.dest));
                }
                _elapsedTime += (int)gameTime.ElapsedGameTime.TotalMilliseconds;
            }
		}

        public void Pause(bool paused) { _paused = paused; }

		/// <summary>
		/// Writes every target value exactly, so the last frame is not left at an eased value short
		/// of dest.
		/// </summary>
		public void finalize()
		{
            foreach (var item in _tweenDataList)
            {
                item.SetProperty(item.dest);
            }
		}

		public float Tween(float start, float dest)
		{
            // Example with linear easing: start 0, dest 1, duration 1500 and 750 ms elapsed gives
            // 1 * 750 / 1500 + 0 = 0.5.
            float timePassed = _elapsedTime;
            float change = dest - start;
            float duration = _duration;
            return _easingFunction(timePassed, start, duration, change);
		}

		public bool Finished() 
        { 
            // Strictly greater than, so a tween keeps animating on the frame where elapsed time
            // equals the duration.
            return _elapsedTime > _duration; 
        }

		class TweenItem 
        {
			readonly object _object;
			readonly float _start;
            readonly float _dest;
			readonly PropertyInfo _prop;

			readonly string _name;
			FieldInfo _field;
			PropertyInfo _updateItem;

			public object TargetObject;

            public TweenItem(object o, string property_name, float dest)
            {
				_name  = property_name;
				_object = o;
				Type T = o.GetType();
				// A public field with this name takes priority; otherwise a property of this name
				// is read. The start value is read through its text form and parsed as a float.
				_field = T.GetField(property_name);
				if (_field != null) 
					_start = float.Parse(_field.GetValue(_object).ToString());
            	
				else 
				{
                	_prop = T.GetProperty(property_name);
					_start = float.Parse(_prop.GetValue(_object, null).ToString());
            	}
				
                _dest = dest;
            }

            public float start { get { return _start; } }
            public float dest  { get { return _dest; } }

            public PropertyInfo UpdateItem { 
				get { return _updateItem; } 
				set { 
					_updateItem = value; 
					// Re-reads the field from the current property value, replacing the lookup
					// made in the constructor.
					_field = _updateItem.GetValue(TargetObject, null).GetType().GetField(_name); 
				} 
			}

			public void SetProperty(float v)
			{
				if (UpdateItem == null)
				{
					try {
						if (_field != null)
							_field.SetValue(_object, v);
						else 
							_prop.SetValue(_object, v, null);
					} 
					catch(System.Exception e) {
						// Reflection setters wrap the real error in an inner exception, so its
						// text is preferred when it exists.
						throw new System.Exception((e.InnerException ?? e).ToString());
					}
				}
				else
				{
					// Read-modify-write: the struct copy is fetched, its field set, and the whole
					// value assigned back, because changing the copy alone would not reach the
					// target.
					object vec = UpdateItem.GetValue(this.TargetObject, null);
					_field.SetValue(vec, v);
					UpdateItem.SetValue(this.TargetObject, vec, null);
				}
			}
        }
    }

    public class TweenManager : GameComponent
    {
        readonly List<Tweener> _tweeners;
        public TweenManager(Game game)
            : base(game)
        {
            _tweeners = new List<Tweener>();
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            if (_tweeners.Count == 0)
                return;

            // Iterating backwards lets finished tweens be removed without skipping the next one.
            for (int i = _tweeners.Count - 1; i >= 0; i--)
            {
                // Callbacks can remove several tweens, as DanceMode does, so the index may already
                // be past the end of the list.
                if (i >= _tweeners.Count) continue;
                Tweener tweener = _tweeners[i];
                tweener.Animate(gameTime);
                if (tweener.OnUpdate != null)
                {
                    tweener.OnUpdate(tweener);
                }
                if (tweener.Finished())
                {
					// The final values are written and OnComplete runs before Remove clears the
					// callbacks, so a completion handler can still add new tweens.
					tweener.finalize();
                    if (tweener.OnComplete != null)
                    {
                        tweener.OnComplete(tweener);
                    }
                    Remove(tweener);
                }
            }
        }

        public bool Remove(Tweener tweener)
        {
            // Clearing the callbacks means a removed tween can never restart a chain through
            // OnComplete.
            tweener.OnComplete = null;
            tweener.OnBegun = null;
            tweener.OnUpdate = null;
            return _tweeners.Remove(tweener);
        }

        public void Add(Tweener tweener)
        {
            _tweeners.Add(tweener);
        }

        public void Add(object targetObject, TweenPairs transitionItems, Tweener.ease easingFunction, int duration, int delay)
        {
            _tweeners.Add(new Tweener(targetObject, transitionItems, easingFunction, duration, delay));
        }

        public static float easeInQuad(float t, float b, float d, float c)
        {
            return c * (t /= d) * t + b;
        }

        public static float easeOutQuad(float t, float b, float d, float c)
        {
            return -c *(t/=d)*(t-2) + b;
        }

        public static float easeInOutQuad(float t, float b, float d, float c)
        {
            // The first half of the duration eases in and the second half eases out, e.g. d = 1000
            // and t = 250 gives t = 0.5 and returns c/8 + b.
            if ((t/=d/2) < 1) return c/2*t*t + b;
            return -c/2 * ((--t)*(t-2) - 1) + b;
        }

        public static float easeInCubic(float t, float b, float d, float c)
        {
            return c*(t/=d)*t*t + b;
        }

        public static float easeOutCubic(float t, float b, float d, float c)
        {
            return c*((t=t/d-1)*t*t + 1) + b;
        }

        public static float easeInOutCubic(float t, float b, float d, float c)
        {
            if ((t/=d/2) < 1) return c/2*t*t*t + b;
            return c/2*((t-=2)*t*t + 2) + b;
        }

        public static float easeInQuart(float t, float b, float d, float c)
        {
            return c*(t/=d)*t*t*t + b;
        }

        public static float easeInExpo(float t, float b, float d, float c)
        {
            // At t = 0 this returns exactly b, because 2^(10*(0 - 1)) would leave a small offset
            // of about c/1024.
            return (t==0) ? b : (float)(c * System.Math.Pow(2, 10 * (t/d - 1)) + b);
        }

        public static float easeOutExpo(float t, float b, float d, float c)
        {
            // At t = d this returns exactly b + c for the same reason, because the curve itself
            // stops about c/1024 short of that value.
            return (t==d) ? b+c : (float)(c * (-System.Math.Pow(2, -10 * t/d) + 1) + b);
        }

        public static float easeOutBack(float t, float b, float d, float c)
        {
            // The constant 1.25 is the overshoot: the value goes past b + c before settling back
            // at t = d.
            return c*((t=t/d-1)*t*((1.25f+1)*t + 1.25f) + 1) + b;
        }

        public static float linear(float t, float b, float d, float c)
        {
            return c * t / d + b;
        } 

        public void Clear()
        {
            if (_tweeners.Count == 0) return;

            // Removing from the end backwards keeps the remaining indices valid as the list
            // shrinks.
            for (int i = _tweeners.Count - 1; i >= 0; i--)
                Remove(_tweeners[i]);
        }
    }
}

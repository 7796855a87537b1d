/*
 * Shows a timer as minutes and seconds that either counts up from zero or counts down from a given
 * span, ticking once per second through IntervalManager. Start registers the tick and keeps its
 * handle in _interval, which Stop and Pause use to clear it. When a countdown reaches zero, the
 * tick stops itself and raises CountdownComplete.
 */
using System;
using GlasshouseEngine.Managers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GlasshouseEngine.UI.Controls
{
    public class UITimer : AbstractUI
    {
        readonly SpriteFont _font;
        string _timeString; 
        int _interval;
        bool _paused;

        public event EventHandler<EventArgs> CountdownComplete;

        TimeSpan _countDown;
        TimeSpan _time;
        bool _isCountingDown;

        public bool IsCountingDown
        {
            get { return _isCountingDown; }
        }

        public UITimer(SpriteFont font)
        {
            _font = font;
            _countDown = TimeSpan.Zero;
            _timeString = GetTimeString(TimeSpan.Zero);
            _isCountingDown = false;
        }

        public UITimer(SpriteFont font, TimeSpan countDown)
        {
            _font = font;
            _countDown = countDown;
            _timeString = GetTimeString(countDown);
            _isCountingDown = true;
        }

        public void ResetTime(TimeSpan countDown)
        {
            Stop();
            _countDown = countDown;
            _timeString = GetTimeString(countDown);
            _isCountingDown = true;
            Start();
        }

        public void ResetTime()
        {
            Stop();
            _timeString = GetTimeString(TimeSpan.Zero);
            _isCountingDown = false;
            Start();
        }

        public void Start()
        {
            // Start sets the elapsed time back to zero but unpausing does not, so a paused
            // count-up resumes where it left off.
            _time = new TimeSpan();

            IntervalManager.IntervalManagerDelegate updateSecondDelegate = UpdateSecond;
            _interval = IntervalManager.SetInterval(updateSecondDelegate, 1000);
        }

        public void Stop()
        {
            IntervalManager.ClearInterval(_interval);
        }

        public void Pause(bool doPause)
        {
            _paused = doPause;
            if (_paused)
            {
                IntervalManager.ClearInterval(_interval);
            } 
            else 
            {
                // The old handle is released before a new one is stored in _interval, so the
                // previous value is not lost.
                IntervalManager.ClearInterval(_interval);
                IntervalManager.IntervalManagerDelegate updateSecondDelegate = UpdateSecond;
                _interval = IntervalManager.SetInterval(updateSecondDelegate, 1000);
            }
        }

        void UpdateSecond()
        {
            if (_isCountingDown)
            {
                // TimeSpan normalizes the seconds argument, so decrementing 1:00 builds (0, 0, 1,
                // -1), which is 59 seconds and shows as 00:59. _time mirrors the countdown so that
                // both modes are displayed through _time.
                _time = _countDown = new TimeSpan(_countDown.Days, _countDown.Hours, _countDown.Minutes, _countDown.Seconds - 1);
            }
            else
            {
                // In the same way, 0:59 plus one second becomes 1:00.
                _time = new TimeSpan(_time.Days, _time.Hours, _time.Minutes, _time.Seconds + 1);
            }
            _timeString = GetTimeString(_time);

            // A countdown from 0:03 shows 00:02, 00:01 and 00:00, then on the third tick it stops
            // and raises the event.
            if (_isCountingDown && _countDown == TimeSpan.Zero)
            {
                Stop();
                if (CountdownComplete != null)
                {
                    CountdownComplete(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Formats the span as two-digit minutes and seconds. Days and hours are not shown, so a
        /// span of 1:05:03 reads 05:03.
        /// </summary>
        static string GetTimeString(TimeSpan span)
        {
            string secondString;
            if (span.Seconds >= 10)
            {
                secondString = "" + span.Seconds;
            }
            else
            {
                secondString = "0" + span.Seconds;
            }

            string minuteString;
            if (span.Minutes < 10)
            {
                minuteString = "0" + span.Minutes;
            }
            else
            {
                minuteString = "" + span.Minutes;
            }

            return minuteString + ":" + secondString;
        }

        #region Drawing and Updating

        public override void Draw(GameTime gameTime, SpriteBatch batch)
        {
            batch.DrawString(_font, _timeString, _position, Color);
        }
        #endregion

    }
}

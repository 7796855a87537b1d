/*
 * Base class for screens that fade in and out under a screen manager. Each transition starts a
 * tween that moves TransitionPosition toward 1 for play-in or toward 0 for play-out and hiding.
 * The tween's completion callback then moves ScreenState on: to Active after play-in, to Covered
 * after hiding, and to removal from the manager after play-out. Update starts play-in or hiding,
 * depending on whether the manager reports the screen as covered, while ExitScreen starts the
 * exit. Subclasses override the empty virtual methods for content, input and drawing.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GlasshouseEngine.Managers;
using GlasshouseEngine.UI;
using GlasshouseEngine.GameScreens;

namespace GlasshouseEngine.GameScreens
{
    public abstract class GameScreen
    {
        #region Fields

        private TimeSpan _transitionOnTime = TimeSpan.FromMilliseconds(200);
        private TimeSpan _transitionOffTime = TimeSpan.FromMilliseconds(200);

        /// <summary>
        /// Starts at 255, so a fully played-in screen is fully opaque.
        /// </summary>
        private int _maxScreenAlpha = Byte.MaxValue;
        private ScreenState _screenState = ScreenState.Hidden;
        private bool _isExiting;

        #endregion Fields

        #region Events

        /// <summary>
        /// Each event starts with an empty handler, so it can be raised without a null check.
        /// </summary>
        public event EventHandler<EventArgs> Exited = delegate { };
        public event EventHandler<EventArgs> Exiting = delegate { };
        public event EventHandler<EventArgs> PlayedIn = delegate { };

        #endregion Events

        #region Properties

        public bool IsPopup { get; set; }

        public TimeSpan TransitionOnTime
        {
            get { return _transitionOnTime; }
            set { _transitionOnTime = value; }
        }

        public TimeSpan TransitionOffTime
        {
            get { return _transitionOffTime; }
            set { _transitionOffTime = value; }
        }

        /// <summary>
        /// The tweens started in TransitionScreen move this between 0, meaning hidden, and 1,
        /// meaning fully shown.
        /// </summary>
        public float TransitionPosition { get; set; }

        public byte TransitionAlpha
        {
            // Example: halfway through a fade, 0.5 * 255 = 127.5, and the cast truncates it to
            // 127.
            get { return (byte)(TransitionPosition * MaxScreenAlpha); }
        }

        public int MaxScreenAlpha
        {
            get { return _maxScreenAlpha; }
            set { _maxScreenAlpha = value; }
        }

        public ScreenState ScreenState
        {
            get { return _screenState; }
            set { _screenState = value; }
        }

        /// <summary>
        /// Whether or not this screen is being updated or processing input
        /// </summary>
        public bool IsActive
        {
            get
            {
                // True only while the screen is playing in or fully shown and no other screen has
                // focus. A screen that is fading off or covered counts as inactive.
                return !this.OtherScreenHasFocus &&
                       (this.ScreenState == ScreenState.TransitionOn || this.ScreenState == ScreenState.Active);
            }
        }

        /// <summary>
        /// Whether or not this screen is always drawn, defaults to false
        /// </summary>
        public bool AlwaysShow { get; set; }

        /// <summary>
        /// Getter/Setter for whether the screen should handle input or not
        /// </summary>
        public bool IgnoreInput { get; set; }

        /// <summary>
        /// Indicates that the screen is under a different screen
        /// </summary>
        public bool OtherScreenHasFocus { get; set; }
        #endregion Properties

        #region Virtual Methods

        /// <summary>
        /// Loads graphical content for the screen.
        /// </summary>
        public virtual void LoadContent()
        {
        }

        /// <summary>
        /// Unloads graphical content for the screen.
        /// </summary>
        public virtual void UnloadContent()
        {
        }

        /// <summary>
        /// Update the screen and its internal components
        /// </summary>
        /// <param name="gameTime"></param>
        /// <param name="otherScreenHasFocus"></param>
        /// <param name="coveredByOtherScreen"></param>
        public virtual void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Stored every frame so that IsActive follows the manager's latest view.
            this.OtherScreenHasFocus = otherScreenHasFocus;

            // The state checks stop a new tween from starting every frame. Once the screen is
            // playing in or active, it is left alone until it becomes covered; once it is exiting,
            // it is not played in again.
            if (!coveredByOtherScreen && !_isExiting && this.ScreenState != ScreenState.Active && this.ScreenState != ScreenState.TransitionOn)
            {
                this.PlayIn();
            }

            // In the same way, a screen that is already fading off or fully covered is not hidden
            // again.
            if (coveredByOtherScreen && this.ScreenState != ScreenState.TransitionOff && this.ScreenState != ScreenState.Covered)
            {
                this.HideScreen();
            }
        }

        /// <summary>
        /// Handle input messages
        /// </summary>
        /// <param name="input"></param>
        public virtual void HandleInput(InputManager input)
        {
        }

        /// <summary>
        /// Default draw method, should never be used in GlasshouseEngine,
        /// all screens should use an overload of their choice
        /// </summary>
        /// <param name="gameTime"></param>
        public virtual void Draw(GameTime gameTime)
        {
        }

        public virtual void Draw(GameTime gameTime, SpriteBatch batch)
        {
        }

        /// <summary>
        /// Draw method for rendering additional items, after the scene graph
        /// has been rendered
        /// </summary>
        /// <param name="gameTime"></param>
        public virtual void PostUIDraw(GameTime gameTime)
        {
        }

        /// <summary>
        /// Callback handler for graphics settings being updated
        /// </summary>
        public virtual void GraphicsSettingsUpdated()
        {
        }

        #endregion Virtual Methods

        #region Public Methods

        /// <summary>
        /// Begin the process of exiting the screen
        /// </summary>
        public void ExitScreen()
        {

            // With no off time the screen skips the tween, the TransitionOff state and the Exiting
            // event. It raises Exited and leaves the manager at once.
            if (this.TransitionOffTime == TimeSpan.Zero)
            {
                OnPlayOutComplete(null);
            }
            else
            {
                PlayOut();
            }
        }

        public void Reset()
        {
            // Returns the screen to its starting state, so the next uncovered Update plays it in
            // from fully transparent.
            this.TransitionPosition = 0.0f;
            this.ScreenState = ScreenState.Hidden;
            _isExiting = false;
        }
        #endregion Public Methods

        #region Private Methods

        protected void PlayIn()
        {
            this.ScreenState = ScreenState.TransitionOn;
            // The full TransitionOnTime is passed as the duration whatever the current
            // TransitionPosition is.
            this.TransitionScreen(1.0f, this._transitionOnTime, OnPlayInComplete);
        }

        private void PlayOut()
        {
            this.ScreenState = ScreenState.TransitionOff;
            _isExiting = true;
            // Exiting is raised as the fade-out begins; Exited follows only when the tween
            // completes.
            Exiting(this, EventArgs.Empty);
            this.TransitionScreen(0.0f, this._transitionOffTime, OnPlayOutComplete);
        }

        private void HideScreen()
        {
            this.ScreenState = ScreenState.TransitionOff;
            // Hiding uses the same fade as exiting, but its callback only marks the screen
            // Covered. The screen therefore stays in the manager and can play in again.
            this.TransitionScreen(0.0f, this._transitionOffTime,
                sender => this.ScreenState = ScreenState.Covered);
        }

        /// <summary>
        /// Code shared by PlayIn, PlayOut and HideScreen
        /// </summary>
        /// <param name="amount"></param>
        /// <param name="time"></param>
        /// <param name="callback"></param>
        private void TransitionScreen(float amount, TimeSpan time, Tweener.onCompleteFunction callback)
        {
            // The tween names its target property by string, so this must match the
            // TransitionPosition property name.
            TweenPairs list = new TweenPairs {{"TransitionPosition", amount}};
            // Every transition uses cubic ease-in-out, and the duration is truncated to whole
            // milliseconds.
            Tweener tweener = new Tweener(this, list, TweenManager.easeInOutCubic, (int) time.TotalMilliseconds);
            tweener.OnComplete = callback;
            GlasshouseEngine.TweenManager.Add(tweener);
        }

        private void OnPlayOutComplete(Tweener t)
        {
            // Exited is raised before the removal call, so handlers run while the screen is still
            // held by the manager.
            _isExiting = false;
            this.DispatchExited();
            ScreenManager.RemoveScreen(this);
        }

        private void OnPlayInComplete(Tweener t)
        {
            // The screen becomes Active only when the tween finishes; until then IsActive still
            // holds because of the TransitionOn state.
            this.ScreenState = ScreenState.Active;
            this.PlayedIn(this, EventArgs.Empty);
        }

        private void DispatchExited()
        {
            this.Exited(this, EventArgs.Empty);
        }

        #endregion Private Methods
    }
}

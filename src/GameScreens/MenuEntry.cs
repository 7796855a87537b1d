using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GlasshouseEngine.Managers;
using GlasshouseEngine.UI.Controls;

namespace GlasshouseEngine.GameScreens
{
    /// <summary>
    /// Helper class represents a single entry in a MenuScreen. By default this
    /// just draws the entry text string, but it can be customized to display menu
    /// entries in different ways. This also provides an event that will be raised
    /// when the menu entry is selected.
    /// </summary>
    internal class MenuEntry : UIInteractiveTextField
    {
        #region Properties

        /// <summary>
        /// The flag to signal whether or no position need be calculated manually.
        /// </summary>
        private bool useManualPosition;

        /// <summary>
        /// Gets the flag to signal whether or no position need be calculated manually.
        /// </summary>
        public bool UseManualPosition
        {
            get { return this.useManualPosition; }
        }

        /// <summary>
        /// The manual position of the Menu entry w/r to the rest of the screen.
        /// </summary>
        private Vector2 manualPosition;

        /// <summary>
        /// This is an optional tag that the screen may use for its own purposes.
        /// </summary>
        public object Tag { get; set; }

        #endregion

        #region Fields

        /// <summary>
        /// Tracks a fading selection effect on the entry.
        /// </summary>
        /// <remarks>
        /// The entries transition out of the selection effect when they are deselected.
        /// </remarks>
        private float selectionFade;

        /// <summary>
        /// Event raised when the menu entry is selected.
        /// </summary>
        public event EventHandler<EventArgs> Selected;

        #endregion

        #region Initialization

        /// <summary>
        /// Method for raising the Selected event.
        /// </summary>
        protected internal virtual void OnSelectEntry()
        {
            if ( Selected != null )
                Selected( this, EventArgs.Empty );
        }


        /// <summary>
        /// Constructs a new menu entry with the specified text.
        /// </summary>
        public MenuEntry( string text ) : this( text, ScreenManager.MediumFont )
        {
        }

        /// <summary>
        /// Constructs a new menu entry with the specified text in the specified font.
        /// </summary>
        public MenuEntry( string text, SpriteFont font )
            : base( Vector2.Zero, font, text, Color.SlateGray, Color.White )
        {
        }

        /// <summary>
        /// Constructs a new menu entry with the specified text in the specified font.
        /// </summary>
        public MenuEntry( string text, SpriteFont font, Vector2 manualPosition )
            : base( manualPosition, font, text, Color.SlateGray, Color.White )
        {
            this.manualPosition = manualPosition;
            this.useManualPosition = true;
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Updates the menu entry.
        /// </summary>
        public virtual void Update( MenuScreen screen, bool isSelected,
                                                GameTime gameTime ) { }

        public override void Draw( GameTime gameTime, SpriteBatch batch )
        {
            Color oldColor = _currentColor;
            Vector2 oldPos = Position;

            Position = new Vector2( Position.X + 1, Position.Y + 1 );
            _currentColor = Color.Black;
            base.Draw( gameTime, batch );
            Position = oldPos;
            _currentColor = oldColor;
            base.Draw( gameTime, batch );
        }

        protected override void TriggerMouseOver()
        {
            AudioManager.Play3DCue( "Button_Push", AudioManager.DefaultAudioEmitter, AudioManager.DEFAULT_VOLUME_LEVEL );
            base.TriggerMouseOver();
        }

        protected override void TriggerMouseUp()
        {
            AudioManager.Play3DCue( "Button_Push", AudioManager.DefaultAudioEmitter, AudioManager.DEFAULT_VOLUME_LEVEL );
            OnSelectEntry();
            base.TriggerMouseUp();
        }

        public override void Update( GameTime gameTime )
        {
            // When the menu selection changes, entries gradually fade between
            // their selected and deselected appearance, rather than instantly
            // popping to the new state.
            float fadeSpeed = (float)gameTime.ElapsedGameTime.TotalSeconds * 4;

            if ( this.Highlighted )
                selectionFade = Math.Min( selectionFade + fadeSpeed, 1 );
            else
                selectionFade = Math.Max( selectionFade - fadeSpeed, 0 );
            base.Update( gameTime );
        }

        public virtual void Draw( MenuScreen screen, Vector2 position, bool isSelected,
                                                GameTime gameTime, SpriteBatch batch )
        {
            this.Position = position;
            this.Draw( gameTime, batch );
        }

        /// <summary>
        /// Queries how much space this menu entry requires.
        /// </summary>
        public virtual int GetHeight( MenuScreen screen )
        {
            return Font.LineSpacing;
        }

        #endregion
    }
}

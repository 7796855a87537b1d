using System;
using System.Collections.Generic;
using GlasshouseEngine.Managers;
using GlasshouseEngine.UI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GlasshouseEngine.GameScreens
{
    /// <summary>
    /// Base class for screens that contain a menu of options. The user can
    /// move up and down to select an entry, or cancel to back out of the screen.
    /// </summary>
    abstract class MenuScreen : GameScreen
    {
        #region Fields

        const int left = 50;
        protected List<MenuEntry> _menuEntries;
        protected UIManager _uiManager;
        protected int _selectedEntry;
        protected string _menuTitle;

        #endregion
        
        #region Protected Methods
        protected void AddMenuEntry(MenuEntry entry)
        {
            _menuEntries.Add(entry);
            _uiManager.AddUIElement(entry);
        }

        protected void AddMenuEntryAt(int i, MenuEntry entry)
        {
            _menuEntries.Insert(i, entry);
            _uiManager.AddUIElement(entry);
        }

        protected int IndexOfMenuEntry(MenuEntry entry)
        {
            return _menuEntries.IndexOf(entry);
        } 

        #endregion 

        #region Public Methods And Constructor

        protected MenuScreen(string menuTitle)
        {
            _uiManager = new UIManager();
            _menuEntries = new List<MenuEntry>();
            _menuTitle = menuTitle;
        }

        /// <summary>
        /// Responds to user input, changing the selected entry and accepting
        /// or cancelling the menu.
        /// </summary>
        public override void HandleInput(InputManager input)
        {
            #region DPad / Arrow Keys

            // Move to the previous menu entry?
            if (input.MenuUp)
            {
                _selectedEntry--;

                if (_selectedEntry < 0)
                    _selectedEntry = _menuEntries.Count - 1;
            }

            // Move to the next menu entry?
            if (input.MenuDown)
            {
                _selectedEntry++;

                if (_selectedEntry >= _menuEntries.Count)
                    _selectedEntry = 0;
            }

            #endregion
            
            #region Select Menu Item

            // Accept the menu selection?
            if (input.MenuSelect)
            {
                OnSelectEntry(_selectedEntry);
            }

            #endregion

            // let all of our UI elements handle input
            _uiManager.HandleInput(input);

            if (_menuEntries.Count == 0) return;

            HandleMouseHighlight(input);

        }

        protected void HandleMouseHighlight(InputManager input)
        {
            // if we are moving the mouse around
            if (!input.CurrentMouseState.Equals(input.LastMouseState))
            {
                int i = 0;
                // loop through our menu entries and see if we're clicking on one
                foreach (MenuEntry entry in _menuEntries)
                {
                    if (entry.Rect.Contains(input.CurrentMouseState.X, input.CurrentMouseState.Y))
                    {
                        ClearHighlight();
                        _selectedEntry = i;
                        _menuEntries[_selectedEntry].Highlighted = true;
                    }
                    i++;
                }
            }
            // if not, check if we are we using the keyboard instead.
            else
            {
                ClearHighlight();
                _menuEntries[_selectedEntry].Highlighted = true;
            }
        }

        protected void HandleXBoxHighlight(InputManager input)
        {
            foreach (MenuEntry entry in _menuEntries)
            {
                entry.Highlighted = (entry == _menuEntries[_selectedEntry]);
            }
        }

        private void ClearHighlight()
        {
            foreach (MenuEntry entry in _menuEntries)
            {
                entry.Highlighted = false;
            }
        }

        /// <summary>
        /// Handler for when the user has chosen a menu entry.
        /// </summary>
        protected virtual void OnSelectEntry(int entryIndex)
        {
            _menuEntries[_selectedEntry].OnSelectEntry();
        }

        /// <summary>
        /// Handler for when the user has cancelled the menu.
        /// </summary>
        protected virtual void OnCancel()
        {
            ExitScreen();
        }

        /// <summary>
        /// Helper overload makes it easy to use OnCancel as a MenuEntry event handler.
        /// </summary>
        protected void OnCancel(object sender, EventArgs e)
        {
            OnCancel();
        }

        #endregion
        
        #region Update

        /// <summary>
        /// Updates the menu.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Update each nested MenuEntry object.
            for (int i = 0; i < _menuEntries.Count; i++)
            {
                bool isSelected = (IsActive) && (i == _selectedEntry);
                
                if(isSelected)
                {
                    _menuEntries[i].Highlighted = true;
                }
            }

            _uiManager.Update(gameTime);
        }


        /// <summary>
        /// Draws the menu.
        /// </summary>
        public override void Draw(GameTime gameTime, SpriteBatch batch)
        {
            // make sure our entries are in the right place before we draw them
            Vector2 position = new Vector2(left, (GlasshouseEngine.Device.Viewport.Height - 100));
            for (int i = _menuEntries.Count - 1; i >= 0; i--)
            {
                MenuEntry entry = _menuEntries[i];

                entry.Alpha = TransitionAlpha;
                if (!entry.UseManualPosition)
                {
                    entry.Position = position;
                    position.Y -= entry.GetHeight(this);
                }
            }

            _uiManager.Draw(gameTime, batch);

            Vector2 titlePosition = new Vector2(ScreenPositions.ScreenCenter.X, 80);
            Vector2 titleOrigin =ScreenManager.LargeFont.MeasureString(_menuTitle) / 2;
            Color titleColor = new Color((byte)255, (byte)255, (byte)255, TransitionAlpha); 
            float titleScale = 1.25f;


            batch.DrawString(ScreenManager.LargeFont, _menuTitle, titlePosition, titleColor, 0,
                             titleOrigin, titleScale, SpriteEffects.None, 0);
        }

        public override void Draw(GameTime gameTime)
        {
            Draw(gameTime, ScreenManager.SpriteBatch);
        }

        #endregion
    }
}

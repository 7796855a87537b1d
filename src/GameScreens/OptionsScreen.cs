/*
 * Builds the settings menu: mouse sensitivity and resolution combo boxes, bloom and shadow
 * checkboxes, and a Return entry. Each control starts from the values in
 * GameSettings.SavedSettings. Their event handlers write choices back into those settings. A
 * resolution change is saved and applied at once; the other changes are saved when the screen is
 * cancelled. Control positions are computed from the screen centre at construction and again
 * whenever graphics settings change.
 */
using System;
using System.Collections.Generic;
using GlasshouseEngine.Managers;
using GlasshouseEngine.Settings;
using GlasshouseEngine.UI;
using GlasshouseEngine.UI.Controls;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GlasshouseEngine.GameScreens
{
    internal class OptionsScreen : MenuScreen
    {
		/// <summary>
		/// Kept as a field so OnResolutionChanged can move it after the viewport size changes.
		/// </summary>
		private MenuEntry _returnEntry;
		
        private UITextField _resolutionLabel;
        private UITextField _mouseSensitivityLabel;

        private UIComboBox _resolutionSettings;
        private UIComboBox _mouseSensitivity;

        private UICheckBox _bloomCheckbox;
        private UICheckBox _shadowCheckbox;

        /// <summary>
        /// Keys double as the combo box item text, so OnSensitivityChanged can map a selected item
        /// back to its value through the item's Message.
        /// </summary>
        private readonly Dictionary<string, float> _sensitivityOptions;
        /// <summary>
        /// Used as a key into GameSettings.Resolutions, with exact float comparison;
        /// OnResolutionChanged may replace 1.25f with 1.3333334f.
        /// </summary>
        private float _aspectRatio;

        public OptionsScreen() : base("Glasshouse Settings")
        {
			// An empty entry added before Return, giving a blank menu line above it.
			MenuEntry spacerEntry = new MenuEntry("", ScreenManager.MediumFont);
            _returnEntry = new MenuEntry("Return", ScreenManager.MediumFont);
            _returnEntry.Selected += OnExitSelected;
			AddMenuEntry(spacerEntry);
            AddMenuEntry(_returnEntry);

            _sensitivityOptions = new Dictionary<string, float>
                                     {
                                         {"Lowest", 0.05f},
                                         {"Low", 0.12f},
                                         {"Medium", 0.30f},
                                         {"High", 0.45f},
                                         {"Highest", 0.60f},
                                     };

            _aspectRatio = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.AspectRatio;

            _resolutionLabel = new UITextField(Vector2.Zero, ScreenManager.MediumFont, "Resolution");
            _mouseSensitivityLabel = new UITextField(Vector2.Zero, ScreenManager.MediumFont, "Mouse Sensitivity");

            Texture2D comboBoxTexture = GlasshouseEngine.ContentManager.Load<Texture2D>(Directories.GetTexturePath("Interface/combobox_out"));
            Texture2D comboBoxTextureOver = GlasshouseEngine.ContentManager.Load<Texture2D>(Directories.GetTexturePath("Interface/combobox_over"));
            Texture2D checkTexture = GlasshouseEngine.ContentManager.Load<Texture2D>(Directories.GetTexturePath("Interface/checkbox_out"));
            Texture2D checkTextureOver = GlasshouseEngine.ContentManager.Load<Texture2D>(Directories.GetTexturePath("Interface/checkbox_over"));
            Texture2D checkDisabledTexture = GlasshouseEngine.ContentManager.Load<Texture2D>(Directories.GetTexturePath("Interface/checkbox_disabled"));
            Texture2D checkedTexture = GlasshouseEngine.ContentManager.Load<Texture2D>(Directories.GetTexturePath("Interface/check"));

            // Both checkboxes start from the saved values, so the screen reflects the current
            // settings when opened.
            _bloomCheckbox = new UICheckBox(Vector2.Zero, checkTexture, checkedTexture, checkTextureOver, checkDisabledTexture)
                                {
                                    Checked = GameSettings.SavedSettings.Bloom
                                };
            _bloomCheckbox.OnMouseUp += OnBloomChanged;
            _bloomCheckbox.Label = new UITextField(Vector2.Zero, ScreenManager.MediumFont, "Show Bloom");

            _shadowCheckbox = new UICheckBox(Vector2.Zero, checkTexture, checkedTexture, checkTextureOver, checkDisabledTexture)
                                  {
                                      Checked = GameSettings.SavedSettings.ShadowMapping
                                  };
            _shadowCheckbox.OnMouseUp += OnShadowsChanged;
            _shadowCheckbox.Label = new UITextField(Vector2.Zero, ScreenManager.MediumFont, "Show Shadows");

            Dictionary<float, Dictionary<string, Vector2>> resolutions = GameSettings.Resolutions;

            _mouseSensitivity = new UIComboBox(Vector2.Zero, comboBoxTexture, comboBoxTextureOver);

            // An item is preselected only when its value equals the saved sensitivity exactly; for
            // example, a saved 0.30f selects "Medium". A value not in the table leaves nothing
            // selected.
            foreach (KeyValuePair<string, float> item in _sensitivityOptions)
            {
                UIListItem listItem = new UIListItem(Vector2.Zero, ScreenManager.MediumFont, item.Key);
                _mouseSensitivity.Add(listItem);

                if (item.Value == GameSettings.SavedSettings.ControllerSensitivity)
                {
                    _mouseSensitivity.SelectedItem = listItem;
                }
            }
            // Attached after the preselection loop, so the SelectedItem assignments above cannot
            // reach this handler.
            _mouseSensitivity.OnItemSelected += OnSensitivityChanged;
            _mouseSensitivity.Color = Color.White;
            _mouseSensitivity.HighlightColor = Color.Yellow;
            _mouseSensitivity.ItemBackgroundColor = new Color(104, 104, 104);
            _mouseSensitivity.ItemBackgroundHighlightColor = Color.Orange;
            _mouseSensitivity.Padding = new Vector2(4, 1.5f);

            _resolutionSettings = new UIComboBox(Vector2.Zero, comboBoxTexture, comboBoxTextureOver);

            Vector2 currentResolution = new Vector2(GameSettings.SavedSettings.ResolutionWidth, GameSettings.SavedSettings.ResolutionHeight);
            // A display ratio that is not a key falls back to the 1.3333334f table, which must
            // exist or the indexer throws. OnResolutionChanged uses the same lookup, so item names
            // match its keys.
            Dictionary<string, Vector2> availableResolutions = resolutions.ContainsKey(_aspectRatio) ? resolutions[_aspectRatio] : resolutions[1.3333334f];
            foreach (KeyValuePair<string, Vector2> item in availableResolutions)
            {
                UIListItem listItem = new UIListItem(Vector2.Zero, ScreenManager.MediumFont, item.Key);
                _resolutionSettings.Add(listItem);

                // Vector2 equality compares both components exactly, so only a saved width and
                // height listed in the table gets preselected.
                if (item.Value == currentResolution)
                {
                    _resolutionSettings.SelectedItem = listItem;                    
                }
            }

            _resolutionSettings.Color = Color.White;
            _resolutionSettings.HighlightColor = Color.Yellow;
            _resolutionSettings.ItemBackgroundHighlightColor = Color.Orange;
            _resolutionSettings.ItemBackgroundColor = new Color(104, 104, 104);
            _resolutionSettings.Padding = new Vector2(4,1.5f);
            // Like the sensitivity handler, attached only after the saved resolution has been
            // preselected.
            _resolutionSettings.OnItemSelected += OnResolutionChanged;

            // _uiManager comes from MenuScreen; these controls are updated, drawn and fed input
            // through it, separately from the menu entries.
            _uiManager.AddUIElement(_resolutionLabel);
            _uiManager.AddUIElement(_mouseSensitivityLabel);
            _uiManager.AddUIElement(_resolutionSettings);
            _uiManager.AddUIElement(_mouseSensitivity);
            _uiManager.AddUIElement(_bloomCheckbox);
            _uiManager.AddUIElement(_shadowCheckbox);

            UpdateUIPositions();
        }

        public override void GraphicsSettingsUpdated()
        {
            UpdateUIPositions();
            base.GraphicsSettingsUpdated();
        }
        
        /// <summary>
        /// Left-column items are placed so their right edge sits 10 px left of centre, all using
        /// the resolution box's width; checkboxes start 30 px right of centre. With centre
        /// (400,300) and width 150, the left items sit at x=240 and y=180, 200, 270, 290, and the
        /// checkboxes sit at (430,203) and (430,293). The checkboxes are 3 px below the combo
        /// boxes.
        /// </summary>
        private void UpdateUIPositions()
        {
            Vector2 screenCenter = ScreenPositions.ScreenCenter;

            _mouseSensitivityLabel.Position = new Vector2(screenCenter.X - _resolutionSettings.Width - 10, screenCenter.Y - 120);
            _mouseSensitivity.Position = new Vector2(screenCenter.X - _resolutionSettings.Width - 10, screenCenter.Y - 100);
            _resolutionLabel.Position = new Vector2(screenCenter.X - _resolutionSettings.Width - 10, screenCenter.Y - 30);
            _resolutionSettings.Position = new Vector2(screenCenter.X - _resolutionSettings.Width - 10, screenCenter.Y - 10);

            _bloomCheckbox.Position = new Vector2(screenCenter.X + 30, screenCenter.Y - 100 + 3);
            _shadowCheckbox.Position = new Vector2(screenCenter.X + 30, screenCenter.Y - 10 + 3);
        }

        /// <summary>
        /// Copies the box's current Checked state into the saved settings; it reaches disk only
        /// when GameSettings.Save runs, in OnCancel or after a resolution change.
        /// </summary>
        private void OnShadowsChanged(object sender, EventArgs e)
        {
            UICheckBox chk = (UICheckBox)sender;
            GameSettings.SavedSettings.ShadowMapping = chk.Checked;
        }

        private void OnBloomChanged(object sender, EventArgs e)
        {
            UICheckBox chk = (UICheckBox)sender;
            GameSettings.SavedSettings.Bloom = chk.Checked;
        }

        /// <summary>
        /// A selection index of -1 means no item is chosen and is ignored. Otherwise the item's
        /// text is looked up in _sensitivityOptions, whose keys built the list.
        /// </summary>
        private void OnSensitivityChanged(object sender, EventArgs e)
        {
            UIComboBox selector = sender as UIComboBox;

            if (selector.SelectedIndex == -1)
            {
                return;
            }

            GameSettings.SavedSettings.ControllerSensitivity = _sensitivityOptions[selector.SelectedItem.Message];
        }
        

        /// <summary>
        /// Ignores an empty selection, then maps the chosen label to a width and height using the
        /// same table lookup as the constructor. It saves and applies the new resolution
        /// immediately.
        /// </summary>
        private void OnResolutionChanged(object sender, EventArgs e)
        {
            UIComboBox selector = sender as UIComboBox;

            if (selector.SelectedIndex == -1)
            {
                return;
            }

            // A 1.25 display ratio is treated as 1.3333334f, and the field keeps that value for
            // the rest of the screen's life.
            if (_aspectRatio == 1.25f)
            {
                _aspectRatio = 1.3333334f;
            }

            Dictionary<string, Vector2> availableResolutions = GameSettings.Resolutions.ContainsKey(_aspectRatio) ? GameSettings.Resolutions[_aspectRatio] : GameSettings.Resolutions[1.3333334f];
            Vector2 resolution = availableResolutions[selector.SelectedItem.Message];
            GameSettings.SavedSettings.ResolutionWidth = (int)resolution.X;
            GameSettings.SavedSettings.ResolutionHeight = (int)resolution.Y;
            // Saved before the change is applied, so the new resolution persists even if applying
            // it fails.
            GameSettings.Save();
            GlasshouseEngine.ApplyResolutionChange();

            // BottomRightMargin is read after the resolution change, so the Return entry follows
            // the new screen edge.
            _returnEntry.Position = ScreenPositions.BottomRightMargin;
        }

        public override void Draw(GameTime gameTime, SpriteBatch batch)
        {
            _uiManager.Draw(gameTime, batch);
            base.Draw(gameTime, batch);
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // The controls fade with the screen's transition each frame.
            _uiManager.Alpha = TransitionAlpha;
            _uiManager.Update(gameTime);
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        public override void HandleInput(InputManager input)
        {
            // The controls get input first; MenuCancel then closes the screen before the base menu
            // handles input.
            _uiManager.HandleInput(input);

            if (input.MenuCancel)
            {
                OnCancel();
            }
			
            base.HandleInput(input);
        }
		
		private void OnExitSelected(object sender, EventArgs e)
		{ 
			OnCancel();
		}
		
		/// <summary>
		/// Saves first so pending checkbox and sensitivity changes are written, then defers to the
		/// menu's cancel handling.
		/// </summary>
		protected override void OnCancel()
        {
            GameSettings.Save();
            base.OnCancel();
        }
    }
}

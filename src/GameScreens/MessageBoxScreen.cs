/*
 * Shows a popup with a message, optional usage text and OK and Cancel entries over darkened
 * screens beneath it. LoadContent builds the controls with placeholder geometry. Draw re-measures
 * the text every frame, sizes the rounded background around it and places the two entries inside
 * it. OK raises Accepted; Cancel or the menu cancel input raises Cancelled, and each also exits
 * the screen. Left and right move the selection between entries with wrap-around.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GlasshouseEngine.Managers;
using System;
using GlasshouseEngine.UI.Controls;

namespace GlasshouseEngine.GameScreens
{
  /// <summary>
  /// A popup message box screen, used to display "are you sure?"
  /// confirmation messages.
  /// </summary>
  class MessageBoxScreen : MenuScreen
  {
    #region Fields

    private string _message;

    protected string _usageText;

    private UIRoundedRectangle _background;
    private UITextField _messageText;

    private MenuEntry _okEntry;
    private MenuEntry _cancelEntry;
    #endregion

    #region Events

    public event EventHandler<EventArgs> Accepted;
    public event EventHandler<EventArgs> Cancelled;

    #endregion

    #region Initialization

    public MessageBoxScreen(String message)
      : this(message, "")
    { }

    /// <summary>
    /// usageText must not be null, because Draw reads its Length and measures it; the one-argument
    /// constructor passes an empty string.
    /// </summary>
    public MessageBoxScreen(String message,String usageText)
      : base("")
    {
      Message = message;
      _usageText = usageText;
      IsPopup = true;
    }

    #endregion


    #region Properties

    public string Message
    {
      get { return _message; }
      set {_message = value; }
    }

    #endregion

    #region Load Content
    /// <summary>
    /// Creates the background, the message text and the OK and Cancel entries.
    /// </summary>
    public override void LoadContent()
    {
      // The empty rectangle and zero positions are placeholders; Draw sets the real geometry every
      // frame.
      _background = new UIRoundedRectangle(Rectangle.Empty, Color.Black);
      _messageText = new UITextField(Vector2.Zero,
        ScreenManager.MediumFont,
        Message);      

      _uiManager.AddUIElement(_background);
      _uiManager.AddUIElement(_messageText);

      _okEntry = new MenuEntry("OK", ScreenManager.MediumFont, 
        Vector2.Zero);
      _cancelEntry = new MenuEntry("Cancel", ScreenManager.MediumFont,
        Vector2.Zero);

      _okEntry.Selected += OnOKSelected;
      _cancelEntry.Selected += OnCancelSelected;

      // OK is added first, so it is index 0 and Cancel is index 1 for left and right selection.
      AddMenuEntry(_okEntry);
      AddMenuEntry(_cancelEntry);
    }

    private void OnCancelSelected(object sender, EventArgs e)
    {
      // Exits before raising the event, whereas the MenuCancel path in HandleInput raises
      // Cancelled first and exits afterwards.
      ExitScreen();
      if (Cancelled != null)
        Cancelled(this, EventArgs.Empty);
    }

    private void OnOKSelected(object sender, EventArgs e)
    {
      ExitScreen();
      if (Accepted != null)
        Accepted(this, EventArgs.Empty);
    }

    #endregion

    public override void HandleInput(InputManager input)
    {
      if (input.MenuCancel)
      {
        if (Cancelled != null)
          Cancelled(this, EventArgs.Empty);
        ExitScreen();
      }

      if (input.MenuLeft)
      {
        // Wraps around: with two entries, moving left from index 0 gives -1, which becomes 1.
        _selectedEntry--;

        if (_selectedEntry < 0)
          _selectedEntry = _menuEntries.Count - 1;
      }

      if (input.MenuRight)
      {
        _selectedEntry++;

        if (_selectedEntry >= _menuEntries.Count)
          _selectedEntry = 0;
      }

      if (input.MenuSelect)
      {
        OnSelectEntry(_selectedEntry);
      }

      _uiManager.HandleInput(input);

      HandleMouseHighlight(input);

    }

    public override void Update(GameTime gameTime,
                                bool otherScreenHasFocus,
                                bool coveredByOtherScreen)
    {
      _uiManager.Update(gameTime);
      base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
    }

    public override void Draw(GameTime gameTime, SpriteBatch batch)
    {
      // Darken down any other screens that were drawn beneath the popup.
      ScreenManager.FadeBackBufferToBlack(TransitionAlpha*2/3,batch);

      // Center the message text in the viewport.
      Viewport viewport = GlasshouseEngine.Device.Viewport;
      Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);

      // Width comes from whichever string has more characters, not the wider measured one. Height
      // is that string's height plus the usage text's height.
      Vector2 textSize = ScreenManager.MediumFont.MeasureString(Message.Length > _usageText.Length ? Message : _usageText);
      textSize.Y += ScreenManager.MediumFont.MeasureString(_usageText).Y;
      
      // Centres the text block: an 800x600 viewport with a 300x60 block puts it at (250, 270).
      Vector2 textPosition = (viewportSize - textSize) / 2f;

      _messageText.Position = textPosition;

      // The background includes a border somewhat larger than the text itself.
      const int hPad = 16;
      const int vPad = 8;

      // Pads 16 pixels left and right and 8 top and bottom, plus 35 extra pixels of height for the
      // entries. For the block at (250, 270) the rectangle is (234, 262, 332, 111).
      Rectangle backgroundRectangle = new Rectangle((int)textPosition.X - hPad,
                                                    (int)textPosition.Y - vPad,
                                                    (int)textSize.X + hPad * 2,
                                                    (int)textSize.Y + vPad * 2 + 35);

      // Fade the popup alpha during transitions.
      _background.Rect = backgroundRectangle;
      _background.Alpha = TransitionAlpha;
      _messageText.Alpha = TransitionAlpha;

      _uiManager.Draw(gameTime, batch);

      // Both entries sit 10 pixels below the background's vertical centre. OK is centred 40 pixels
      // left of its horizontal centre and Cancel 40 pixels right, so with the rectangle above OK
      // centres on x = 234 + 166 - 40 = 360.
      _okEntry.Position = new Vector2(backgroundRectangle.X +
        backgroundRectangle.Width / 2 -
        ScreenManager.MediumFont.MeasureString(_okEntry.Message).X / 2 -
        40 , backgroundRectangle.Y + backgroundRectangle.Height / 2 + 10);

      _cancelEntry.Position = new Vector2(backgroundRectangle.X +
        backgroundRectangle.Width / 2 -
        ScreenManager.MediumFont.MeasureString(_cancelEntry.Message).X / 2 + 40, 
        backgroundRectangle.Y + backgroundRectangle.Height / 2 + 10);

      // Base drawing runs only after this frame's entry positions are set.
      base.Draw(gameTime, batch);
    }
  }
}

/*
 * A drop-down list: a header button that, when pressed, shows a column of UIListItem entries below
 * it and shows the chosen entry on the header. Mouse down on the header expands the list and
 * enables the items. An item's mouse up selects it, raises OnItemSelected and collapses the list,
 * and a later left press not on an item also collapses it. The selection is kept as an index plus
 * a separate copy of the chosen item, drawn at the header. The items are also exposed as an IList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GlasshouseEngine.Managers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GlasshouseEngine.UI.Controls
{
    public class UIComboBox : UIButton, IList<UIListItem>
    {
        /// <summary>
        /// -1 means no selection. The SelectedIndex setter turns any out-of-range value into -1.
        /// </summary>
        private int _selectedIndex;

        private List<UIListItem> _items;
        private Texture2D _drawTexture;
        private bool _expanded;

        public event EventHandler<EventArgs> OnItemSelected;

        public UIComboBox(Vector2 position, Texture2D texture, Texture2D highlightTexture)
            : base(position, texture, highlightTexture)
        {
            _items = new List<UIListItem>();
            _padding = Vector2.Zero;
            _selectedIndex = -1;
            // Rect starts at the normal texture's size. Mouse over and mouse out later swap
            // between the highlight and normal textures.
            UpdateTexture(texture);
        }

        public UIComboBox(Vector2 position, Texture2D texture, Texture2D highlightTexture, SpriteFont font)
            : this(position, texture, highlightTexture)
        {
            _font = font;

        }

        private Color _highlightColor;
        /// <summary>
        /// This setter and the ones below push the value to every current item. Insert copies the
        /// same values onto items added later, so all items stay in step.
        /// </summary>
        public Color HighlightColor
        {
            get
            {
                return _highlightColor;
            }
            set
            {
                _highlightColor = value;

                foreach (UIListItem item in _items)
                {
                    item.HighlightColor = _highlightColor;
                }
            }
        }

        /// <summary>
        /// Hides the base Color so that setting it through the combo box also recolours the items.
        /// A set made through a base-class reference skips that step.
        /// </summary>
        public new Color Color
        {
            get
            {
                return base.Color;
            }
            set
            {
                base.Color = value;

                foreach (UIListItem item in _items)
                {
                    item.Color = this.Color;
                }
            }
        }

        private Color _itemBackgroundHighlightColor;
        public Color ItemBackgroundHighlightColor
        {
            get
            {
                return _itemBackgroundHighlightColor;
            }
            set
            {
                _itemBackgroundHighlightColor = value;

                foreach (UIListItem item in _items)
                {
                    item.BackgroundHighlightColor = _itemBackgroundHighlightColor;
                }
            }
        }

        private Color _itemBackgroundColor;
        public Color ItemBackgroundColor
        {
            get
            {
                return _itemBackgroundColor;
            }
            set
            {
                _itemBackgroundColor = value;

                foreach (UIListItem item in _items)
                {
                    item.BackgroundColor = _itemBackgroundColor;
                }
            }
        }



        private SpriteFont _font;
        public void SetFont(SpriteFont font)
        {
            _font = font;

            foreach (UIListItem item in _items)
            {
                item.Font = _font;
            }
        }

        public override void HandleInput(InputManager input)
        {
            // Items handle input before the header, so an item clicked this frame already reads
            // Pressed when the header's stage-click handler checks for it.
            foreach (UIListItem item in _items)
            {
                item.HandleInput(input);
            }

            base.HandleInput(input);
        }

        public override void Draw(GameTime gameTime, SpriteBatch batch)
        {
            // Drawing order: the header texture, then the open list, then the button texture in
            // Rect, and last the selected copy on top with the header's alpha.
            batch.Draw(_drawTexture, this.Position, this.Color);

            if (_expanded)
            {
                DrawExpandedMenu(gameTime, batch);
            }

            base.Draw(gameTime, batch);

            if (_selectedIndex != -1)
            {
                _selectedItem.Position = this.Position + this.Padding;
                _selectedItem.Alpha = Alpha;
                _selectedItem.Draw(gameTime, batch);
            }
        }

        public void Clear()
        {
            _items.Clear();
        }

        public bool Contains(UIListItem item)
        {
            return _items.Contains(item);
        }

        public void CopyTo(UIListItem[] array, int arrayIndex)
        {
            _items.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get { return _items.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        private Vector2 _padding;
        public Vector2 Padding
        {
            get
            {
                return _padding;
            }
            set
            {
                _padding = value;

                // The selected copy gets the full offset, while the items get only the horizontal
                // padding.
                if(_selectedItem != null)
                {
                    _selectedItem.Position = this.Position + this.Padding;
                }

                foreach (UIListItem item in _items)
                {
                    item.Padding = new Vector2(this.Padding.X, 0);
                }
            }
        }

        private UIListItem _selectedItem;
        public UIListItem SelectedItem
        {
            get
            {
                return _selectedItem;
            }
            set
            {
                // The value must not be null. It is disabled and appended if missing, then
                // SelectedIndex replaces _selectedItem with a new copy, so the getter afterwards
                // returns that copy rather than the item passed in.
                _selectedItem = value;
                _selectedItem.Enabled = false;

                if (!_items.Contains(_selectedItem))
                {
                    Add(_selectedItem);
                }

                SelectedIndex = _items.IndexOf(_selectedItem);
            }
        }

        public int SelectedIndex
        {
            get
            {
                return _selectedIndex;
            }
            set
            {
                _selectedIndex = value;
                
                // With three items, 0 to 2 select an item and build a copy at Position + Padding
                // carrying its font, text and colours. Values such as 5 or -2 give -1.
                if (_selectedIndex >= 0 && _selectedIndex < _items.Count)
                {
                    UIListItem selected = _items[_selectedIndex];
                    _selectedItem = new UIListItem(this.Position + this.Padding, selected.Font, selected.Message, selected.Color, selected.HighlightColor, selected.BackgroundHighlightColor, selected.BackgroundColor);
                }
                else
                {
                    _selectedIndex = -1;
                }
            }
        }

        public int IndexOf(UIListItem item)
        {
            return _items.IndexOf(item);
        }

        public void Add(UIListItem item)
        {
            // A new item accepts the mouse only if the list is already open.
            item.Enabled = _expanded;
            this.Insert(_items.Count, item);
        }

        public void Insert(int index, UIListItem item)
        {
            _items.Insert(index, item);
            item.OnMouseUp += new EventHandler<EventArgs>(HandleItemSelected);
            // Items span the header's width and keep their own height.
            item.BackgroundRect = new Rectangle(0, 0, this.Rect.Width, item.BackgroundRect.Height);
            item.BackgroundHighlightColor = this._itemBackgroundHighlightColor;
            item.BackgroundColor = this._itemBackgroundColor;
            item.HighlightColor = this._highlightColor;
            item.Color = this.Color;
            if (_font != null)
            {
                item.Font = _font;
            }
        }

        public bool Remove(UIListItem item)
        {
            return _items.Remove(item);
        }

        public void RemoveAt(int index)
        {
            _items.RemoveAt(index);
        }

        public UIListItem this[int index]
        {
            get
            {
                return _items[index];
            }
            // Unlike Insert, the indexer attaches only the handler and the width; it copies no
            // colours or font onto the new item.
            set
            {
                _items[index] = value;
                _items[index].OnMouseUp += new EventHandler<EventArgs>(HandleItemSelected);
                _items[index].BackgroundRect = new Rectangle(0, 0, this.Rect.Width, _items[index].BackgroundRect.Height);
            }
        }

        protected override void TriggerMouseOver()
        {
            UpdateTexture(_highlight);
            base.TriggerMouseOver();
        }

        protected override void TriggerMouseOut()
        {
            UpdateTexture(_texture);
            base.TriggerMouseOut();
        }

        /// <summary>
        /// The header toggles the list, and opening it subscribes HandleStageClicked. The base
        /// class raises the stage click before mouse down, so the press that opened the list does
        /// not close it at once.
        /// </summary>
        protected override void TriggerMouseDown()
        {
            if (!_expanded)
            {
                this.ExpandMenu();
                this.OnStageClicked += new EventHandler<EventArgs>(HandleStageClicked);
            }
            else
            {
                this.CollapseMenu();
            }
            base.TriggerMouseDown();
        }

        private void HandleStageClicked(object sender, EventArgs e)
        {
            // The handler removes itself on its first call, so each subscription runs once.
            this.OnStageClicked -= new EventHandler<EventArgs>(HandleStageClicked);

            foreach (UIListItem item in _items)
            {
                // A pressed item means the click landed on an entry, and that item's mouse up will
                // select it and collapse the list instead.
                if (item.Pressed)
                {
                    return;
                }
            }

            this.CollapseMenu();

            return;
        }

        private void HandleItemSelected(object sender, EventArgs e)
        {
            UIListItem item = (UIListItem)sender;

            // The sender is found by reference. The copy built here carries the font, text and two
            // colours, but not the background colours.
            for (int i = 0; i < _items.Count; i++)
            {
                if (item == _items[i])
                {
                    _selectedIndex = i;
                    _selectedItem = new UIListItem(this.Position + this.Padding, item.Font, item.Message, item.Color, item.HighlightColor);
                    if(OnItemSelected != null)
                    {
                        OnItemSelected(this, EventArgs.Empty);
                    }
                    break;
                }
            }

            // The list collapses even when the sender is not found.
            this.CollapseMenu();
        }

        private void UpdateTexture(Texture2D texture)
        {
            _drawTexture = texture;
            // Rect follows the texture's size at the current position, so the hit area changes
            // with the drawn texture.
            this.Rect = new Rectangle((int)this.Position.X, (int)this.Position.Y, _drawTexture.Width, _drawTexture.Height);
        }

        private void ExpandMenu()
        {
            _expanded = true;

            foreach (UIListItem item in _items)
            {
                item.Enabled = true;
            }
        }

        /// <summary>
        /// Collapsing disables every item and clears its highlight and press, so closed items
        /// ignore the mouse and redraw unhighlighted.
        /// </summary>
        private void CollapseMenu()
        {
            _expanded = false;

            foreach (UIListItem item in _items)
            {
                item.Enabled = false;
                item.Highlighted = false;
                item.Pressed = false;

                if (SelectedItem == item)
                {
                    SelectedIndex = _items.IndexOf(item);
                }
            }
        }

        private void DrawExpandedMenu(GameTime gameTime, SpriteBatch batch)
        {
            // Items stack under the header. A header at y 100 with a 30-high texture and items 20
            // high puts the items at 130, 150 and 170.
            float itemPosY = (Position.Y + _drawTexture.Height);
            foreach (UIListItem item in _items)
            {
                item.Position = new Vector2(this.Position.X, itemPosY);
                item.Draw(gameTime, batch);

                // because some items have transparency in the textures, we need to draw the combobox top most item again to prevent overlays
                batch.Draw(_drawTexture, Position, this.Color);

                itemPosY += item.Height;
            }
        }

        #region enumeration stuff
        public IEnumerator<UIListItem> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
        #endregion
    }
}

/*
 * A 2D menu whose layout (background, decorations, sounds, texture fonts, delay, start selection,
 * location and items) is read from an XML file when it is constructed. Items are kept in load
 * order, and the index _active ties together selection, drawing and actions. Open registers the
 * items for drawing and picks a first enabled item if none is chosen yet, and Close unregisters
 * them. Each frame, Updater reads the shared controller: A runs the active item's action, Up and
 * Down move the selection, Left and Right adjust sliders or option lists, and Back or B runs the
 * back action and shows the parent menu.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace ZalriRel
{
    /// <summary>
    /// One decoration from the XML: the texture asset name, the texture ContentLoader loads for it,
    /// and the position it is drawn at.
    /// </summary>
    class Menu2DDecoration
    {
        public string Asset;
        public Texture2D Texture;
        public Vector2 Position;
    }

    public class Menu2D : Drawable2DEntity
    {
        /// <summary>
        /// Items are keyed by their XML name and also reached by load order through ValueByIndex,
        /// which is how _active addresses them.
        /// </summary>
        private ZList<MenuItem2D> _items;
        public ZList<MenuItem2D> Items
        {
            get { return _items; }
        }

        /// <summary>
        /// Milliseconds since the last navigation step; input is only handled once this exceeds
        /// _delay (300 unless the config node sets it).
        /// </summary>
        private double _lastupdate = 0;
        /// <summary>
        /// Stays -1 until LoadMenu or Open makes an enabled item active.
        /// </summary>
        private int _active = -1;
        private int _delay = 300;

        private Texture2D _background;
        private string _bgasset;
        private List<Menu2DDecoration> _decorations;

        private ZList<TextureFont> _texturefonts;
        private ZList<string> _texturefontstrings;

        /// <summary>
        /// When true, Drawer skips both the background and the decorations.
        /// </summary>
        private bool _alpha;

        private string _parentname;
        /// <summary>
        /// Set to the controller-array index of the pad that pressed A, just before the item's
        /// action runs.
        /// </summary>
        public PlayerIndex ActionOwner;

        /// <summary>
        /// Each sound is a cue, bank and sound triple, and it is played only when all three
        /// attributes were present in the XML.
        /// </summary>
        private string _beepxact;
        private string _beepbank;
        private string _beepsound;
        private string _selectxact;
        private string _selectbank;
        private string _selectsound;

        public GameController Controller;
        /// <summary>
        /// Invoked on Back or B before the parent menu is shown; it is null unless the
        /// four-argument constructor supplies it.
        /// </summary>
        private MenuItemAction _backaction;

        public Menu2D(Engine game, string file, string parentname)
            : base(game, null)
        {
            _items = new ZList<MenuItem2D>();
            _decorations = new List<Menu2DDecoration>();
            
            _texturefonts = new ZList<TextureFont>();
            _texturefontstrings = new ZList<string>();
            
            _parentname = parentname;
            // LoadMenu runs before Controller is assigned, so nothing in loading may rely on
            // Controller.
            LoadMenu(new XMLContainer(file));
            
            Controller = this.Engine.Controls.AnyController;
            _backaction = null;
        }

        /// <summary>
        /// The three-argument constructor runs first and sets _backaction to null; only then is it
        /// overwritten here.
        /// </summary>
        public Menu2D(Engine game, string file, string parentname, MenuItemAction backaction) : this(game, file, parentname)
        {
            _backaction = backaction;
        }

        /// <summary>
        /// Textures are loaded only for assets that were named in the XML, so a decoration without
        /// a texture attribute keeps a null Texture.
        /// </summary>
        protected override void ContentLoader()
        {
            if (_bgasset != null)
                _background = this.Engine.Content.Load<Texture2D>(_bgasset);
            foreach (var item in _decorations)
            {
                if (item.Asset != null)
                {
                    item.Texture = this.Engine.Content.Load<Texture2D>(item.Asset);
                }
            }
            base.ContentLoader();
        }

        /// <summary>
        /// Each item is registered on the "alwaysontop" layer. The selection fallback only matters
        /// when LoadMenu chose nothing: for example, if the config names an item that is disabled,
        /// _active is still -1 and the first enabled item becomes active here.
        /// </summary>
        public void Open()
        {
            int i = 0;
            foreach (var item in _items)
            {
                this.Engine.RegisterDrawable2DEntity(item.Value, "alwaysontop", 3);
                if (item.Value.IsEnabled && _active < 0)
                {
                    _active = i;
                    item.Value.Active = true;
                }
                i++;
            }
        }

        /// <summary>
        /// Only the items are unregistered here; the texture fonts registered in LoadMenu are left
        /// as they are.
        /// </summary>
        public void Close()
        {
            foreach (var item in _items)
            {
                this.Engine.UnregisterDrawable2DEntity(item.Value);
            }
        }

        /// <summary>
        /// Child nodes are read in a fixed order. Each while loop depends on GetChild returning the
        /// next matching child, and null once none are left.
        /// </summary>
        private void LoadMenu(XMLContainer menunode)
        {
            // p is the item's position in load order; it is passed to each item and becomes
            // _active when that item is selected.
            int p = 0;
            bool activeset = false;
            string selectedname = null;
            // Running vertical position: it starts at the location's y, or 0, and each item adds
            // its rely. For example, a location y of 100 with rely values 0, 40 and 40 puts the
            // items at 100, 140 and 180.
            int y = 0;

            var bx = menunode.GetFirstChild("background");
            if (bx != null)
            {
                _alpha = bx.GetBooleanAttribute("alpha");
                _bgasset = bx.GetStringAttribute("texture");
            }

            XMLContainerNode dx;
            while ((dx = menunode.GetChild("decoration")) != null)
            {
                Menu2DDecoration d = new Menu2DDecoration();
                d.Asset = dx.GetStringAttribute("texture");
                d.Position = new Vector2(dx.GetFloatAttribute("x"), dx.GetFloatAttribute("y"));
                _decorations.Add(d);
            }

            var sx = menunode.GetFirstChild("sounds");
            if (sx != null)
            {
                var m = sx.GetFirstChild("move");
                if (m != null)
                {
                    _beepxact = m.GetStringAttribute("xact");
                    _beepbank = m.GetStringAttribute("bank");
                    _beepsound = m.GetStringAttribute("sound");
                }
                var s = sx.GetFirstChild("select");
                if (s != null)
                {
                    _selectxact = s.GetStringAttribute("xact");
                    _selectbank = s.GetStringAttribute("bank");
                    _selectsound = s.GetStringAttribute("sound");
                }
            }

            // Fonts must be loaded before the items, because text and select items look their font
            // up by name in _texturefonts.
            XMLContainerNode tx;
            while ((tx = menunode.GetChild("texturefont")) != null)
            {
                TextureFont fnd = new TextureFont(Engine, tx.GetStringAttribute("fontmap"));
                _texturefonts.Add(tx.GetStringAttribute("name"), fnd);
                Engine.RegisterDrawable2DEntity(fnd, "alwaysontop");
            }

            var cx = menunode.GetFirstChild("config");
            if (cx != null)
            {
                _delay = cx.GetIntegerAttribute("delay");
                selectedname = cx.GetStringAttribute("selected");
            }

            var px = menunode.GetFirstChild("location");
            if (px != null)
            {
                Location = new Vector2(px.GetIntegerAttribute("x"), px.GetIntegerAttribute("y"));
                y = px.GetIntegerAttribute("y");
            }
            XMLContainerNode ix;
            while ((ix = menunode.GetChild("item")) != null)
            {
                y += ix.GetIntegerAttribute("rely");
           
                // Movable and select items load their content right away, while text items do not.
                switch (ix.GetStringAttribute("mode"))
                {
                    case "text":
                        _items.Add(ix.GetStringAttribute("name")
                            , new MenuItem2DText(this.Engine, this, y
                                , ix.GetBooleanAttribute("enabled"), p, ix.GetStringAttribute("text"), _texturefonts[ix.GetStringAttribute("font")], ix.GetFloatAttribute("scale")));
                        break;
                    case "movablecontrol": {
                            MenuItem2DMovableControl i = new MenuItem2DMovableControl(
                                this.Engine, this, y, ix.GetBooleanAttribute("enabled")
                                , p, ix.GetStringAttribute("file")
                                , ix.GetIntegerAttribute("margin")
                                , ix.GetFloatAttribute("value"), ix.GetFloatAttribute("scale"));
                            _items.Add(ix.GetStringAttribute("name"), i);
                            i.LoadContent();
                        } break;
                    case "select": {
                            MenuItem2DSelect s = new MenuItem2DSelect(
                                this.Engine, this, y, ix.GetBooleanAttribute("enabled")
                                , p, ix.GetStringAttribute("options").Split(new char[]{'/'})
                                , ix.GetIntegerAttribute("initvalue"), _texturefonts[ix.GetStringAttribute("font")], ix.GetFloatAttribute("scale"));
                            _items.Add(ix.GetStringAttribute("name"), s);
                            s.LoadContent();
                        } break;
                }
                
                if (ix.GetBooleanAttribute("enabled"))
                {
                    // With no configured selected name, the first enabled item wins, because
                    // activeset then blocks the rest. With a name, only the enabled item of that
                    // name is made active.
                    if ((activeset == false && selectedname == null)
                        || selectedname == ix.GetStringAttribute("name"))
                    {
                        _active = p;
                        _items[ix.GetStringAttribute("name")].Active = true;
                        activeset = true;
                    }
                }
                p++;
            }
        }

        /// <summary>
        /// Clears the current item's Active flag, then scans forward at most Count steps, wrapping
        /// to 0, for the first enabled item. For example, with 4 items, _active at 3 and item 0
        /// disabled, b becomes 4 and wraps to 0, which is skipped, so item 1 is chosen. The last
        /// step of the scan reaches the current item again, so a lone enabled item stays selected,
        /// and if nothing is enabled _active is left unchanged.
        /// </summary>
        public void NextItem()
        {
            _items.ValueByIndex(_active).Active = false;
            int c = 0;
            int b = _active + 1;
            while (c < _items.Count)
            {
                if (b == _items.Count)
                    b = 0;
                if (_items.ValueByIndex(b).IsEnabled)
                {
                    _active = b;
                    break;
                }
                c++;
                b++;
            }
            UpdateActive();
        }

        /// <summary>
        /// Mirror of NextItem: it scans backwards and wraps from -1 to Count - 1.
        /// </summary>
        public void PrevItem()
        {
            _items.ValueByIndex(_active).Active = false;
            int c = 0;
            int b = _active - 1;
            while (c < _items.Count)
            {
                if (b < 0)
                    b = _items.Count - 1;
                if (_items.ValueByIndex(b).IsEnabled)
                {
                    _active = b;
                    break;
                }
                c++;
                b--;
            }
            UpdateActive();
        }

        /// <summary>
        /// Plays the move sound, pulls an out-of-range _active back into range (too high goes to 0,
        /// negative to the last item), then sets Active on the chosen item.
        /// </summary>
        private void UpdateActive()
        {
            if (_beepxact != null && _beepbank != null && _beepsound != null)
                Engine.PlaySound(_beepxact, _beepbank, _beepsound);
            if (_active > _items.Count - 1)
                _active = 0;
            else if (_active < 0)
                _active = _items.Count - 1;
            _items.ValueByIndex(_active).Active = true;
        }

        public void DoAction()
        {
            _items.ValueByIndex(_active).Action();
        }

        protected override void Updater(GameTime gameTime)
        {
            // Input is ignored while the game window is inactive, and _lastupdate does not advance
            // either.
            if (!this.Engine.IsActive)
                return;

            // With no enabled item the frame ends here, so neither navigation nor the A action can
            // run.
            bool en = false;
            foreach (var item in _items)
            {
                if (item.Value.IsEnabled)
                    en = true;
            }
            if (!en)
                return;

            // If the current item has become disabled since the last frame, the selection moves
            // back to the previous enabled item.
            if (!_items.ValueByIndex(_active).IsEnabled)
                PrevItem();

            // Entries 0 to 3 are pads one to four and entry 4 is the virtual pad; they are used
            // only to find out which pad pressed A.
            GameController[] controllers = new GameController[5] {
                GameControls.Get360PadState(PlayerIndex.One), GameControls.Get360PadState(PlayerIndex.Two)
                , GameControls.Get360PadState(PlayerIndex.Three), GameControls.Get360PadState(PlayerIndex.Four)
                , GameControls.GetVirtual360PadState() };
            Controller.StickLeftToPad();

            // Edge detection: A counts only when it is pressed now but was not pressed in the
            // previous state, so holding A fires once.
            if (Controller.A && (Controller.PrevState == null || (Controller.PrevState != null && !Controller.PrevState.A)))
            {
                if (_items.ValueByIndex(_active).Action != null)
                {
                    // The first entry in array order that reports A wins. If none does, nothing
                    // runs and _lastupdate still advances.
                    for (int i = 0; i < 5; i++)
                    {
                        if (controllers[i].A)
                        {
                            if (_selectxact != null && _selectbank != null && _selectsound != null)
                                Engine.PlaySound(_selectxact, _selectbank, _selectsound);
                            ActionOwner = (PlayerIndex)i;
                            DoAction();
                            return;
                        }
                    }
                }
            }

            // With the default delay of 300, holding Down moves one item roughly every 300 ms,
            // since each step resets _lastupdate to 0.
            if (_lastupdate > _delay && _items.Count > 0)
            {
                if (Controller.Up)
                {
                    _lastupdate = 0;
                    PrevItem();
                }
                else if (Controller.Down)
                {
                    _lastupdate = 0;
                    NextItem();
                }
                // A slider moves down by 0.1, clamped at 0, and its action runs. Setting
                // _lastupdate to 100 makes it repeat sooner, after about 200 ms with the default
                // delay. A select item instead steps back one option and waits the full delay.
                if (Controller.Left)
                {
                    if (_items.ValueByIndex(_active).Type == Menu2DItemType.MovableControl)
                    {
                        ((MenuItem2DMovableControl)_items.ValueByIndex(_active)).Value -= 0.1f;
                        if (((MenuItem2DMovableControl)_items.ValueByIndex(_active)).Value < 0)
                            ((MenuItem2DMovableControl)_items.ValueByIndex(_active)).Value = 0;
                        DoAction();
                        _lastupdate = 100;
                    }
                    else if (_items.ValueByIndex(_active) is MenuItem2DSelect)
                    {
                        ((MenuItem2DSelect)_items.ValueByIndex(_active)).Selected--;
                        _lastupdate = 0;
                    }
                }
                // Mirror of Left: a slider goes up by 0.1, clamped at 1, and a select item steps
                // forward one option.
                if (Controller.Right)
                {
                    if (_items.ValueByIndex(_active).Type == Menu2DItemType.MovableControl)
                    {
                        ((MenuItem2DMovableControl)_items.ValueByIndex(_active)).Value += 0.1f;
                        if (((MenuItem2DMovableControl)_items.ValueByIndex(_active)).Value > 1)
                            ((MenuItem2DMovableControl)_items.ValueByIndex(_active)).Value = 1;
                        ((MenuItem2DMovableControl)_items.ValueByIndex(_active)).Action();
                        _lastupdate = 100;
                    }
                    else if (_items.ValueByIndex(_active) is MenuItem2DSelect)
                    {
                        ((MenuItem2DSelect)_items.ValueByIndex(_active)).Selected++;
                        _lastupdate = 0;
                    }
                }
                // Back and B are edge-detected like A, but they sit inside the delay gate, so they
                // are ignored until _delay has passed.
                if ((Controller.Back && (Controller.PrevState == null || (Controller.PrevState != null && !Controller.PrevState.Back)))
                    || (Controller.B && (Controller.PrevState == null || (Controller.PrevState != null && !Controller.PrevState.B))))
                {
                    if (_backaction != null)
                        _backaction();
                    if (_parentname != null)
                        Engine.ShowMenu(_parentname);
                }
            }

            // Elapsed time is added only when the frame reaches this point; an early return after
            // an A action or with no enabled items skips it.
            _lastupdate += gameTime.ElapsedGameTime.TotalMilliseconds;

            base.Updater(gameTime);
        }

        /// <summary>
        /// Decorations are drawn only inside the background branch, so they do not appear when
        /// alpha is on or the background failed to load.
        /// </summary>
        protected override void Drawer(Camera2D cam)
        {
            if (!_alpha && _background != null)
            {
                cam.DrawTexture(_background, null, null, CameraDrawMode.Background);

                foreach (var item in _decorations)
                    cam.DrawTexture(item.Texture, null, item.Position, 1f, CameraDrawMode.Foreground);
            }
            base.Drawer(cam);
        }
    }
}

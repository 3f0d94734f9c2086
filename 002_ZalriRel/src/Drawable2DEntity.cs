/*
 * Gives a game object a set of named sprites, a position, rotation and scale, and draws the
 * selected sprite through a Camera2D. The constructor only stores the data-file name. LoadContent,
 * through ContentLoader, reads the drawable2ddata element, registers every sprite under its ID and
 * aliases, then picks the starting sprite. Each update advances the active sprites and a blink
 * effect that drives visibility. Draw, ForceDraw and DrawAt pick the camera layer from DrawMode.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace ZalriRel
{
    public class Drawable2DEntity : EngineComponent, IDrawable2D
    {
        /// <summary>
        /// Sprites keyed by ID and by alias; one Sprite object can sit under several keys, and the
        /// first key registered for a name keeps it.
        /// </summary>
        protected ZList<Sprite> Sprites;
        /// <summary>
        /// Key chosen in ContentLoader; the value "random" switches to a random pick among keys
        /// starting with RandomBasename.
        /// </summary>
        protected string DefaultSpriteKey;
        /// <summary>
        /// Prefix for the random pick; the empty default matches every key, since IndexOf of an
        /// empty string is 0.
        /// </summary>
        protected string RandomBasename;

        public Sprite CurrentSprite;
        public SpriteEffects DefaultEffects;
        public Vector2 Location;

        public float Rotation;
        public float Scale;
        public EntDrawMode DrawMode;


        private string _filename;


        public bool Visible { get { return _visible; } set { _visible = value; } }
        private bool _visible = true;

        /// <summary>
        /// While set, each update overwrites Visible with the blink state; it is dropped once it
        /// reports Dead.
        /// </summary>
        public BlinkSystem BlinkSystem;
        #region Properties

        public int Width { get { return (int)(CurrentSprite.Width * Scale); } }
        public int Height { get { return (int)(CurrentSprite.Height * Scale); } }
        /// <summary>
        /// Centred on Location and sized by the sprite's unscaled width and height, while Width and
        /// Height apply Scale; e.g. a 32x16 sprite at (100,50) gives (84,42,32,16).
        /// </summary>
        public Rectangle WorldRectangle { get { return new Rectangle((int)(Location.X - CurrentSprite.Width / 2), (int)(Location.Y - CurrentSprite.Height / 2), CurrentSprite.Width, CurrentSprite.Height); } }
        #endregion

        /// <summary>
        /// An entity without a data file, for subclasses that draw themselves.
        /// </summary>
        public Drawable2DEntity(Engine engine)
            : this(engine, null)
        {
        }

        /// <summary>
        /// Reads no file here; the name is kept until LoadContent, so the values below are defaults
        /// that LoadData may overwrite.
        /// </summary>
        public Drawable2DEntity(Engine engine, string filename)
            : base(engine)
        {
            Sprites = new ZList<Sprite>();
            RandomBasename = "";
            DefaultSpriteKey = "DEFAULT";
            DefaultEffects = SpriteEffects.None;
            Rotation = 0f;
            // Full size unless a config element in the data file says otherwise.
            Scale = 1f;

            _filename = filename;
        }


        protected override void ContentLoader()
        {
            // Entities built without a file keep whatever sprites subclasses added through
            // AddSprite, and the "DEFAULT" key.
            if (_filename != null)
            {
                XMLContainer drawabledata = new XMLContainer(_filename);
                XMLContainerNode drawabledataroot = drawabledata.GetChild("drawable2ddata");
                LoadData(drawabledataroot);
            }

            // Runs after LoadData because the config element can replace DefaultSpriteKey.
            if (DefaultSpriteKey == "random")
            {
                this.SetRandomSprite(this.RandomBasename);
            }
            else
            {
                // If the key is missing, SetCurrentSprite returns false and CurrentSprite stays as
                // it was, so with no earlier sprite Drawer draws nothing.
                this.SetCurrentSprite(DefaultSpriteKey, DefaultEffects);
            }
        }


        #region Drawable Methods

        public void Draw(Camera2D cam)
        {
            if (_visible)
                Drawer(cam);
        }

        /// <summary>
        /// Skips the Visible check, so it draws even while hidden or mid-blink.
        /// </summary>
        public void ForceDraw(Camera2D cam)
        {
            Drawer(cam);
        }

        protected virtual void Drawer(Camera2D cam)
        {
            if (this.CurrentSprite != null)
            {
                // A DrawMode value other than these three draws nothing.
                if (DrawMode == EntDrawMode.World)
                {
                    this.CurrentSprite.Draw(cam, Location, Rotation, Scale, CameraDrawMode.World);
                }
                else if (DrawMode == EntDrawMode.CameraForeground)
                {
                    this.CurrentSprite.Draw(cam, Location, Rotation, Scale, CameraDrawMode.Foreground);
                }
                else if (DrawMode == EntDrawMode.CameraBackground)
                {
                    this.CurrentSprite.Draw(cam, Location, Rotation, Scale, CameraDrawMode.Background);
                }
            }
        }

        /// <summary>
        /// Uses a scale of 1 rather than the Scale field, together with the entity's own Rotation.
        /// </summary>
        public virtual void DrawAt(Camera2D cam, Vector2 loc)
        {
            this.DrawAt(cam, loc, 1.0f);
        }

        public virtual void DrawAt(Camera2D cam, Vector2 loc, float scale)
        {
            if (this.CurrentSprite != null)
            {
                if (DrawMode == EntDrawMode.World)
                {
                    this.CurrentSprite.Draw(cam, loc, Rotation, scale, CameraDrawMode.World);
                }
                else if (DrawMode == EntDrawMode.CameraForeground)
                {
                    this.CurrentSprite.Draw(cam, loc, Rotation, scale, CameraDrawMode.Foreground);
                }
                else if (DrawMode == EntDrawMode.CameraBackground)
                {
                    this.CurrentSprite.Draw(cam, loc, Rotation, scale, CameraDrawMode.Background);
                }
            }
        }

        /// <summary>
        /// Overrides both Scale and Rotation for this call only; the entity's fields are not
        /// changed.
        /// </summary>
        public virtual void DrawAt(Camera2D cam, Vector2 loc, float scale, float rotation)
        {
            if (this.CurrentSprite != null)
            {
                if (DrawMode == EntDrawMode.World)
                {
                    this.CurrentSprite.Draw(cam, loc, rotation, scale, CameraDrawMode.World);
                }
                else if (DrawMode == EntDrawMode.CameraForeground)
                {
                    this.CurrentSprite.Draw(cam, loc, rotation, scale, CameraDrawMode.Foreground);
                }
                else if (DrawMode == EntDrawMode.CameraBackground)
                {
                    this.CurrentSprite.Draw(cam, loc, rotation, scale, CameraDrawMode.Background);
                }
            }
        }

        #endregion

        protected override void Updater(GameTime gameTime)
        {
            // Only the current sprite and Repeat-mode sprites advance; other sprites hold their
            // frame. A sprite under several keys advances once.
            List<Sprite> updated = new List<Sprite>();
            foreach (KeyValuePair<string, Sprite> kvp in Sprites)
            {
                if (((kvp.Value == this.CurrentSprite)
                    || (kvp.Value.Mode == SpriteMode.Repeat)) && !updated.Contains(kvp.Value))
                {
                    kvp.Value.Update(gameTime);
                    updated.Add(kvp.Value);
                }
            }

            // Visible is rewritten every update while a blink runs, so a value set through Visible
            // lasts only until the next update.
            if (this.BlinkSystem != null)
            {
                this.BlinkSystem.Update(gameTime);
                if (this.BlinkSystem.Dead)
                {
                    this._visible = true;
                    this.BlinkSystem = null;
                }
                else
                {
                    this._visible = BlinkSystem.Show;
                }
            }
            base.Updater(gameTime);
        }

        public void SetRandomSprite(string basename)
        {
            // Keys, not IDs, are matched, so a sprite also counts through any alias that starts
            // with the basename.
            ZList<Sprite> filteredsprites = Sprites.FilteredBy(basename);
            // With no matching key, Next(0) returns 0 and ValueByIndex gives null, leaving no
            // current sprite.
            CurrentSprite = filteredsprites.GetRandomValue(Engine.Rnd);

        }

        public bool SetCurrentSprite(string animation)
        {
            return SetCurrentSprite(animation, SpriteEffects.None);
        }

        public bool SetCurrentSprite(string animation, SpriteEffects effects)
        {
            try
            {
                // A missing key throws before CurrentSprite is assigned, so the previous sprite
                // stays current and false is returned.
                CurrentSprite = Sprites[animation];
                // Effects is set on the shared Sprite object, so it applies under every key that
                // maps to it.
                CurrentSprite.Effects = effects;

                // Once-mode sprites restart each time they are selected; other sprites keep their
                // frame.
                if (CurrentSprite.Mode == SpriteMode.Once)
                    this.CurrentSprite.Reset();

                return true;
            }
            catch (KeyNotFoundException)
            {
                return false;
            }
        }


        public void AddSprite(string id, Sprite sprite)
        {
            // Duplicate keys are ignored silently, so the first sprite registered for an ID or
            // alias keeps it.
            if (!Sprites.ContainsKey(id))
            {
                Sprites.Add(id, sprite);
            }
        }


        private void LoadData(XMLContainerNode drawabledata)
        {
            XMLContainerNode sourcenode;
            XMLContainerNode spritesnode;

            XMLContainerNode configdata = drawabledata.GetChild("config");
            if (configdata != null)
            {
                // A config element without defaultsprite sets the key to null, which the end of
                // this method replaces when sprites exist.
                DefaultSpriteKey = configdata.GetStringAttribute("defaultsprite");
                Scale = configdata.GetFloatAttribute("scale");
                if (Scale == 0f)
                    Scale = 1f;
            }

            XMLContainerNode locationdata = drawabledata.GetChild("location");
            if (locationdata != null)
                Location = new Vector2(
                    locationdata.GetIntegerAttribute("x"),
                    locationdata.GetIntegerAttribute("y"));

            // Repeated GetChild calls with the same name walk successive matches, so these loops
            // visit every source element and, within each, every sprite element, ending when
            // GetChild returns null.
            while ((sourcenode = drawabledata.GetChild("source")) != null)
            {
                while ((spritesnode = sourcenode.GetChild("sprite")) != null)
                {
                    // The texture comes from the enclosing source element's file attribute, shared
                    // by all of its sprites.
                    Sprite sprite = new Sprite(spritesnode, this.Content.Load<Texture2D>(sourcenode.GetStringAttribute("file")));
                    AddSprite(sprite.ID, sprite);
                    foreach (string alias in sprite.Aliases)
                        AddSprite(alias, sprite);
                }
            }

            // Uses the first entry in the dictionary's enumeration order; with no sprites the key
            // stays null.
            if ((DefaultSpriteKey == null) && (Sprites.Count > 0))
                DefaultSpriteKey = Sprites.ValueByIndex(0).ID;
        }

    }
}

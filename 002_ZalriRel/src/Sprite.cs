/*
 * Plays one animation read from an XML node: a name, a mode, a speed, aliases and a list of frame
 * rectangles cut from a shared texture. FrameTime is the speed divided by the rectangle count, so
 * the speed is the milliseconds for one pass through all frames. Update derives the current frame
 * from accumulated milliseconds, and Draw, Width and Height use that frame's rectangle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ZalriRel
{
    public class Sprite
    {
        public SpriteEffects Effects;
        public int Frame;
        public Texture2D Texture;
        public string Asset;

        public string ID;

        private float _speed;
        public float Speed
        {
            get
            {
                return _speed;
            }
            set
            {
                _speed = value;
                // Keeps FrameTime in step with the speed; with 400 and four rectangles, each frame
                // lasts 100.
                FrameTime = value / _rects.Length;
            }            
        }

        public SpriteMode Mode;

        public int Default;

        public int Width {
            get {
                return _rects[Frame].Width;
            }
        }

        public int Height {
            get
            {
                return _rects[Frame].Height;
            }
        }

        public List<string> Aliases;

        public SpriteGridMode GridMode; 

        public float FrameTime;
        public int InitFrame; 

        private Rectangle[] _rects;
        private float _timestamp;

        public Sprite(XMLContainerNode spritenode, Texture2D texture)
        {
            Aliases = new List<string>();
            this.Texture = texture;
            this._timestamp = 0;
            this.Effects = SpriteEffects.None;

            LoadData(spritenode);

            Frame = Default;
        }

        public void LoadData(XMLContainerNode spritenode)
        {
            List<Rectangle> rects = new List<Rectangle>();
            ID = spritenode.GetStringAttribute("name");

            XMLContainerNode c;            

            // Only once and repeat read a speed. A mode string matching no case leaves Mode at its
            // earlier value, which on a new sprite is the enum's default.
            switch(spritenode.GetStringAttribute("mode"))
            {
                case "static":
                    Mode = SpriteMode.Static;
                    break;
                case "once":
                    Mode = SpriteMode.Once;
                    _speed = spritenode.GetIntegerAttribute("speed");
                    break;
                case "repeat":
                    Mode = SpriteMode.Repeat;
                    _speed = spritenode.GetIntegerAttribute("speed");
                    break;

            }
            while((c = spritenode.GetChild("alias")) != null)
            {
                string a;
                 // Alias children without a name attribute are skipped.
                 if ((a = c.GetStringAttribute("name")) != null)
                    {
                        Aliases.Add(a);
                    }
            }

            
            while ((c = spritenode.GetChild("rectangle")) != null)
            {
                rects.Add(new Rectangle(c.GetIntegerAttribute("x"),c.GetIntegerAttribute("y"), c.GetIntegerAttribute("width"), c.GetIntegerAttribute("height") ));
            }
            // Frame indices used everywhere else run from 0 to one less than this array's length.
            this._rects = rects.ToArray();
            this.FrameTime = _speed/_rects.Length;
        }

        public Texture2D FrameToTexture2D(int nFrame)
        {
            // Copies the frame's pixels from the shared texture into a new texture of the frame's
            // size, which the caller then holds.
            Texture2D t2d = new Texture2D(Engine.Instance.GraphicsDevice, _rects[nFrame].Width, _rects[nFrame].Height);
            Color[] color = new Color[_rects[nFrame].Width * _rects[nFrame].Height];
            Rectangle r = _rects[nFrame];
            Texture.GetData<Color>(0, r, color, 0, color.Length);
            t2d.SetData<Color>(color);
            return t2d;
        }
        public Texture2D FrameToTexture2D()
        {
            return FrameToTexture2D(Frame);
        }

        public void Draw(Camera2D cam, Vector2 pos, float rotation, float scale, CameraDrawMode coordmode)
        {
            cam.DrawTexture(Texture, _rects[Frame], pos, scale, rotation, coordmode, Effects);
        }

        public void Reset()
        {
            Frame = 0;
        }

        public void RandomFrame(Random rnd)
        {
            // Next with the rectangle count gives any index from 0 to one less than that count.
            Frame = rnd.Next(_rects.Length);
        }
        
        public void Update(GameTime gameTime)
        {
            if (Mode != SpriteMode.Static)
            {
                // Without a positive FrameTime the frame is left as it is.
                if(this.FrameTime > 0)
                {
                    // Uses the time gathered before this update's time is added. Speed 400, four
                    // rectangles, InitFrame 0 and 250 ms gathered give frame 2.
                    this.Frame = InitFrame + (int)(this._timestamp / this.FrameTime);
                    // Past the last rectangle Repeat jumps back to frame 0 and restarts timing,
                    // ignoring InitFrame on the wrap, while Once stays on its last rectangle.
                    if (this.Frame >= _rects.Length && Mode == SpriteMode.Once)
                        this.Frame = _rects.Length - 1;
                    else if (this.Frame >= _rects.Length)
                    {
                        this.Frame = 0;
                        this._timestamp = 0;
                    }
                    else
                        this._timestamp += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                }
            }
        }
    }
}

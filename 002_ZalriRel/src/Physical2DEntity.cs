/*
 * Extends the drawable entity with a Farseer physics body and collision geometry built from the
 * physics element of the same data file. The constructor parses that element at once and hooks the
 * geometry's collision and separation events to overridable handlers, while sprites load later
 * through LoadContent. Drawing first copies the body's position and rotation into the entity, so
 * the sprite follows the simulation. Die starts a countdown, and Updater asks the Engine to kill
 * the entity once it drops below zero.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Dynamics;
using ZalriRel;

namespace ZalriRel
{
    public class Physical2DEntity : Drawable2DEntity
    {
        protected string Name;
        public bool Dying;
        public bool Dead;

        /// <summary>
        /// Countdown in milliseconds, reduced by each update's elapsed time whether or not the
        /// entity is dying.
        /// </summary>
        protected float TTD;

        protected PhysicalProperties2D _props;

        protected Body _body;
        protected Geom _geom;


        public Body PBody { get { return _body; } }
        public Geom PGeom { get { return _geom; } }

        #region Properties
        /// <summary>
        /// Hides the sprite-based Width and Height of the base class with the geometry size read
        /// from the geom element.
        /// </summary>
        public float Width { get { return _props.GeomWidth; } }
        public float Height { get { return _props.GeomHeight; } }

        /// <summary>
        /// Reads and writes the body directly, so it relies on a body element in the data file.
        /// </summary>
        public bool Static { get { return _body.IsStatic; } set { _body.IsStatic = value; } }
        #endregion

        public Physical2DEntity(Engine engine, string filename) : base(engine, filename)
        {
            Dying = false;
            Dead = false;

            _props = new PhysicalProperties2D();

            // The base constructor only stores the file name, so the physics element is read here,
            // earlier than the sprites.
            XMLContainer drawabledata = new XMLContainer(filename);
            XMLContainerNode physicsdata = drawabledata.GetChild("physics");
            LoadPhysics(physicsdata);

            if (_geom != null)
            {
                // Handlers are attached only when a geom element produced a geometry.
                _geom.OnCollision += new CollisionEventHandler(HandleCollision);
                _geom.OnSeparation += new SeparationEventHandler(HandleSeparation);
            }
        }

        /// <summary>
        /// Returns true for every contact; subclasses override it to react to collisions.
        /// </summary>
        protected virtual bool HandleCollision(Geom g1, Geom g2, ContactList contactList)
        {
            
            return true;
        }

        protected virtual void HandleSeparation(Geom g1, Geom g2)
        {

        }

        protected override void Drawer(Camera2D cam)
        {
            // Taking the pose from the body on every draw means Location and Rotation set
            // elsewhere are overwritten by the simulation.
            Location = _body.Position;
            Rotation = _body.Rotation;
            base.Drawer(cam);
        }

        public void MoveTo(Vector2 pos)
        {
            // Sets both so the body and the drawn position agree before the next draw.
            _body.Position = pos;
            Location = pos;
        }

        #region Physics Stuff

        public void LoadPhysics(XMLContainerNode physicsdata)
        {
            if (physicsdata != null)
            {
                // GetFirstChild is used, so each element is found regardless of order; missing
                // attributes read as 0, false or null.
                XMLContainerNode posdata = physicsdata.GetFirstChild("position");
                if (posdata != null)
                {
                    _props.Position = new Vector2(
                        posdata.GetFloatAttribute("x"),
                        posdata.GetFloatAttribute("y"));
                }
                XMLContainerNode bodydata = physicsdata.GetFirstChild("body");
                if (bodydata != null)
                {
                    _props.BodyType = bodydata.GetStringAttribute("type");
                    _props.BodyWidth = bodydata.GetIntegerAttribute("width");
                    _props.BodyHeight = bodydata.GetIntegerAttribute("height");
                    _props.BodyRadius = bodydata.GetIntegerAttribute("radius");
                    _props.IsStatic = bodydata.GetBooleanAttribute("static");
                    _props.Mass = bodydata.GetFloatAttribute("mass");
                    _props.IgnoreGravity = bodydata.GetBooleanAttribute("ignoregravity");
                
                    // Only "rect" and "circle" are matched; rectangles use width and height,
                    // circles use radius.
                    switch (_props.BodyType)
                    {
                        case "rect":
                          _body = BodyFactory.Instance.CreateRectangleBody(_props.BodyWidth, _props.BodyHeight, _props.Mass);
                          break;
                        case "circle":
                          _body = BodyFactory.Instance.CreateCircleBody(_props.BodyRadius, _props.Mass);
                          break;
                    }
                    _body.Position = _props.Position;
                    _body.IsStatic = _props.IsStatic;
                    _body.IgnoreGravity = _props.IgnoreGravity;
                }
                XMLContainerNode geomdata = physicsdata.GetFirstChild("geom");
                if (geomdata != null)
                {
                    _props.GeomType = geomdata.GetStringAttribute("type");
                    _props.GeomWidth = geomdata.GetIntegerAttribute("width");
                    _props.GeomHeight = geomdata.GetIntegerAttribute("height");
                    _props.GeomRadius = geomdata.GetIntegerAttribute("radius");
                    _props.GeomTag = geomdata.GetStringAttribute("name");
                    _props.Friction = geomdata.GetFloatAttribute("friction");
                    _props.Restitution = geomdata.GetFloatAttribute("restitution");

                    switch (_props.GeomType)
                    {
                        case "rect":
                            // Geometry is created against the body built above from the body
                            // element.
                            _geom = GeomFactory.Instance.CreateRectangleGeom(_body, _props.GeomWidth, _props.GeomHeight);
                            break;
                        case "circle":
                            _geom = GeomFactory.Instance.CreateCircleGeom(_body, _props.GeomRadius, 24);
                            break;
                    }
                    _geom.RestitutionCoefficient = _props.Restitution;
                    _geom.FrictionCoefficient = _props.Friction;
                    _geom.Tag = _props.GeomTag;
                }
            }
        }
        #endregion

        public void Suicide()
        {
            this.Engine.Kill(this);
        }

        public virtual void Die(float milliseconds)
        {
            Die("DYING", milliseconds);
        }

        public void Die(string animation, float milliseconds)
        {
            this.Dying = true;

            // If the animation key exists, the sprite's Speed value becomes the countdown instead
            // of the given milliseconds.
            bool success = SetCurrentSprite(animation);
            if (success)
                TTD = this.CurrentSprite.Speed;
            else
                TTD = milliseconds;

        }
        
        protected override void Updater(GameTime gameTime)
        {
            // Example: Die(100) with no matching sprite and 25 ms per update gives TTD 75, 50, 25,
            // 0, then -25; TTD is checked before subtracting, so the sixth update calls Kill.
            if (Dying && TTD < 0 )
            {
                // on arrête tout. on enleve l'obj
                this.Engine.Kill(this);
            }
            else
            {
                TTD -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            }

            // The base update still runs on the update that calls Kill.
            base.Updater(gameTime);
        }
    }
}

/*
 * Exercises the engine's 2D and 3D physics, its 3D camera, its post effects and its XACT audio,
 * each inside a test engine started per test. The 2D entities are built from small XML files
 * written to the working directory. Ball counts the collision and separation callbacks that the
 * simulator delivers. The post-effect tests draw a picture on the fullscreen camera with a
 * Painter, switch on one named effect, run a few frames and read back the rendered frame, sampling
 * its centre pixel. The mass-property test calls JigLibX directly and needs no engine.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using FarseerGames.FarseerPhysics.Collisions;
using ZalriRel;
using Xunit;

namespace PinkyVsBlocks.Tests
{
    /// <summary>The engine's physics, effects, models and audio, through its own classes.</summary>
    public class PhysicsAndMediaTests
    {
        /// <summary>A 2D entity that records its collisions and separations.</summary>
        class Ball : Physical2DEntity
        {
            /// <summary>
            /// Both counters are raised only by the overridden callbacks below, and the tests
            /// compare them after running frames.
            /// </summary>
            public int Collisions, Separations;
            public Ball(Engine engine, string file) : base(engine, file) { }
            /// <summary>
            /// Returning true lets the simulator resolve the contact, which is what later keeps the
            /// ball on the floor.
            /// </summary>
            protected override bool HandleCollision(Geom g1, Geom g2, ContactList contactList) { Collisions++; return true; }
            protected override void HandleSeparation(Geom g1, Geom g2) { Separations++; }
        }

        static string Entity(string name, string body)
        {
            // Builds an entity description with one 25 by 25 sprite cut from the blocks texture,
            // wrapped around the given physics fragment. The file goes to the current directory,
            // which the harness set to the test output folder. The name is returned so it can be
            // passed straight to the constructor.
            File.WriteAllText(name, "<e><drawable2ddata><config scale=\"1\"/><source file=\"Content/Textures/blocks\"><sprite name=\"DEFAULT\">" +
                "<rectangle x=\"0\" y=\"0\" width=\"25\" height=\"25\"/></sprite></source></drawable2ddata><physics>" + body + "</physics></e>");
            return name;
        }

        [Fact]
        public void TwoDimensionalBodiesFallTakeAOneStepForceFreezeAndCollide()
        {
            using (TestEngine engine = TestEngine.Run())
            {
                // A circle of radius 10 starts at (100, 0), above a static 200 by 20 floor centred
                // at (100, 200).
                Ball ball = new Ball(engine, Entity("ball.xml", "<position x=\"100\" y=\"0\"/><body type=\"circle\" radius=\"10\" mass=\"1\"/><geom type=\"circle\" radius=\"10\"/>"));
                Ball floor = new Ball(engine, Entity("floor.xml", "<position x=\"100\" y=\"200\"/><body type=\"rect\" width=\"200\" height=\"20\" mass=\"1\" static=\"true\"/><geom type=\"rect\" width=\"200\" height=\"20\"/>"));
                engine.RegisterPhysical2DEntity(ball);
                engine.RegisterPhysical2DEntity(floor);
                Harness.Frames(engine, 10);
                // Gravity alone has pushed the downward speed past 20 after ten frames.
                Assert.True(ball.PBody.LinearVelocity.Y > 20);

                // A force applied once changes the speed by force / mass over one step only.
                ball.PBody.LinearVelocity.Y = 0;
                // One step of a 600 force on a mass of 1 adds force / mass × step. At MonoGame's
                // default step of 1/60 s, that gives 600 / 1 / 60 = 10, inside the 8 to 11 range.
                ball.PBody.ApplyForce(new Vector2(600, 0));
                Harness.Frames(engine, 1);
                float vx = ball.PBody.LinearVelocity.X;
                Assert.InRange(vx, 8, 11);
                Harness.Frames(engine, 5);
                // Five more frames leave the X speed equal to three decimals, so the force was not
                // applied again.
                Assert.Equal(vx, ball.PBody.LinearVelocity.X, 3);

                // With the simulator disabled, the position must stay exactly the same across
                // frames. The simulator is switched back on before the collision part.
                engine.Physics.PhysicsSimulator2D.Enabled = false;
                Vector2 frozen = ball.PBody.Position;
                Harness.Frames(engine, 5);
                Assert.Equal(frozen, ball.PBody.Position);
                engine.Physics.PhysicsSimulator2D.Enabled = true;

                // The ball's fall ends on the floor. The floor's own handler also runs, exactly
                // once, for the same contact.
                Assert.True(Harness.Until(engine, () => ball.Collisions > 0, 200));
                Assert.Equal(1, floor.Collisions);
                // The ball rests on the floor instead of falling through it.
                Harness.Frames(engine, 20);
                // The floor's top is at 200 - 10 = 190, so a ball of radius 10 rests with its
                // centre near 180. The range allows a little sinking or bounce.
                Assert.InRange(ball.PBody.Position.Y, 175, 182);
                // Lifting the ball back to y 0 breaks the contact, and exactly one separation must
                // follow within two frames.
                ball.MoveTo(new Vector2(100, 0));
                Harness.Frames(engine, 2);
                Assert.Equal(1, ball.Separations);
            }
        }

        [Fact]
        public void TheSimulatorViewDrawsTheGeoms()
        {
            using (TestEngine engine = TestEngine.Run())
            {
                // A static 100 by 100 block centred at (300, 300), so its edges run along 250 and
                // 350.
                Ball block = new Ball(engine, Entity("block.xml", "<position x=\"300\" y=\"300\"/><body type=\"rect\" width=\"100\" height=\"100\" mass=\"1\" static=\"true\"/><geom type=\"rect\" width=\"100\" height=\"100\"/>"));
                engine.RegisterPhysical2DEntity(block);
                // The simulator view draws the geom outlines. (300, 250) lies on the top edge and
                // (250, 300) on the left edge, and both must come out black.
                engine.SimulatorView2D = true;
                engine.SimulatorView2DDebugStr = "debug";
                Harness.Frames(engine, 2);
                Assert.Equal(Color.Black, engine.Pixel(300, 250));
                Assert.Equal(Color.Black, engine.Pixel(250, 300));
            }
        }

        [Fact]
        public void ABoxAndASphereFallAndComeToRestOnAPlane()
        {
            using (TestEngine engine = TestEngine.Run())
            {
                // The plane sits at height 0. The 2-unit box starts at y 6 and the sphere of
                // radius 1 at y 8, five units to the side so they do not meet.
                engine.RegisterPhysical3DEntity(new PlaneObject(engine, null, 0));
                BoxObject box = new BoxObject(engine, null, new Vector3(2, 2, 2), Matrix.Identity, new Vector3(0, 6, 0));
                SphereObject sphere = new SphereObject(engine, null, 1, Matrix.Identity, new Vector3(5, 8, 0));
                engine.RegisterPhysical3DEntity(box);
                engine.RegisterPhysical3DEntity(sphere);
                Harness.Frames(engine, 20);
                // After twenty frames both bodies have dropped by more than half a unit.
                Assert.True(box.PBody.Position.Y < 5.5f && sphere.PBody.Position.Y < 7.5f);
                Harness.Frames(engine, 200);
                // A resting body's centre sits half its height above the plane: 2 / 2 = 1 for the
                // box and the radius 1 for the sphere, each within 0.1.
                Assert.InRange(box.PBody.Position.Y, 0.9f, 1.1f);
                Assert.InRange(sphere.PBody.Position.Y, 0.9f, 1.1f);
                Vector3 rest = box.PBody.Position;
                Harness.Frames(engine, 20);
                // Twenty more frames move the box less than 0.02, so it has settled rather than
                // sliding or bouncing.
                Assert.InRange(Vector3.Distance(rest, box.PBody.Position), 0, 0.02f);
            }
        }

        [Fact]
        public void MassPropertiesComeFromThePrimitives()
        {
            JigLibX.Collision.CollisionSkin skin = new JigLibX.Collision.CollisionSkin(null);
            // The corner at (-1, -0.5, -0.5) and the sides (2, 1, 1) centre the box on the origin,
            // which is why the centre of mass is zero.
            skin.AddPrimitive(new JigLibX.Geometry.Box(new Vector3(-1, -0.5f, -0.5f), Matrix.Identity, new Vector3(2, 1, 1)), new JigLibX.Collision.MaterialProperties(0.5f, 0.5f, 0.5f));
            float mass;
            Vector3 com;
            Matrix it, itCom;
            // A solid box at density 3 gives mass 3 × 2 × 1 × 1 = 6.
            skin.GetMassProperties(new JigLibX.Geometry.PrimitiveProperties(JigLibX.Geometry.PrimitiveProperties.MassDistributionEnum.Solid, JigLibX.Geometry.PrimitiveProperties.MassTypeEnum.Density, 3), out mass, out com, out it, out itCom);
            Assert.Equal(6, mass, 3);
            Assert.Equal(Vector3.Zero, com);
            // A solid box's inertia about its centre is m(a² + b²) / 12 over the two other sides.
            // About x the sides are 1 and 1, so 6 × 2 / 12 = 1. About y they are 2 and 1, so 6 × 5
            // / 12 = 2.5.
            Assert.Equal(6 * (1 + 1) / 12f, itCom.M11, 3);
            Assert.Equal(6 * (4 + 1) / 12f, itCom.M22, 3);
        }

        [Fact]
        public void A3DEntityBuiltOnAModelStartsUpright()
        {
            using (TestEngine engine = TestEngine.Run())
            {
                Drawable3DEntity entity = new Drawable3DEntity(engine, new Model3D("Content/Models/cube"));
                Assert.Equal(Matrix.Identity, entity.Orientation);
                // The scale is read from the private p_scale field, and a new entity starts at
                // unit scale.
                Assert.Equal(Vector3.One, Harness.Field(entity, "p_scale"));
            }
        }

        [Fact]
        public void TheCameraTurnsToItsTargetMovesWithTheKeysAndFollowsAnEntity()
        {
            using (TestEngine engine = TestEngine.Run())
            {
                Camera3D cam = engine.Cameras3D["main"];
                cam.Position = Vector3.Zero;
                cam.Target = new Vector3(10, 0, 0);
                // Aiming from the origin at (10, 0, 0) turns the camera's forward vector onto +X,
                // within 0.001.
                Assert.True(Vector3.Distance(cam.Rotation.Forward, Vector3.UnitX) < 0.001f);
                cam.EnableMouseInput = false;
                // With mouse input off, only the held W key moves the camera. Ten frames of W
                // carry it more than one unit along its forward axis, +X.
                cam.EnableKeyboardInput = true;
                Harness.Hold(Keys.W);
                Harness.Frames(engine, 10);
                Harness.Release();
                Assert.True(cam.Position.X > 1);
                Drawable3DEntity ent = new Drawable3DEntity(engine, (Model3D)null);
                // Follow mode places the camera Distance along Positioning from the entity. Here
                // that is 5 × (0, 0, 1) from the entity's position, which lands at (0, 0, 5).
                cam.FollowModeData = new Camera3DFollowOptions { Ent = ent, Positioning = Vector3.UnitZ, Distance = 5 };
                Harness.Frames(engine, 2);
                Assert.Equal(new Vector3(0, 0, 5), cam.Position);
            }
        }

        static Color[] WithEffect(TestEngine engine, Texture2D picture, string effect)
        {
            // Registers a Painter for the picture on layer 3 of the fullscreen camera and
            // optionally enables one named effect, where null gives an unaffected baseline. It
            // then runs three frames and returns the frame's pixels. Callers index 360 × 1280 +
            // 640, the centre of a 1280 by 720 frame stored row by row.
            Camera2D cam = engine.Cameras2D["fullscreen"];
            engine.RegisterDrawable2DEntity(new Painter(engine, picture), "fullscreen", 3);
            if (effect != null)
                cam.PostEffects.Effects[effect].Enable = true;
            Harness.Frames(engine, 3);
            return engine.Frame();
        }

        [Fact]
        public void BlackAndWhiteGreysTheFrame()
        {
            using (TestEngine engine = TestEngine.Run())
            {
                // Pure red comes out as one grey value in all three channels. The 70 to 82 range
                // brackets about 0.3 × 255 ≈ 76.
                Color c = WithEffect(engine, engine.Flat(new Color(255, 0, 0)), "BlackAndWhite")[360 * 1280 + 640];
                Assert.InRange(c.R, 70, 82);
                Assert.Equal(c.R, c.G);
                Assert.Equal(c.R, c.B);
            }
        }

        [Fact]
        public void CartoonPosterisesTheFrame()
        {
            using (TestEngine engine = TestEngine.Run())
            {
                // A flat grey of 100 is posterised up to a level between 125 and 130.
                Color c = WithEffect(engine, engine.Flat(new Color(100, 100, 100)), "Cartoon")[360 * 1280 + 640];
                Assert.InRange(c.R, 125, 130);
            }
        }

        [Fact]
        public void BloomBrightensTheBrightParts()
        {
            using (TestEngine engine = TestEngine.Run())
            {
                // A flat grey of 200 counts as bright and is pushed above 215.
                Color c = WithEffect(engine, engine.Flat(new Color(200, 200, 200)), "Bloom")[360 * 1280 + 640];
                Assert.True(c.R > 215);
            }
        }

        static Texture2D Stripes(TestEngine engine)
        {
            Texture2D texture = new Texture2D(engine.GraphicsDevice, 64, 64);
            // The column i % 64, divided by 4, alternates between even and odd. That gives
            // vertical stripes four pixels wide, white and black in turn.
            texture.SetData(Enumerable.Range(0, 64 * 64).Select(i => (i % 64 / 4) % 2 == 0 ? Color.White : Color.Black).ToArray());
            return texture;
        }

        [Fact]
        public void WiggleAndRadiantBlurMoveThePicture()
        {
            // Each effect gets its own engine, so the baseline frame and the effect frame are
            // drawn without any leftover from the other effect.
            foreach (string effect in new[] { "Wiggle", "RadiantBlur" })
                using (TestEngine engine = TestEngine.Run())
                {
                    Color[] plain = WithEffect(engine, Stripes(engine), null);
                    Color[] moved = WithEffect(engine, Stripes(engine), effect);
                    // More than 10000 pixels must differ between the baseline and the effect
                    // frame. The effect name is the failure message.
                    Assert.True(plain.Zip(moved, (a, b) => a != b).Count(d => d) > 10000, effect);
                }
        }

        [Fact]
        public void EdgeDetectKeepsAFrameWithoutEdgesInItsNormalDepthMap()
        {
            using (TestEngine engine = TestEngine.Run())
            {
                // A flat blue picture has no edges, so the centre pixel must stay exactly the same
                // blue.
                Color c = WithEffect(engine, engine.Flat(new Color(0, 0, 255)), "EdgeDetect")[360 * 1280 + 640];
                Assert.Equal(new Color(0, 0, 255), c);
            }
        }

        [Fact]
        public void TheDeathFadeDarkensTheViewAndBringsItBack()
        {
            using (TestEngine engine = TestEngine.Run())
            {
                // Draws white with no effect first, so that any darkening comes from the fade
                // alone.
                WithEffect(engine, engine.Flat(Color.White), null);
                FadeEffect fade = (FadeEffect)engine.Cameras2D["fullscreen"].PostEffects.Effects["Fade"];
                fade.Mode = FadeMode.PingPong;
                fade.SetFadeTime(1);
                fade.Enable = true;
                // The ping-pong fade darkens and then brightens again. After 54 frames the centre
                // is nearly black, 30 frames later it is partway back, and once the fade clears
                // its own Enable the frame is plain white.
                Harness.Frames(engine, 54);
                Assert.True(engine.Pixel(640, 360).R < 40);
                Harness.Frames(engine, 30);
                Assert.InRange(engine.Pixel(640, 360).R, 60, 200);
                Harness.Until(engine, () => !fade.Enable, 60);
                Harness.Frames(engine, 2);
                Assert.Equal(Color.White, engine.Pixel(640, 360));
            }
        }

        [Fact]
        public void ANamedCuePlaysStopsAndPlaysAgain()
        {
            using (TestEngine engine = TestEngine.Run())
            {
                // Loads the XACT project described by audio.xml under the key "xact", which every
                // later sound call names.
                engine.LoadXACT("xact", "audio.xml");
                engine.PlaySound("xact", "sb1", "gametheme", "theme");
                Harness.Frames(engine, 2);
                // Reaches the project's private list of named cues to check the playing state of
                // the "theme" cue directly.
                object xact = ((System.Collections.IDictionary)Harness.Field(engine, "_xacts"))["xact"];
                var playing = (ZList<Microsoft.Xna.Framework.Audio.Cue>)Harness.Field(xact, "_playing");
                Microsoft.Xna.Framework.Audio.Cue theme = playing["theme"];
                Assert.True(theme.IsPlaying);
                // Stopping a named cue also removes its name from the list. That lets the same
                // name start a new cue below.
                engine.StopSound("xact", "theme");
                Harness.Frames(engine, 2);
                Assert.False(theme.IsPlaying);
                Assert.False(playing.ContainsKey("theme"));
                engine.PlaySound("xact", "sb1", "gametheme", "theme");
                Harness.Frames(engine, 2);
                Assert.True(playing["theme"].IsPlaying);
                // Each of these one-shot cues must start without a name and without throwing.
                foreach (string cue in new[] { "block", "line", "gate", "teleport", "boing", "splash" })
                    engine.PlaySound("xact", "sb1", cue);
                // A category volume set on the project reads back unchanged.
                engine.SetVolume("xact", "Default", 0.3f);
                Assert.Equal(0.3f, engine.GetVolume("xact", "Default"));
            }
        }
    }
}

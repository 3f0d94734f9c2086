/*
 * Drives the engine's jobs from outside, mostly by starting a TestEngine with TestEngine.Run
 * inside a using block and stepping it with Harness.Frame or Harness.Frames. Engine.Instance
 * allows one running engine, so each test disposes its engine before the next test can start one.
 * Some tests read or set private fields through Harness.Field and Harness.SetField, and press keys
 * through Harness.Hold, Release and Press. Gamer.SignedInGamers is static, so the tests that sign
 * a gamer in sign them out again in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using ZalriRel;
using Xunit;

namespace PinkyVsBlocks.Tests
{
    /// <summary>The engine's jobs as a caller of the library uses them.</summary>
    public class EngineJobTests
    {
        [Fact]
        public void TheEngineReadsItsSettingsAndAllowsOneInstance()
        {
            using (TestEngine engine = TestEngine.Run())
            {
                Assert.Same(engine, Engine.Instance);
                Assert.Equal(1280, engine.PrefResolution.Width);
                Assert.Equal(new Vector2(1, 1), engine.GameScale);
                // Engine.NumberFormatProvider reads a comma as the decimal separator, so "0,5"
                // gives 0.5.
                Assert.Equal(0.5, Convert.ToDouble("0,5", Engine.NumberFormatProvider));
                // While an engine runs, creating a second one must throw.
                Assert.Throws<InvalidOperationException>(() => new TestEngine());
            }
        }

        [Fact]
        public void ANewSceneLoadsAfterAFrameAndKeepsTheAudioUnlessAllIsCleared()
        {
            using (TestEngine engine = TestEngine.Run())
            {
                // The audio loaded under the name "xact" is used by the PlaySound calls below.
                engine.LoadXACT("xact", "audio.xml");
                bool loaded = false;
                // LoadNewContent only queues the loader: it has not run on return and must have
                // run within two frames.
                engine.LoadNewContent(Engine.LoadingScreenMode.Show, () => loaded = true, EngineClearMode.FullClear);
                Assert.False(loaded);
                Harness.Frames(engine, 2);
                Assert.True(loaded);
                // After a FullClear the sound still plays, so the audio was kept.
                engine.PlaySound("xact", "sb1", "block");
                engine.LoadNewContent(Engine.LoadingScreenMode.Hide, () => { }, EngineClearMode.ClearAll);
                // After a ClearAll the same lookup throws KeyNotFoundException, so the audio is
                // gone.
                Assert.Throws<KeyNotFoundException>(() => engine.PlaySound("xact", "sb1", "block"));
            }
        }

        [Fact]
        public void ALoaderThatAsksForOtherContentHandsOnToIt()
        {
            using (TestEngine engine = TestEngine.Run())
            {
                // The first loader queues a second one and then throws a KeyNotFoundException. The
                // four frames must neither let that exception out nor run the first loader again,
                // and the second loader must run after the first.
                string ran = "";
                engine.LoadNewContent(Engine.LoadingScreenMode.Hide, () =>
                {
                    ran += "first ";
                    engine.LoadNewContent(Engine.LoadingScreenMode.Hide, () => ran += "second", EngineClearMode.FullClear);
                    throw new KeyNotFoundException("the camera the clear removed");
                }, EngineClearMode.FullClear);
                Harness.Frames(engine, 4);
                Assert.Equal("first second", ran);
            }
        }

        [Fact]
        public void AComponentRemovedAndAddedAgainInOneFrameStays()
        {
            using (TestEngine engine = TestEngine.Run())
            {
                // The painter draws a full red texture and is added once, and the next frame takes
                // it in.
                Painter painter = new Painter(engine, engine.Flat(Color.Red));
                engine.EngineComponents.Add(painter);
                Harness.Frame(engine);
                engine.EngineComponents.Remove(painter);
                engine.EngineComponents.Add(painter);
                Harness.Frame(engine);
                // Removing the painter and adding it again before the next frame must leave it in
                // the engine's private _safedlist.
                Assert.Contains(painter, (IEnumerable<EngineComponent>)Harness.Field(engine.EngineComponents, "_safedlist"));
            }
        }

        [Fact]
        public void TheResolutionScalesTheCameras()
        {
            using (TestEngine engine = TestEngine.Run())
            {
                engine.SetResolution(new IntegralSize(640, 360));
                // Half the preferred 1280 by 720 gives a game scale of 0.5 on both axes.
                Assert.Equal(new Vector2(0.5f, 0.5f), engine.GameScale);
            }
        }

        /// <summary>
        /// Moves the camera's glide start back to the given number of milliseconds before now and
        /// runs one frame, so that frame sees the glide that far along. For example, 200000 of a
        /// 400000 glide lands halfway.
        /// </summary>
        static void GlideAt(TestEngine engine, Camera2D cam, double milliseconds)
        {
            Harness.SetField(cam, "_startfocustime", new TimeSpan(DateTime.Now.Ticks).TotalMilliseconds - milliseconds);
            Harness.Frame(engine);
        }

        [Fact]
        public void ALerpFocusGlidesToItsTargetInTheGivenMilliseconds()
        {
            using (TestEngine engine = TestEngine.Run())
            {
                Camera2D cam = engine.Cameras2D["fullscreen"];
                Vector2 start = cam.Focus;
                // A glide of 200 pixels to the right, lasting 400000 milliseconds.
                cam.LookAt(start + new Vector2(200, 0), CameraFocusMode.Lerp, CameraZoomFX.None, 400000);
                // The glide runs on the wall clock: its start is set back so that the next frame
                // falls at a known time of it, however long the machine takes.
                GlideAt(engine, cam, 200000);
                // Halfway in time, the centre must have moved more than 20 but less than 190 of
                // the 200 pixels.
                Assert.InRange(cam.Source.Center.X - start.X, 20, 190);
                // Asking again for the same target goes on with the running glide.
                cam.LookAt(start + new Vector2(200, 0), CameraFocusMode.Lerp, CameraZoomFX.None, 400000);
                Harness.Frame(engine);
                Assert.InRange(cam.Source.Center.X - start.X, 20, 190);
                // At 399000 of 400000 milliseconds, the centre must be within 5 pixels of the full
                // 200.
                GlideAt(engine, cam, 399000);
                Assert.InRange(cam.Source.Center.X - start.X, 195, 205);
                // An immediate look ends a running glide.
                cam.LookAt(start, CameraFocusMode.Lerp, CameraZoomFX.None, 400000);
                // The lerp just started back towards the start is cut off by this immediate look
                // 500 pixels to the right, and after one frame the focus must be within 1 of it.
                cam.LookAt(start + new Vector2(500, 0), CameraFocusMode.Inmediate, CameraZoomFX.None, 0);
                Harness.Frame(engine);
                Assert.Equal(start.X + 500, cam.Focus.X, 1f);
            }
        }

        [Fact]
        public void AStretchedCameraKeepsItsViewAndTranslatesThroughTheStretch()
        {
            using (TestEngine engine = TestEngine.Run())
            {
                Camera2D cam = new Camera2D(engine, "half", new Rectangle(0, 0, 640, 360), new Rectangle(0, 0, 1280, 720));
                engine.AddCamera2D("half", cam, 7);
                // World coordinates reach the screen at half scale and come back doubled: (640,
                // 360) gives (320, 180), and the rectangle at (100, 100) sized 200 gives one at
                // (50, 50) sized 100.
                Assert.Equal(new Vector2(320, 180), cam.TranslateWorldPointToScreen(new Vector2(640, 360)));
                Assert.Equal(new Vector2(640, 360), cam.TranslateScreenPointToWorld(new Point(320, 180)));
                Assert.Equal(new Rectangle(50, 50, 100, 100), cam.TranslateWorldRectToScreen(new Rectangle(100, 100, 200, 200)));
                cam.LookAt(cam.Focus + new Vector2(200, 0), CameraFocusMode.Lerp, CameraZoomFX.None, 400000);
                GlideAt(engine, cam, 200000);
                // In the middle of a glide the source keeps its 1280 by 720 size: the glide moves
                // the view without rescaling it.
                Assert.Equal(new Point(1280, 720), cam.Source.Size);
            }
        }

        [Fact]
        public void EntitiesReadTheirSpritesFromXml()
        {
            using (TestEngine engine = TestEngine.Run())
            {
                Drawable2DEntity pinky = new Drawable2DEntity(engine, "Ents/pinky.xml");
                engine.RegisterDrawable2DEntity(pinky);
                // pinky.xml gives a 20 by 24 entity, and it defines a MOVING sprite but no FLYING
                // one, so the second call returns false.
                Assert.Equal(20, pinky.Width);
                Assert.Equal(24, pinky.Height);
                Assert.True(pinky.SetCurrentSprite("MOVING"));
                Assert.False(pinky.SetCurrentSprite("FLYING"));
            }
        }

        [Fact]
        public void ASpriteUnderAnAliasPlaysOnceAtItsOwnSpeed()
        {
            using (TestEngine engine = TestEngine.Run())
            {
                // Three 20 by 24 frames, side by side at x = 0, 20 and 40.
                string frames = string.Concat(new[] { 0, 20, 40 }.Select(x => "<rectangle x=\"" + x + "\" y=\"0\" width=\"20\" height=\"24\"/>"));
                // The entity has one sprite, DEFAULT, played once at speed 3000 and also known as
                // WAVE, and it has no config element.
                File.WriteAllText("Ents/once.xml", "<entity><drawable2ddata><source file=\"Content/Textures/pinky\"><sprite name=\"DEFAULT\" mode=\"once\" speed=\"3000\"><alias name=\"WAVE\"/>" + frames + "</sprite></source></drawable2ddata></entity>");
                Drawable2DEntity wave = new Drawable2DEntity(engine, "Ents/once.xml");
                engine.RegisterDrawable2DEntity(wave);
                // Without a config element the entity keeps its full size.
                Assert.Equal(20, wave.Width);
                // One second a frame, the last one kept.
                Harness.Frames(engine, 70);
                // After 70 frames the second frame shows; after 150 more, well past the end, the
                // sprite still shows index 2.
                Assert.Equal(1, wave.CurrentSprite.Frame);
                Harness.Frames(engine, 150);
                Assert.Equal(2, wave.CurrentSprite.Frame);
            }
        }

        [Fact]
        public void TheTextureFontMeasuresAndFitsText()
        {
            using (TestEngine engine = TestEngine.Run())
            {
                TextureFont font = new TextureFont(engine, "Ents/abcd.xml");
                engine.RegisterDrawable2DEntity(font);
                int ab = font.Length("AB", 1f);
                // Lengths add up: "AB" is exactly "A" plus "B".
                Assert.Equal(ab, font.Length("A", 1f) + font.Length("B", 1f));
                // A space adds 26 pixels at scale 1.
                Assert.Equal(font.Length("A", 1f) + 26, font.Length("A ", 1f));
                // At scale 0.5 the length is half, within 1 pixel for rounding.
                Assert.InRange(font.Length("AB", 0.5f), ab / 2 - 1, ab / 2 + 1);
                // Lower-case text is fitted to a width as the capitals it is drawn with.
                Color[] blank = engine.Frame();
                font.Write(engine.Cameras2D["fullscreen"], "AB", new Vector2(640, 300), 400);
                Harness.Frame(engine);
                Color[] upper = engine.Frame();
                font.Write(engine.Cameras2D["fullscreen"], "ab", new Vector2(640, 300), 400);
                Harness.Frame(engine);
                Assert.NotEqual(blank, upper);
                // Lower-case "ab" must give exactly the same pixels as "AB".
                Assert.Equal(upper, engine.Frame());
            }
        }

        [Fact]
        public void ABlinkingEntityIsHiddenAndShownUntilItsTimeIsUp()
        {
            // Each update passes 16 milliseconds of elapsed time, with a total time of zero, so 70
            // updates make 1120 milliseconds. Within them the entity must be both shown and hidden
            // at least once, and it must be dead by the end.
            BlinkSystem blink = new BlinkSystem(1000, 100, 100, 1, BlinkSystem.FadeMode.None);
            List<bool> shown = new List<bool>();
            for (int i = 0; i < 70; i++)
            {
                blink.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(16)));
                shown.Add(blink.Show);
            }
            Assert.Contains(true, shown);
            Assert.Contains(false, shown);
            Assert.True(blink.Dead);
        }

        [Fact]
        public void TheTitleSafeAdjusterShrinksTheScreenWithThePad()
        {
            using (TestEngine engine = TestEngine.Run())
            {
                engine.ShowTitleSafeAdjust(engine.Controls.AnyController);
                // Holding A on the keyboard for ten frames must shrink the title-safe window below
                // full scale and move it right from the edge.
                Harness.Hold(Keys.A);
                Harness.Frames(engine, 10);
                Harness.Release();
                Assert.True(engine.TitleSafeWindow.Scale.X < 1);
                Assert.True(engine.TitleSafeWindow.Translation.X > 0);
            }
        }

        [Fact]
        public void ThePerformanceMonitorIsDrawnOverTheCameras()
        {
            using (TestEngine engine = Harness.Start(() => new TestEngine { ShowPerfMonitor = true }, 3))
            {
                // A blue painter on the alwaysontop camera fills the frame, so the monitor must be
                // drawn over it.
                engine.RegisterDrawable2DEntity(new Painter(engine, engine.Flat(Color.Blue)), "alwaysontop", 3);
                Harness.Frames(engine, 3);
                Color[] frame = engine.Frame();
                // Yellow text lies in the monitor's corner, over the camera's blue.
                Assert.Contains(Enumerable.Range(6, 20).SelectMany(y => Enumerable.Range(12, 200).Select(x => frame[y * 1280 + x])), c => c.R > 200 && c.G > 200 && c.B < 100);
            }
        }

        [Fact]
        public void ASelectItemChangesItsChoiceWithLeftAndRight()
        {
            using (TestEngine engine = TestEngine.Run())
            {
                // The menu scale "0,4" is read with a comma as the decimal separator, and the
                // select item starts at option 0 of three.
                File.WriteAllText("selectmenu.xml", "<menu><texturefont name=\"f\" fontmap=\"Ents/abcd.xml\"/><config delay=\"50\"/><location x=\"640\" y=\"300\"/>" +
                    "<item mode=\"select\" name=\"level\" options=\"M_EASY/M_NORMAL/M_HARD\" initvalue=\"0\" font=\"f\" scale=\"0,4\" enabled=\"true\"/></menu>");
                engine.AddMenu("select", new Menu2D(engine, "selectmenu.xml", null));
                engine.ShowMenu("select");
                MenuItem2DSelect item = (MenuItem2DSelect)engine.Menus["select"].Items["level"];
                Harness.Frames(engine, 6);
                // D, which is right, moves the choice from 0 to 1.
                Harness.Press(engine, Keys.D);
                Assert.Equal(1, item.Selected);
                Harness.Press(engine, Keys.A);
                Harness.Press(engine, Keys.A);
                // Left wraps round: 1 goes to 0, and then 0 goes to 2, the last option.
                Assert.Equal(2, item.Selected);
            }
        }

        [Fact]
        public void TheKeyboardIsAPlayerController()
        {
            using (TestEngine engine = TestEngine.Run())
            {
                // Index 4 lies past the four pads and gives the keyboard, the very object that
                // AnyController returns.
                GameController keyboard = engine.Controls.GetPlayerController((PlayerIndex)4);
                Assert.Same(engine.Controls.AnyController, keyboard);
                Harness.Hold(Keys.Space, Keys.Up);
                Harness.Frames(engine, 2);
                Harness.Release();
                Assert.True(keyboard.A);
                // Space reads as the A button, and Up as full deflection on the right stick's Y.
                Assert.Equal(1, keyboard.StickRight.Y);
                // A pad that follows another one's state tells when that pad is switched on.
                GameController follower = new GameController();
                GameControllerPowerState? power = null;
                follower.PowerSwitched += (s, e) => power = e.Power;
                // The new pad copies the keyboard's state, which is on, and must raise
                // PowerSwitched with On.
                follower.CopyState(keyboard, new GameTime());
                Assert.Equal(GameControllerPowerState.On, power);
            }
        }

        [Fact]
        public void GamerHelpersAnswerForNobodySignedIn()
        {
            // With nobody signed in, the name falls back to "Player 2" and player one cannot buy
            // the game.
            Assert.Equal("Player 2", PlayerIndex.Two.GetName());
            Assert.False(PlayerIndex.One.CanBuyGame());
            // Signing in player three as "Bo" gives the name Bo and a gamer who is not a guest;
            // the finally block signs them out with null, so the static state does not reach other
            // tests.
            Gamer.SignedInGamers.SignIn(PlayerIndex.Three, "Bo");
            try
            {
                Assert.Equal("Bo", PlayerHelper.Name(PlayerIndex.Three));
                Assert.False(PlayerIndex.Three.IsGuest());
            }
            finally { Gamer.SignedInGamers.SignIn(PlayerIndex.Three, null); }
        }

        [Fact]
        public void ANotificationDoesNotAnswerTheNextMessageBox()
        {
            PlayerIndex.One.Notification("Title", "Text");
            // The box is shown on the first poll and answered with its focus button on the next.
            Assert.Null(GuideHelper.ShowMessageBox("Q", "Which?", new[] { "A", "B" }, 1, MessageBoxIcon.None));
            // The second poll answers with index 1, the focus button passed in, not with anything
            // from the notification.
            Assert.Equal(1, GuideHelper.ShowMessageBox("Q", "Which?", new[] { "A", "B" }, 1, MessageBoxIcon.None));
        }

        [Fact]
        public void APlayerSaveDeviceAsksItsPlayer()
        {
            using (TestEngine engine = TestEngine.Run())
            {
                PlayerSaveDevice device = new PlayerSaveDevice(engine, "PlayerTest", PlayerIndex.Two);
                // The device for player two is asked for before it is added as a component, and
                // after two frames it must hold a valid storage device for that player.
                device.PromptForDevice();
                engine.EngineComponents.Add(device);
                Harness.Frames(engine, 2);
                Assert.True(device.HasValidStorageDevice);
                Assert.Equal(PlayerIndex.Two, device.Player);
            }
        }

        [Fact]
        public void LocalesFallBackToTheKeyAndReadGerman()
        {
            File.WriteAllText("locales-test.xml", "<l><strings><key name=\"HI\"><english value=\"HELLO\"/><german value=\"HALLO\"/></key></strings></l>");
            Locales locales = new Locales("locales-test.xml");
            // With German as the default, the German value is returned and the language tail is
            // "_GER".
            locales.Default = Languages.German;
            Assert.Equal("HALLO", locales.GetString("HI"));
            Assert.Equal("_GER", locales.GetTail());
            // A language with no value for the key gives back the key itself.
            Assert.Equal("HI", locales.GetString(Languages.Spanish, "HI"));
        }

        [Fact]
        public void AHostedLocalSessionRaisesItsEventsAndIsUpdatedByTheEngine()
        {
            // The gamer is signed in before the engine starts and signed out in the finally block,
            // since the sign-in list is shared.
            Gamer.SignedInGamers.SignIn(PlayerIndex.One, "Cy");
            try
            {
                using (TestEngine engine = TestEngine.Run())
                {
                    NetworkManager net = engine.NetManager;
                    // The engine's network manager must already be among its components.
                    Assert.Contains(net, (IEnumerable<EngineComponent>)Harness.Field(engine.EngineComponents, "_safedlist"));
                    net.StartSession(NetworkSessionType.Local, 4, 2, 0, new NetworkSessionProperties());
                    List<string> events = new List<string>();
                    // The handlers are set after the session has started and before the player
                    // joins.
                    net.SetOnGamerJoined((s, e) => events.Add("joined " + e.Gamer.Gamertag));
                    net.SetOnGameStarted((s, e) => events.Add("started"));
                    net.AddLocalPlayer(PlayerIndex.One.GetSignedInGamer());
                    net.StartGame();
                    Harness.Frames(engine, 2);
                    // After two frames, the join and then the start must each have been seen once,
                    // in that order.
                    Assert.Equal(new[] { "joined Cy", "started" }, events);
                    Assert.True(net.IsHost);
                    Assert.Single(net.LocalPlayers);
                }
            }
            finally { Gamer.SignedInGamers.SignIn(PlayerIndex.One, null); }
        }

        [Fact]
        public void APathGoesRoundAnObstacle()
        {
            PathFinding finder = new PathFinding();
            PolyLine wall = new PolyLine(new Line(new Vector2(5, -5), new Vector2(5, 5)));
            finder.AddObstacle(wall);
            // Asking for a path before BuildAdjMatrix has run must throw.
            Assert.Throws<InvalidOperationException>(() => finder.Path(Vector2.Zero, new Vector2(10, 0)));
            finder.BuildAdjMatrix();
            PolyLine path = finder.Path(Vector2.Zero, new Vector2(10, 0));
            // The wall runs from (5, -5) to (5, 5), so the path goes start, one end of the wall,
            // end. Each leg is the square root of 5² + 5², which is the square root of 50, and the
            // two legs give the length checked below.
            Assert.Equal(3, path.Points.Count);
            Assert.Equal(new Vector2(10, 0), path.End);
            // The first leg may touch the wall only at its own end, the corner it turns round.
            Assert.False(wall.Intersect(new Line(path.Points[0], path.Points[1])) && wall.IntersectionPoints(new Line(path.Points[0], path.Points[1])).Any(p => p != path.Points[1]));
            Assert.Equal(2 * Math.Sqrt(50), path.Length, 3);
            // A target that the wall does not block gives a straight two-point path.
            Assert.Equal(2, finder.Path(Vector2.Zero, new Vector2(2, 3)).Points.Count);
        }

        [Fact]
        public void APathKeepsOutOfAClosedObstacle()
        {
            PathFinding finder = new PathFinding();
            PolyLine square = new PolyLine(new Line(new Vector2(20, -2), new Vector2(24, -2)));
            square.AddEndPoint(new Vector2(24, 2));
            square.AddEndPoint(new Vector2(20, 2));
            square.AddEndPoint(new Vector2(20, -2));
            finder.AddObstacle(square);
            finder.BuildAdjMatrix();
            // Corner to corner across the inside is no way; round it, two sides' worth.
            PolyLine path = finder.Path(new Vector2(18, -3), new Vector2(26, 3));
            Assert.Equal(3, path.Points.Count);
            // The square spans 20 to 24 across and -2 to 2 down. Going by (24, -2), the legs are
            // (6, 1) and (2, 5), the square roots of 37 and 29; going by (20, 2) gives the same
            // two lengths in the other order.
            Assert.Equal(Math.Sqrt(37) + Math.Sqrt(29), path.Length, 3);
            // From a point inside the square there is no path.
            Assert.Null(finder.Path(new Vector2(22, 0), new Vector2(30, 0)));
            // Straight across, the path passes the two upper corners, (20, -2) then (24, -2).
            Assert.Equal(new[] { new Vector2(15, 0), new Vector2(20, -2), new Vector2(24, -2), new Vector2(30, 0) }, finder.Path(new Vector2(15, 0), new Vector2(30, 0)).Points);
        }

        [Fact]
        public void SegmentsIntersectOnlyWhereTheyCross()
        {
            Line a = new Line(new Vector2(0, 0), new Vector2(4, 4));
            // The two diagonals of the 4 by 4 square cross at (2, 2).
            Assert.Equal(new Vector2(2, 2), a.IntersectionPoint(new Line(new Vector2(0, 4), new Vector2(4, 0))));
            // This segment lies on the same line as a's diagonal but starts past a's end, so the
            // segments do not meet.
            Assert.Null(a.IntersectionPoint(new Line(new Vector2(5, 0), new Vector2(9, -4))));
            // A parallel segment never meets a.
            Assert.Null(a.IntersectionPoint(new Line(new Vector2(1, 0), new Vector2(5, 4))));
            PolyLine poly = new PolyLine(a);
            poly.AddEndPoint(new Vector2(8, 0));
            // The polyline runs (0, 0) to (4, 4) to (8, 0), and the line at y = 1 crosses it at
            // (1, 1) and (7, 1); each side is the square root of 32 long.
            Assert.Equal(2, poly.IntersectionPoints(new Line(new Vector2(0, 1), new Vector2(8, 1))).Count);
            Assert.Equal(Math.Sqrt(32) * 2, poly.Length, 3);
        }

        [Fact]
        public void ReplacingAPathEndReplacesBothCoordinates()
        {
            Path2D path = new Path2D();
            path.AddControlPoint(new Vector2(0, 0), 0);
            path.AddControlPoint(new Vector2(10, 20), 1);
            // Replacing the finish point changes both coordinates of the last point and adds no
            // point, so the count stays 2.
            path.ReplaceFinishPoint(new Vector2(30, 40));
            Assert.Equal(2, path.Count);
            Assert.Equal(new Vector2(0, 0), path.GetControlPoint(0));
            Assert.Equal(new Vector2(30, 40), path.GetFinishPoint());
        }

        [Fact]
        public void ALineMeetsACircleAtTwoPoints()
        {
            // The segment along the x axis from -5 to 5 passes through the circle of radius 2 at
            // (-2, 0) and (2, 0).
            Vector2[] points = SimpleCollisionHelper.IntersectionPoint(new Line(new Vector2(-5, 0), new Vector2(5, 0)), new Circle(Vector2.Zero, 2));
            Assert.Equal(2, points.Length);
            Assert.Contains(new Vector2(2, 0), points);
            Assert.Contains(new Vector2(-2, 0), points);
            // A circle equals one of the same centre and radius, and nothing else.
            Circle circle = new Circle(Vector2.Zero, 2);
            // == must hold for equal circles, and comparing with null must work with null on
            // either side.
            Assert.True(circle == new Circle(Vector2.Zero, 2) && circle != null && !(null == circle));
            Assert.False(circle.Equals(null) || circle.Equals("circle"));
        }

        [Fact]
        public void TheCrashScreenShowsTheException()
        {
            Exception error;
            // The exception is thrown and caught so that it carries a stack trace.
            try { throw new InvalidOperationException("boom"); }
            catch (Exception e) { error = e; }
            using (CrashDebugGame crash = Harness.Start(() => new CrashDebugGame(error), 2))
            {
                Color[] frame = new Color[1280 * 720];
                crash.GraphicsDevice.GetBackBufferData(frame);
                // Some pixel in the 20 rows starting at row 138 must have a red value above 128.
                Assert.Contains(frame.Skip(138 * 1280).Take(20 * 1280), c => c.R > 128);
            }
        }

        [Fact]
        public void BrushesBakeFilledBorderedShapes()
        {
            using (TestEngine engine = TestEngine.Run())
            {
                RectangleBrush rect = new RectangleBrush(4, 3, Color.Red, Color.Blue);
                rect.Load(engine.GraphicsDevice);
                Texture2D texture = (Texture2D)Harness.Field(rect, "_rectangleTexture");
                Color[] data = new Color[12];
                texture.GetData(data);
                // The 4 by 3 texture has the border colour, blue, at its corner and the fill
                // colour, red, at index 5, which is column 1 of row 1.
                Assert.Equal(Color.Blue, data[0]);
                Assert.Equal(Color.Red, data[5]);
                CircleBrush circle = new CircleBrush(5, Color.Red, Color.Blue);
                circle.Load(engine.GraphicsDevice);
                Texture2D disc = (Texture2D)Harness.Field(circle, "_circleTexture");
                Color[] pixels = new Color[disc.Width * disc.Height];
                disc.GetData(pixels);
                // The disc's texture is transparent at its corner and filled red at its centre.
                Assert.Equal(Color.Transparent, pixels[0]);
                Assert.Equal(Color.Red, pixels[disc.Height / 2 * disc.Width + disc.Width / 2]);
            }
        }

        [Fact]
        public void AnOffscreenCameraFillsItsTargetAndDrawsItBack()
        {
            using (TestEngine engine = TestEngine.Run())
            {
                Camera2D cam = engine.Cameras2D["fullscreen"];
                Camera2DRenderTarget offscreen = new Camera2DRenderTarget(engine, cam, new Rectangle(0, 0, 640, 360));
                engine.RegisterDrawable2DEntity(new Painter(engine, engine.Flat(Color.Red)), "fullscreen", 3);
                // A 128 by 128 lime sprite sits at the camera's focus, the middle of the view,
                // over the full red painter.
                engine.RegisterDrawable2DEntity(new Painter(engine, engine.Flat(Color.Lime, 128, 128)) { World = cam.Focus }, "fullscreen", 0);
                // The camera is prepared, then the target is bound, the camera renders and the
                // target is unbound, so the render goes into the target.
                cam.PrepareDraw();
                offscreen.StartRendering();
                cam.Render();
                offscreen.StopRendering();
                RenderTarget2D target = (RenderTarget2D)Harness.Field(offscreen, "_target");
                Color[] data = new Color[640 * 360];
                target.GetData(data);
                // The whole view, halved: the world sprite in the middle, the background round it.
                Assert.Equal(Color.Lime, data[180 * 640 + 320]);
                Assert.Equal(Color.Lime, data[150 * 640 + 290]);
                Assert.Equal(Color.Red, data[140 * 640 + 280]);
                // Rendering into the target leaves the camera's own destination at full screen.
                Assert.Equal(new Rectangle(0, 0, 1280, 720), cam.Destination);
                engine.GraphicsDevice.Clear(Color.Black);
                offscreen.Draw();
                // Drawing the target back onto a black screen must show the lime sprite at the
                // centre and red at the corner.
                Assert.Equal(Color.Lime, engine.Pixel(640, 360));
                Assert.Equal(Color.Red, engine.Pixel(10, 10));
            }
        }

        [Fact]
        public void ZListAndTheXmlReaderWalkTheirData()
        {
            File.WriteAllText("reader-test.xml", "<r><item v=\"1,5\" n=\"3\" b=\"true\"/><item v=\"2\"/><other/></r>");
            XMLContainer xml = new XMLContainer("reader-test.xml");
            XMLContainerNode first = xml.GetChild("item");
            // The XML reader also takes a comma as the decimal separator, so "1,5" gives 1.5.
            Assert.Equal(1.5f, first.GetFloatAttribute("v"));
            Assert.Equal(3, first.GetIntegerAttribute("n"));
            Assert.True(first.GetBooleanAttribute("b"));
            // Each GetChild call for "item" returns the next such child; after the two items it
            // returns null, although an <other> child is still left.
            Assert.Equal(2f, xml.GetChild("item").GetFloatAttribute("v"));
            Assert.Null(xml.GetChild("item"));
            ZList<int> list = new ZList<int> { { "apple", 1 }, { "avocado", 2 }, { "pear", 3 } };
            // Two keys start with "a", apple and avocado.
            Assert.Equal(2, list.FilteredBy("a").Count);
            // Values keep the order they were added in, so index 2 gives pear's 3.
            Assert.Equal(3, list.ValueByIndex(2));
        }
    }
}

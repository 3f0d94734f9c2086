/*
 * Loads every shipped entity, font, menu and level file through the game's and the engine's
 * loaders, and runs the engine's example scene. Each test starts the game or scene through Harness
 * inside a using block, so it is disposed before the next test starts one. The level test loads
 * one level with Harness.PlayLevel and then reuses that Boards object to load every other level
 * file in turn. The example test runs the falling scene for a fixed number of frames and then
 * checks its bodies, its camera and the pixels of the back buffer.
 */
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ZalriRel;
using ZalriRelExample;
using Xunit;

namespace PinkyVsBlocks.Tests
{
    /// <summary>The shipped data files through the engine's and the game's loaders, and the engine's example.</summary>
    public class ContentAndExampleTests
    {
        /// <summary>A cell Pinky can stand in: what Pinky.SkipCollisions neither stops nor kills him in.</summary>
        static bool Free(Board board, int x, int y)
        {
            // A cell is free unless its code is 1 through 8, 10, 100 or 200; zero, 9 and any other
            // code count as free.
            int cell = board.Data[x, y];
            return !(cell > 0 && cell < 9) && cell != 10 && cell != 100 && cell != 200;
        }

        [Fact]
        public void EveryShippedEntityMenuAndLevelLoads()
        {
            using (PinkyvsBlocks game = Harness.StartGame())
            {
                // Paths come back with the platform's separator and are turned to forward slashes,
                // the form used elsewhere in these tests, such as Ents/abcd.xml.
                foreach (string file in Directory.GetFiles("Ents", "*.xml", SearchOption.AllDirectories).Select(f => f.Replace('\\', '/')))
                {
                    // The kind of file is told by the name of the root's first child element:
                    // drawable2ddata or textfontdata is a sprite entity, and any other name is
                    // loaded as a menu, which must have at least one item.
                    string root = System.Xml.Linq.XDocument.Load(file).Root.Elements().First().Name.LocalName;
                    if (root == "drawable2ddata" || root == "textfontdata")
                    {
                        // Font data gets a TextureFont so that its own loader reads the glyphs;
                        // either kind must report a positive width once LoadContent has run.
                        Drawable2DEntity entity = root == "textfontdata" ? new TextureFont(game, file) : new Drawable2DEntity(game, file);
                        entity.LoadContent();
                        Assert.True(entity.Width > 0, file);
                    }
                    else
                        Assert.NotEmpty(new Menu2D(game, file, null).Items);
                }
                // The tutorial is played first only to get a Boards object, which then reloads
                // each level file in turn.
                Boards boards = Harness.PlayLevel(game, File.ReadAllText("levels/tutorial.txt"));
                // Files whose names end in test.txt are skipped; every other level must have at
                // least two boards.
                foreach (string level in Directory.GetFiles("levels", "*.txt").Where(f => !f.EndsWith("test.txt")))
                {
                    boards.LoadLevel(level);
                    Assert.True(boards.BoardsList.Count >= 2, level);
                    // Pinky walks in at the incoming cell and must move on from it: right, or up to
                    // a free cell with no wall over him.
                    foreach (Board board in boards.BoardsList.Skip(1))
                    {
                        // The incoming row may be neither the top nor the bottom row, and either
                        // cell (1, row) is free or both (0, row - 1) and (1, row - 1) are free; &&
                        // binds tighter than ||. For example, row 5 passes if Data[1,5] is 0, or
                        // if Data[0,4] and Data[1,4] are both 0.
                        int row = board.IncomingPass.Y;
                        Assert.True(row > 0 && row < board.Height - 1 && (Free(board, 1, row) || Free(board, 0, row - 1) && Free(board, 1, row - 1)), level + ", board " + board.ID);
                    }
                    Board last = boards.BoardsList.Last();
                    // The last board of every level must have nothing left to open.
                    Assert.Equal(0, last.LinesToOpen);
                    // Every board of a level whose path contains "multi" may be at most 14 cells
                    // wide.
                    if (level.Contains("multi"))
                        Assert.All(boards.BoardsList, b => Assert.True(b.Width <= 14));
                }
                // After the loop, single.txt is loaded once more and must hold at least six
                // boards.
                boards.LoadLevel("levels/single.txt");
                Assert.True(boards.BoardsList.Count >= 6);
            }
        }

        [Fact]
        public void TheNameTheGameWritesFitsLeftOfTheScoresColumnInEveryLanguage()
        {
            using (PinkyvsBlocks game = Harness.StartGame())
            {
                TextureFont font = new TextureFont(game, @"Ents/abcd.xml");
                font.LoadContent();
                // Scores.cs writes the name right-aligned at x = 200, at scale 0.5.
                foreach (Languages language in new[] { Languages.English, Languages.Spanish, Languages.Italian })
                {
                    // Setting the default language changes what GetString returns for every lookup
                    // that follows.
                    game.Locales.Default = language;
                    // The width must be at least 1, so that some text is drawn, and at most 200,
                    // so that it ends left of the scores column.
                    Assert.InRange(font.Length(game.Locales.GetString("ANONYMOUS"), 0.5f), 1, 200);
                }
            }
        }

        [Fact]
        public void TheExampleShowsABoxAndASphereComingToRestUnderAFollowingCamera()
        {
            using (FallingScene scene = Harness.Start(() => new FallingScene(), 3))
            {
                // After 240 frames, both bodies must rest with their centres within 0.1 of a
                // height of 1.
                Harness.Frames(scene, 240);
                Assert.InRange(scene.Box.PBody.Position.Y, 0.9f, 1.1f);
                Assert.InRange(scene.Sphere.PBody.Position.Y, 0.9f, 1.1f);
                Camera3D camera = scene.Cameras3D["main"];
                // The expected follow distance is the scalar Distance times the length of the
                // Positioning vector. For example, a Distance of 2 with a Positioning of (0, 3, 4)
                // gives 10, so the camera must lie between 9.9 and 10.1 from the sphere.
                float distance = camera.FollowModeData.Distance * camera.FollowModeData.Positioning.Length();
                Assert.InRange(Vector3.Distance(camera.Position, scene.Sphere.PBody.Position), distance - 0.1f, distance + 0.1f);
                // The array matches the 1280 by 720 back buffer that GetBackBufferData fills.
                Color[] frame = new Color[1280 * 720];
                scene.GraphicsDevice.GetBackBufferData(frame);
                // The lit bodies show in grey over the background: the black and white effect is on.
                Assert.Contains(frame, c => c != frame[0] && c.R == c.G && c.G == c.B && c.R < 200);
                // Every pixel, the background included, must have equal red, green and blue.
                Assert.All(frame, c => Assert.True(c.R == c.G && c.G == c.B));
                // Loading the scene must have registered the Sand texture, 64 pixels wide.
                Assert.Equal(64, TextureManager.Textures["Sand"].Width);
            }
        }
    }
}

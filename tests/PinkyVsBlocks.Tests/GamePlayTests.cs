/*
 * Plays single games on small level texts built by Harness.Board and Harness.Level and loaded
 * through Harness.PlayLevel. It checks Pinky's movement and jumps, the falling piece, line clears
 * and gates, passing between boards, lives, timers, pause, game over and the score panel.
 * Positions are in pixels with 25-px cells: column 3 is at 75 px, and standing on the floor puts
 * Pinky near 250 px. Tests step the game with Press, Hold/Release, Frames and Until, and read
 * private state by name through Harness.Field.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using ZalriRel;
using Xunit;

namespace PinkyVsBlocks.Tests
{
    /// <summary>
    /// A single game's mechanics on small level files, played from the keyboard through the game's
    /// own loader and Boards.
    /// </summary>
    public class GamePlayTests
    {
        /// <summary>
        /// Flat and End share the same row-10 layout and differ only in their tag and second
        /// argument. Levels list them in play order, such as Flat then End.
        /// </summary>
        static readonly string Flat = Harness.Board("L_START", "11", 0, 0, (10, "#S         P"));
        static readonly string End = Harness.Board("L_END", "00", 0, 0, (10, "#S         P"));

        static float X(Pinky p) { return p.PBody.Position.X; }
        static float Y(Pinky p) { return p.PBody.Position.Y; }

        /// <summary>
        /// Lets Pinky settle for 20 frames and records the ground Y. It then holds the key until
        /// Pinky has risen more than 3 px (at most 30 frames) and tracks the smallest Y over 90
        /// more frames. Y grows downward, so the rise is ground minus that minimum. For example, a
        /// ground of 250 and a top of 215 give 35.
        /// </summary>
        static float Highest(PinkyvsBlocks game, Pinky pinky, Keys key)
        {
            Harness.Frames(game, 20);
            float ground = Y(pinky), top = ground;
            // The jump is held until it starts: it only leaves from a steady footing.
            Harness.Hold(key);
            Harness.Until(game, () => Y(pinky) < ground - 3, 30);
            Harness.Release();
            for (int i = 0; i < 90; i++)
            {
                Harness.Frame(game);
                top = System.Math.Min(top, Y(pinky));
            }
            return ground - top;
        }

        [Fact]
        public void PinkyStandsOnTheFloorAndWalksWithTheArrows()
        {
            using (PinkyvsBlocks game = Harness.StartGame())
            {
                Boards boards = Harness.PlayLevel(game, Harness.Level(Flat, End));
                Pinky pinky = Harness.Pinky(boards);
                // Thirty frames let Pinky drop onto the floor before the standing height is read.
                Harness.Frames(game, 30);
                float x = X(pinky), y = Y(pinky);
                // Standing on row 11: the cell of row 10 is centred at 250 px.
                Assert.InRange(y, 240, 252);
                Harness.Hold(Keys.Right);
                Harness.Frames(game, 30);
                Harness.Release();
                // Thirty frames of Right move Pinky 25–35 px, about one cell, while Y stays on the
                // floor to 0 decimal places.
                Assert.InRange(X(pinky) - x, 25, 35);
                Assert.Equal(y, Y(pinky), 0);
            }
        }

        [Fact]
        public void AJumpClearsAboutOneCellAndASuperJumpGoesHigher()
        {
            using (PinkyvsBlocks game = Harness.StartGame())
            {
                Boards boards = Harness.PlayLevel(game, Harness.Level(Flat, End), DifficultyLevel.Tutorial);
                Pinky pinky = Harness.Pinky(boards);
                float jump = Highest(game, pinky, Keys.NumPad0);
                // A plain jump rises 22–45 px, about one to almost two cells, and Pinky can jump
                // again afterwards. The super jump must rise 60–120 px.
                Assert.InRange(jump, 22, 45);
                Assert.True(pinky.CanJump);
                float super = Highest(game, pinky, Keys.NumPad1);
                Assert.InRange(super, 60, 120);
                Assert.False(pinky.Dying);
            }
        }

        [Fact]
        public void AHardLandingKillsPinky()
        {
            using (PinkyvsBlocks game = Harness.StartGame())
            {
                Boards boards = Harness.PlayLevel(game, Harness.Level(Flat, End));
                Pinky pinky = Harness.Pinky(boards);
                // Moving Pinky to Y 50 puts him about 200 px above his standing height. Landing
                // from there must start his death within 120 frames.
                pinky.MoveTo(new Vector2(X(pinky), 50));
                Assert.True(Harness.Until(game, () => pinky.Dying, 120));
            }
        }

        [Fact]
        public void TheTeleportAimMovesWithTheArrowsAndSendsPinkyThere()
        {
            using (PinkyvsBlocks game = Harness.StartGame())
            {
                Boards boards = Harness.PlayLevel(game, Harness.Level(Flat, End), DifficultyLevel.Tutorial);
                Pinky pinky = Harness.Pinky(boards);
                // Space starts the teleport aim at column 1. Each Right moves it one column, so
                // two presses give 3. The second Space sends Pinky to column 3's X of 75 px,
                // within 1 px.
                Harness.Press(game, Keys.Space);
                Assert.True(pinky.AimingTeleport);
                Assert.Equal(1, Harness.Field(boards, "_aimedtelecol"));
                Harness.Press(game, Keys.Right);
                Harness.Press(game, Keys.Right);
                Assert.Equal(3, Harness.Field(boards, "_aimedtelecol"));
                Harness.Press(game, Keys.Space);
                Assert.False(pinky.AimingTeleport);
                Assert.InRange(X(pinky), 3 * 25 - 1, 3 * 25 + 1);
            }
        }

        [Fact]
        public void TheTeleportAimNeverReachesTheWalls()
        {
            using (PinkyvsBlocks game = Harness.StartGame())
            {
                Boards boards = Harness.PlayLevel(game, Harness.Level(Flat, End), DifficultyLevel.Tutorial);
                Pinky pinky = Harness.Pinky(boards);
                // Pinky is placed at X 250, column 10, and the aim starts at 10, the column he
                // stands in.
                pinky.MoveTo(new Vector2(10 * 25, Y(pinky)));
                Harness.Press(game, Keys.Space);
                Assert.Equal(10, Harness.Field(boards, "_aimedtelecol"));
                // Moving right from the last inner column wraps round to column 1.
                Harness.Press(game, Keys.Right);
                Assert.Equal(1, Harness.Field(boards, "_aimedtelecol"));
            }
        }

        [Fact]
        public void ThePieceMovesRotatesAndDropsWithTheKeys()
        {
            using (PinkyvsBlocks game = Harness.StartGame())
            {
                Boards boards = Harness.PlayLevel(game, Harness.Level(Flat, End));
                Piece piece = boards.CurrentPiece;
                Point start = piece.BoardPositionBlue;
                // A moves the piece's blue block one column left, and E rotates the piece, which
                // changes the yellow block's offset from the blue one.
                Harness.Press(game, Keys.A);
                Assert.Equal(start.X - 1, piece.BoardPositionBlue.X);
                Point yellow = piece.OffsetYellowFromBlue;
                Harness.Press(game, Keys.E);
                Assert.NotEqual(yellow, piece.OffsetYellowFromBlue);
                int y = piece.BoardPositionBlue.Y;
                // Holding S for 20 frames must drop the piece at least 3 rows.
                Harness.Hold(Keys.S);
                Harness.Frames(game, 20);
                Harness.Release();
                Assert.True(piece.BoardPositionBlue.Y >= y + 3);
            }
        }

        [Fact]
        public void ALandedPieceIsWrittenIntoTheBoardAndTheNextOneFalls()
        {
            using (PinkyvsBlocks game = Harness.StartGame())
            {
                Boards boards = Harness.PlayLevel(game, Harness.Level(Flat, End));
                Piece first = boards.CurrentPiece;
                Harness.Hold(Keys.S);
                // Holding S drops the first piece until it lands and another takes its place,
                // within 300 frames.
                Assert.True(Harness.Until(game, () => boards.CurrentPiece != first, 300));
                Harness.Release();
                int[,] data = boards.CurrentBoard.Data;
                // Blue (2), yellow (3) or both (4): an all-green piece writes only 4.
                Assert.Contains(Enumerable.Range(1, 10).SelectMany(x => Enumerable.Range(1, 10).Select(y => data[x, y])), v => v >= 2 && v <= 4);
            }
        }

        [Fact]
        public void AFullLineIsClearedAndOpensTheGate()
        {
            using (PinkyvsBlocks game = Harness.StartGame())
            {
                // Row 10 is given a full line of 1 cells, and the third argument is 1 instead of
                // 0. Loading this board completes the line: LinesToOpen is 0, cell (3,10) is empty
                // and the gate is dying.
                string gate = Harness.Board("L_START", "11", 1, 0, (9, "#S         #"), (10, "#1111111111P"));
                Boards boards = Harness.PlayLevel(game, Harness.Level(gate, End));
                Board board = boards.BoardsList[0];
                Assert.Equal(0, board.LinesToOpen);
                Assert.Equal(0, board.Data[3, 10]);
                Assert.True(board.Gate.Dying);
                // The gate's death runs its course and it is dead within 90 frames.
                Assert.True(Harness.Until(game, () => board.Gate.Dead, 90));
            }
        }

        [Fact]
        public void WalkingOutOfABoardEntersTheNextAndClosesItsPass()
        {
            using (PinkyvsBlocks game = Harness.StartGame())
            {
                Boards boards = Harness.PlayLevel(game, Harness.Level(Flat, Flat, End));
                Pinky pinky = Harness.Pinky(boards);
                // Pinky starts at column 10 beside the right edge. Holding Right walks him out
                // until the current board is the one with ID 1, the second Flat.
                pinky.MoveTo(new Vector2(10 * 25, Y(pinky)));
                Harness.Hold(Keys.Right);
                Assert.True(Harness.Until(game, () => boards.CurrentBoard.ID == 1, 200));
                Harness.Release();
                // On the board just entered, the left-edge cell of row 10 now holds 8, which
                // closes the pass behind Pinky.
                Assert.Equal(8, boards.CurrentBoard.Data[0, 10]);
            }
        }

        [Fact]
        public void WaterKillsPinkyAndTheDeathCostsALife()
        {
            using (PinkyvsBlocks game = Harness.StartGame())
            {
                string water = Harness.Board("L_PIECES", "11", 0, 0, (10, "#S w       P"));
                Boards boards = Harness.PlayLevel(game, Harness.Level(water, End));
                Pinky pinky = Harness.Pinky(boards);
                Harness.Hold(Keys.Right);
                // Walking right must bring Pinky into the water within 120 frames.
                Assert.True(Harness.Until(game, () => pinky.Dying, 120));
                Harness.Release();
                // After the death, the lives drop to 2 within 300 frames, and a new Pinky replaces
                // the dead one.
                Assert.True(Harness.Until(game, () => (int)Harness.Field(boards, "_pinkylives") == 2, 300));
                Assert.NotSame(pinky, Harness.Pinky(boards));
            }
        }

        [Fact]
        public void BackRestartsTheBoardForALife()
        {
            using (PinkyvsBlocks game = Harness.StartGame())
            {
                Boards boards = Harness.PlayLevel(game, Harness.Level(Flat, End));
                // Holding S for 60 frames lands at least one piece. G then acts as back and
                // restarts the board: it costs a life, leaving 2, and no cell of 2, 3 or 4 is left
                // in the data.
                Harness.Hold(Keys.S);
                Harness.Frames(game, 60);
                Harness.Release();
                Harness.Press(game, Keys.G);
                Assert.Equal(2, Harness.Field(boards, "_pinkylives"));
                Assert.Equal(0, boards.CurrentBoard.Data.Cast<int>().Count(v => v == 2 || v == 3 || v == 4));
            }
        }

        [Fact]
        public void ATimedBoardCostsALifeWhenItsTimeRunsOut()
        {
            using (PinkyvsBlocks game = Harness.StartGame())
            {
                // A board tagged L_TIME with a fourth argument of 1 runs out of time and costs a
                // life within 150 frames.
                string timed = Harness.Board("L_TIME", "11", 0, 1, (10, "#S         P"));
                Boards boards = Harness.PlayLevel(game, Harness.Level(timed, End));
                Assert.True(Harness.Until(game, () => (int)Harness.Field(boards, "_pinkylives") == 2, 150));
            }
        }

        [Fact]
        public void TheStartCountdownKeepsPinkyOutOfThePhysics()
        {
            using (PinkyvsBlocks game = Harness.StartGame())
            {
                // The extra false argument leaves the start countdown running. Pinky, moved to Y
                // 150, stays put for 30 frames until Space ends the countdown, and then he falls.
                Boards boards = Harness.PlayLevel(game, Harness.Level(Flat, End), DifficultyLevel.Normal, false);
                Pinky pinky = Harness.Pinky(boards);
                pinky.MoveTo(new Vector2(X(pinky), 150));
                Harness.Frames(game, 30);
                Assert.Equal(150, Y(pinky), 0);
                Harness.Press(game, Keys.Space);
                Harness.Frames(game, 30);
                Assert.True(Y(pinky) > 150);
                // Registered once however many frames have passed since the countdown.
                var entities = (System.Collections.IList)Harness.Field(game.Physics, "_entities2D");
                Assert.Equal(1, entities.Cast<object>().Count(e => e == pinky));
            }
        }

        [Fact]
        public void TheFirstTutorialBoardShowsItsBannerForSevenSeconds()
        {
            using (PinkyvsBlocks game = Harness.StartGame())
            {
                Boards boards = Harness.PlayLevel(game, Harness.Level(Flat, End), DifficultyLevel.Tutorial, false);
                // The countdown value is read as a double and must lie between 6000 and 7000,
                // which matches the seven seconds in the test's name.
                Assert.InRange((double)Harness.Field(boards, "_countdownstart"), 6000, 7000);
            }
        }

        [Fact]
        public void StartPausesTheGameAndTheMenuResumesIt()
        {
            using (PinkyvsBlocks game = Harness.StartGame())
            {
                Boards boards = Harness.PlayLevel(game, Harness.Level(Flat, End));
                // H acts as Start: it pauses the boards, opens "gamepause" and disables the
                // physics simulator. Space then resumes, and the simulator is enabled again two
                // frames later.
                Harness.Press(game, Keys.H);
                Assert.True(boards.PAUSED);
                Assert.Equal("gamepause", game.CurrentMenuName);
                Assert.False(game.Physics.PhysicsSimulator2D.Enabled);
                Harness.Press(game, Keys.Space);
                Assert.False(boards.PAUSED);
                Harness.Frames(game, 2);
                Assert.True(game.Physics.PhysicsSimulator2D.Enabled);
            }
        }

        [Fact]
        public void TheLastLifeEndsInGameOverAndAButtonRecordsTheScore()
        {
            using (PinkyvsBlocks game = Harness.StartGame())
            {
                string water = Harness.Board("L_PIECES", "11", 0, 0, (10, "#   w      P"));
                Boards boards = Harness.PlayLevel(game, Harness.Level(Flat, water, End), DifficultyLevel.Hard);
                // With no lives left, the next death ends the game.
                Harness.SetField(boards, "_pinkylives", 0);
                // Pinky is placed at column 10 of the first board, so walking right carries him
                // into the second board and its water. The recorded score therefore has a MaxLevel
                // of 2.
                Harness.Pinky(boards).MoveTo(new Vector2(10 * 25, 250));
                Harness.Hold(Keys.Right);
                Assert.True(Harness.Until(game, () => boards.GAMEOVER, 600));
                Harness.Release();
                Harness.Press(game, Keys.Space);
                Assert.True(Harness.Until(game, () => game.CurrentMenuName == "mainmenu", 60));
                // Hard difficulty puts the entry in the SingleHard list. With no one signed in, it
                // is recorded under "ANONYMOUS".
                Assert.Contains(((HighScores)Harness.Field(game.Scores, "_scores")).SingleHard, s => s.Gametag == "ANONYMOUS" && s.MaxLevel == 2);
            }
        }

        [Fact]
        public void FallingOffTheLastBoardShowsOneEndScreenThenTheMainMenu()
        {
            using (PinkyvsBlocks game = Harness.StartGame())
            {
                Boards boards = Harness.PlayLevel(game, Harness.Level(End));
                Pinky pinky = Harness.Pinky(boards);
                // With only End in the level, dropping Pinky to Y 1000 makes him fall off the last
                // board. Single checks that exactly one EndScreen has been added to the
                // "alwaysontop" camera's third layer.
                pinky.MoveTo(new Vector2(X(pinky), 1000));
                Harness.Frames(game, 30);
                Assert.Single(game.Cameras2D["alwaysontop"].ComponentsLayer3.OfType<EndScreen>());
                Harness.Press(game, Keys.Space);
                Assert.True(Harness.Until(game, () => game.CurrentMenuName == "mainmenu", 60));
            }
        }

        [Fact]
        public void TheTutorialEndsBackAtTheMainMenu()
        {
            using (PinkyvsBlocks game = Harness.StartGame())
            {
                Boards boards = Harness.PlayLevel(game, Harness.Level(End), DifficultyLevel.Tutorial);
                // The same fall in the tutorial returns straight to the main menu without adding
                // an EndScreen.
                Harness.Pinky(boards).MoveTo(new Vector2(100, 1000));
                Assert.True(Harness.Until(game, () => game.CurrentMenuName == "mainmenu", 60));
                Assert.Empty(game.Cameras2D["alwaysontop"].ComponentsLayer3.OfType<EndScreen>());
            }
        }

        [Fact]
        public void TheScorePanelIsDrawnBesideTheBoard()
        {
            using (PinkyvsBlocks game = Harness.StartGame())
            {
                Harness.PlayLevel(game, Harness.Level(Flat, End));
                Harness.Frames(game, 2);
                // The back buffer is 1280 by 720 and is read row by row, so pixel (x, y) is at
                // index y * 1280 + x. The test samples (10, 10) on the panel frame and (800, 400)
                // inside its window.
                Color[] pixels = new Color[1280 * 720];
                game.GraphicsDevice.GetBackBufferData(pixels);
                // The panel's frame is the wall block; its window shows the game background.
                Assert.Equal(new Color(0x5f, 0x57, 0x4f), pixels[10 * 1280 + 10]);
                Assert.Equal(new Color(0x1d, 0x2b, 0x53), pixels[400 * 1280 + 800]);
            }
        }
    }
}

/*
 * Drives the local multiplayer lobby with two simulated pads, from the language menu through to a
 * running game. Each test starts the game, reaches the lobby and joins, readies and starts both
 * pads through JoinAndStart. One test keeps both pads in one team and checks that they share a
 * single screen, with the first pad on Pinky and the second on the blocks. The other two tests put
 * the pads on opposite teams, which leads to the dual-screen mode menu, and pick either the race
 * or the time attack there. Each test disposes its game and pads in using blocks, so the next test
 * can start a fresh engine instance.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using ZalriRel;
using Xunit;

namespace PinkyVsBlocks.Tests
{
    /// <summary>The local multiplayer lobby and its games, with two simulated pads.</summary>
    public class MultiplayerTests
    {
        /// <summary>
        /// Reaches the lobby without menu navigation. The space press gets past the language menu,
        /// and the "multi" item's action is then invoked directly. Three frames let the lobby
        /// entity appear.
        /// </summary>
        static PinkyvsBlocks AtTheLobby()
        {
            PinkyvsBlocks game = Harness.StartGame();
            Harness.Press(game, Keys.Space);
            game.Menus["menuplay"].Items["multi"].Action();
            Harness.Frames(game, 3);
            return game;
        }

        /// <summary>Both pads join; the second moves to the other team when asked; both get ready and the first starts.</summary>
        static void JoinAndStart(PinkyvsBlocks game, Pads pads, bool twoTeams)
        {
            // The first A from each pad joins it. If a second team is wanted, the second pad's
            // Right moves it across before the next round of A presses.
            pads.Press(game, 0, Pads.A);
            pads.Press(game, 1, Pads.A);
            if (twoTeams)
                pads.Press(game, 1, Pads.Right);
            // The second A from each pad marks it ready, and only the first pad's Start begins the
            // game.
            pads.Press(game, 0, Pads.A);
            pads.Press(game, 1, Pads.A);
            pads.Press(game, 0, Pads.Start);
        }

        /// <summary>Two teams have joined: the dual-screen mode menu is ready for the first pad.</summary>
        static void AtTheModeMenu(PinkyvsBlocks game, Pads pads)
        {
            JoinAndStart(game, pads, true);
            // The mode menu is expected within 60 frames. The 20 extra frames give it time to take
            // input before the first pad presses.
            Assert.True(Harness.Until(game, () => game.CurrentMenuName == "multimode", 60));
            Harness.Frames(game, 20);
        }

        [Fact]
        public void TwoPadsInOneTeamShareOneScreenAndEachDrivesItsPart()
        {
            using (PinkyvsBlocks game = AtTheLobby())
            using (Pads pads = new Pads(2))
            {
                // Exactly one lobby entity must sit in the fullscreen camera's third component
                // layer before any pad joins.
                Assert.Single(game.Cameras2D["fullscreen"].ComponentsLayer3, e => e.GetType().Name == "LocalMultiPlayerLobby");
                JoinAndStart(game, pads, false);
                Assert.True(Harness.Until(game, () => Harness.Boards(game) != null, 60));
                Assert.False(game.ISDUALSCREEN);
                Assert.Equal(PlayerIndex.One, game.ControlPinkyA);
                Assert.Equal(PlayerIndex.Two, game.ControlBlocksA);
                Boards boards = Harness.Boards(game);
                pads.Press(game, 0, Pads.A);
                Harness.Frames(game, 5);
                // This column of the current piece's blue cell is the baseline. A left move from
                // the pad that drives the blocks should lower it by exactly one.
                int x = boards.CurrentPiece.BoardPositionBlue.X;
                // The d-pad of the first pad does not move the piece; the second pad's does.
                pads.Press(game, 0, Pads.Left);
                Assert.Equal(x, boards.CurrentPiece.BoardPositionBlue.X);
                pads.Press(game, 1, Pads.Left);
                Assert.Equal(x - 1, boards.CurrentPiece.BoardPositionBlue.X);
            }
        }

        [Fact]
        public void TwoTeamsPlayARaceOnTwoScreens()
        {
            using (PinkyvsBlocks game = AtTheLobby())
            using (Pads pads = new Pads(2))
            {
                AtTheModeMenu(game, pads);
                // Choosing two teams already puts the game in dual-screen mode at the mode menu,
                // before any mode is picked.
                Assert.True(game.ISDUALSCREEN);
                // A with the cursor untouched picks the first entry, the race, so ISTIMEATTACKRUN
                // must stay false.
                pads.Press(game, 0, Pads.A);
                // The second team's boards live on the "playertwogame" camera, and its Pinky is
                // driven by the second pad.
                Assert.True(Harness.Until(game, () => Harness.Boards(game, "playertwogame") != null, 60));
                Assert.False(game.ISTIMEATTACKRUN);
                Assert.NotNull(Harness.Boards(game, "playeronegame"));
                Assert.Equal(PlayerIndex.Two, game.ControlPinkyB);
            }
        }

        [Fact]
        public void TheFirstToReachTheLastBoardWinsTheTimeAttack()
        {
            using (PinkyvsBlocks game = AtTheLobby())
            using (Pads pads = new Pads(2))
            {
                AtTheModeMenu(game, pads);
                // One step down moves the cursor to the time attack entry.
                pads.Press(game, 0, Pads.Down);
                pads.Press(game, 0, Pads.A);
                Assert.True(Harness.Until(game, () => Harness.Boards(game, "playertwogame") != null, 60));
                Assert.True(game.ISTIMEATTACKRUN);
                Boards one = Harness.Boards(game, "playeronegame"), two = Harness.Boards(game, "playertwogame");
                // The boards appear before their Pinky objects, so this waits until both screens
                // have one.
                Harness.Until(game, () => Harness.Field(one, "_pinky") != null && Harness.Field(two, "_pinky") != null, 30);
                // Teleports the second screen's Pinky onto the last board of the level. The target
                // is that board's BaseX plus five 25-pixel cells, at y 250, taken from the first
                // screen's board list.
                Harness.Pinky(two).MoveTo(new Vector2(one.BoardsList.Last().BaseX + 5 * 25, 250));
                Assert.True(Harness.Until(game, () => two.TAWINNER, 60));
                // One winner ends both games at once, and the other screen is not a winner.
                Assert.True(one.GAMEOVER && two.GAMEOVER);
                Assert.False(one.TAWINNER);
            }
        }
    }
}

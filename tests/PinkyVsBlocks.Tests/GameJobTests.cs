/*
 * Drives the game's menus from boot onward through a Harness that starts a PinkyvsBlocks instance,
 * presses keys and advances frames, then checks the current menu name, menu items, category
 * volumes and locale strings. Most tests begin at the main menu through AtMainMenu. Trial mode
 * follows Guide.SimulateTrialMode, a static switch shared by every test in the process. Tests that
 * set it to false put it back to true in a finally block, so later tests still start in trial
 * mode. Each game is disposed by its using block.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using ZalriRel;
using Xunit;

namespace PinkyVsBlocks.Tests
{
    /// <summary>The game's menus and screens, driven from the keyboard as a player would.</summary>
    public class GameJobTests
    {
        /// <summary>
        /// The game boots into "langselect". A single Space confirms the language that is selected
        /// first, so the returned game sits at "mainmenu".
        /// </summary>
        static PinkyvsBlocks AtMainMenu()
        {
            PinkyvsBlocks game = Harness.StartGame();
            Harness.Press(game, Keys.Space);
            return game;
        }

        [Fact]
        public void BootLoadsTheAudioAndTheLanguageMenuSetsTheLanguage()
        {
            using (PinkyvsBlocks game = Harness.StartGame())
            {
                Assert.Equal("langselect", game.CurrentMenuName);
                Assert.Equal(1f, game.GetVolume("xact", "Music"));
                // S moves the language selection down one entry, which lands on Spanish. Space
                // confirms it and moves on to the main menu, and lookups then come from the
                // Spanish strings.
                Harness.Press(game, Keys.S);
                Harness.Press(game, Keys.Space);
                Assert.Equal(Languages.Spanish, game.Locales.Default);
                Assert.Equal("mainmenu", game.CurrentMenuName);
                Assert.Equal("SIGUIENTE", game.Locales.GetString("NEXT"));
            }
        }

        [Fact]
        public void TheGameStartsInTrialModeWithTheBuyItem()
        {
            using (PinkyvsBlocks game = AtMainMenu())
            {
                Assert.True(game.TRIALMODE);
                Assert.True(game.Menus["mainmenu"].Items.ContainsKey("buy"));
                // Nobody can buy here: buying opens the sign-in, written to the console, and
                // leaves the game in trial mode.
                System.IO.TextWriter console = Console.Out;
                System.IO.StringWriter dialog = new System.IO.StringWriter();
                Console.SetOut(dialog);
                // The finally puts Console.Out back even if the action throws, so output from
                // later tests is not captured into this writer.
                try { game.Menus["mainmenu"].Items["buy"].Action(); }
                finally { Console.SetOut(console); }
                Assert.StartsWith("[Sign in]", dialog.ToString());
                // After two more frames the game is still in trial mode, so opening the sign-in
                // did not complete a purchase.
                Harness.Frames(game, 2);
                Assert.True(Guide.IsTrialMode);
            }
        }

        [Fact]
        public void PaidModeBuildsTheFullMainMenu()
        {
            // The switch is set before AtMainMenu, so the main menu is built in paid mode from the
            // start and never gets the buy item.
            Guide.SimulateTrialMode = false;
            try
            {
                using (PinkyvsBlocks game = AtMainMenu())
                    Assert.False(game.Menus["mainmenu"].Items.ContainsKey("buy"));
            }
            finally { Guide.SimulateTrialMode = true; }
        }

        [Fact]
        public void BuyingDuringARunRebuildsTheMainMenu()
        {
            using (PinkyvsBlocks game = AtMainMenu())
            {
                // Here the switch is flipped while the game is already running. Five frames give
                // the game time to see the change, leave trial mode and rebuild "mainmenu" without
                // the buy item.
                Guide.SimulateTrialMode = false;
                try
                {
                    Harness.Frames(game, 5);
                    Assert.False(game.TRIALMODE);
                    Assert.False(game.Menus["mainmenu"].Items.ContainsKey("buy"));
                }
                finally { Guide.SimulateTrialMode = true; }
            }
        }

        [Fact]
        public void PlayOpensThePlayMenuAndBackReturns()
        {
            using (PinkyvsBlocks game = AtMainMenu())
            {
                Harness.Press(game, Keys.Space);
                Assert.Equal("menuplay", game.CurrentMenuName);
                // R works as back here, returning from the play menu to the main menu.
                Harness.Press(game, Keys.R);
                Assert.Equal("mainmenu", game.CurrentMenuName);
            }
        }

        [Fact]
        public void TheKeyboardStartsASingleGameAtEasy()
        {
            using (PinkyvsBlocks game = AtMainMenu())
            {
                Harness.Press(game, Keys.Space);
                // S moves the play-menu selection down one entry, and Space on that entry opens
                // "singlecontinueornew".
                Harness.Press(game, Keys.S);
                Harness.Press(game, Keys.Space);
                Assert.Equal("singlecontinueornew", game.CurrentMenuName);
                // In a freshly started game the continue entry is disabled, so Space picks the
                // next enabled choice and leads to the difficulty menu.
                Assert.False(game.Menus["singlecontinueornew"].Items["continue"].IsEnabled);
                Harness.Press(game, Keys.Space);
                Assert.Equal("singledifficulty", game.CurrentMenuName);
                Harness.Press(game, Keys.Space);
                // The boards appear only some frames after the difficulty is chosen, so Until
                // polls for them instead of checking at once.
                Assert.True(Harness.Until(game, () => Harness.Boards(game) != null));
                Boards boards = Harness.Boards(game);
                Assert.Equal(DifficultyLevel.Easy, boards.Difficulty);
                // The first difficulty entry gives Easy, which starts with 5 lives.
                Assert.Equal(5, Harness.Field(boards, "_pinkylives"));
                // Trial mode plays the demo level.
                Assert.Equal("levels/singledemo.txt", Harness.Field(boards, "_file"));
            }
        }

        [Fact]
        public void HelpPagesTurnAndBackReturnsToTheMainMenu()
        {
            using (PinkyvsBlocks game = AtMainMenu())
            {
                // S then Space picks the main menu's second entry, which opens the help screen at
                // page 1.
                Harness.Press(game, Keys.S);
                Harness.Press(game, Keys.Space);
                Assert.Equal(1, Harness.Field(Harness.Field(game, "HowToPlayScreen"), "_page"));
                Harness.Press(game, Keys.D);
                Harness.Press(game, Keys.D);
                Assert.Equal(3, Harness.Field(Harness.Field(game, "HowToPlayScreen"), "_page"));
                // From page 3, A turns back through pages 2 and 1 and then leaves the screen, so
                // four presses end at the main menu.
                for (int i = 0; i < 4; i++)
                    Harness.Press(game, Keys.A);
                Assert.Equal("mainmenu", game.CurrentMenuName);
            }
        }

        [Fact]
        public void CreditsCloseWithBack()
        {
            using (PinkyvsBlocks game = AtMainMenu())
            {
                game.Menus["mainmenu"].Items["credits"].Action();
                Harness.Frames(game, 3);
                // While the credits are shown, no menu is current.
                Assert.Null(game.CurrentMenuName);
                Harness.Press(game, Keys.R);
                Assert.Equal("mainmenu", game.CurrentMenuName);
            }
        }

        [Fact]
        public void TheOptionsSlidersSetTheCategoryVolumes()
        {
            using (PinkyvsBlocks game = AtMainMenu())
            {
                game.Menus["mainmenu"].Items["options"].Action();
                // Fifteen frames let the transition into "optionsmenu" finish before any key is
                // read.
                Harness.Frames(game, 15);
                Assert.Equal("optionsmenu", game.CurrentMenuName);
                // A lowers the selected slider, music, by one step: 1 becomes 0.9. Volumes are
                // compared to 3 decimal places.
                Harness.Press(game, Keys.A);
                Assert.Equal(0.9f, game.GetVolume("xact", "Music"), 3);
                // S selects the next slider, which controls the "Default" category.
                Harness.Press(game, Keys.S);
                Harness.Press(game, Keys.A);
                Assert.Equal(0.9f, game.GetVolume("xact", "Default"), 3);
            }
        }

        [Fact]
        public void ExitEndsTheGame()
        {
            using (PinkyvsBlocks game = AtMainMenu())
            {
                game.Menus["mainmenu"].Items["exit"].Action();
                // The exit takes effect on the next frame, which would also quit SDL for the
                // tests that follow in this process; the request is what the game makes.
                Assert.True((bool)Harness.Field(game, "_shouldExit"));
            }
        }
    }
}

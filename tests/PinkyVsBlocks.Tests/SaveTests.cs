/*
 * Covers what goes through the save device by running the real game. The constructor switches
 * trial mode off and signs a test gamer in on the first pad, and Dispose turns trial mode back on
 * and signs both pads out. Saves land in SavedGames/PinkyVsBlocks under the harness's temporary
 * data folder, where the tests check, overwrite or corrupt the files directly. ReachTheFifthBoard
 * plays a six-board level far enough to write a checkpoint. ChooseSingle opens the single-player
 * entry for a chosen pad, and the continue menu then reads whatever files are in the folder.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using ZalriRel;
using Xunit;

namespace PinkyVsBlocks.Tests
{
    /// <summary>
    /// What goes through the save device: the checkpoint, "continue", the high scores, and the
    /// device itself. Paid mode and a signed-in gamer are this test class's own settings.
    /// </summary>
    public class SaveTests : IDisposable
    {
        /// <summary>
        /// Both boards have one filled row just above the bottom wall. They differ only in their
        /// description and piece fields.
        /// </summary>
        static readonly string Flat = Harness.Board("L_START", "11", 0, 0, (10, "#S         P"));
        static readonly string End = Harness.Board("L_END", "00", 0, 0, (10, "#S         P"));
        /// <summary>
        /// The save device writes under this folder, because the harness points XDG_DATA_HOME at
        /// SaveRoot.
        /// </summary>
        static readonly string Container = Path.Combine(Harness.SaveRoot, "SavedGames", "PinkyVsBlocks");

        public SaveTests()
        {
            // Paid mode and a signed-in gamer are needed for the checkpoint and continue paths
            // exercised here.
            Guide.SimulateTrialMode = false;
            Gamer.SignedInGamers.SignIn(PlayerIndex.One, "Ann");
        }

        public void Dispose()
        {
            // Puts back trial mode and signed-out pads, so later test classes start from those
            // settings.
            Guide.SimulateTrialMode = true;
            Gamer.SignedInGamers.SignIn(PlayerIndex.One, null);
            Gamer.SignedInGamers.SignIn(PlayerIndex.Two, null);
        }

        /// <summary>Plays into the fifth board, where the checkpoint is saved.</summary>
        static Boards ReachTheFifthBoard(PinkyvsBlocks game)
        {
            // Five Flat boards and then End make a six-board level, played on Hard from the
            // keyboard with the countdown skipped.
            Boards boards = Harness.PlayLevel(game, Harness.Level(Flat, Flat, Flat, Flat, Flat, End), DifficultyLevel.Hard, true, PlayerIndex.One);
            // Boards are 12 × 25 = 300 pixels wide, so x = 3 × 300 + 10 × 25 = 1150 puts Pinky in
            // column 10 of the fourth board.
            Harness.Pinky(boards).MoveTo(new Vector2(3 * 300 + 10 * 25, 250));
            Harness.Frames(game, 2);
            Harness.Press(game, Keys.Space);
            Harness.Hold(Keys.Right);
            // Board IDs count from 0, so ID 4 is the fifth board. Holding Right is given up to 200
            // frames to reach it.
            Harness.Until(game, () => boards.CurrentBoard.ID == 4, 200);
            Harness.Release();
            return boards;
        }

        static PinkyvsBlocks ChooseSingle(PlayerIndex owner = PlayerIndex.One)
        {
            PinkyvsBlocks game = Harness.StartGame();
            Harness.Press(game, Keys.Space);
            game.ShowMenu("menuplay");
            // The owner sets which pad the menu acts for, and with it which signed-in gamer's
            // saves the continue menu looks for.
            game.Menus["menuplay"].ActionOwner = owner;
            game.Menus["menuplay"].Items["single"].Action();
            Harness.Frames(game, 3);
            return game;
        }

        [Fact]
        public void TheFifthBoardGivesALifeAndSavesACheckpointThatContinueResumes()
        {
            using (PinkyvsBlocks game = Harness.StartGame())
            {
                Boards boards = ReachTheFifthBoard(game);
                Assert.Equal(4, boards.CurrentBoard.ID);
                Assert.Equal(4, Harness.Field(boards, "_pinkylives"));
                // Both save files are named after the signed-in gamertag, followed by their kind.
                Assert.True(File.Exists(Path.Combine(Container, "Ann_single.sav")));
                Assert.True(File.Exists(Path.Combine(Container, "Ann_savedboards.sav")));
            }
            // Ann continues from the second pad, which then plays the game.
            Gamer.SignedInGamers.SignIn(PlayerIndex.Two, "Ann");
            // The same gamertag on the second pad finds the first pad's save.
            using (PinkyvsBlocks game = ChooseSingle(PlayerIndex.Two))
            {
                Assert.Equal("singlecontinueornew", game.CurrentMenuName);
                Assert.True(game.Menus["singlecontinueornew"].Items["continue"].IsEnabled);
                // Continue restores the board, the difficulty and the lives, and hands both
                // controls to the pad that continued.
                game.Menus["singlecontinueornew"].Items["continue"].Action();
                Assert.True(Harness.Until(game, () => Harness.Boards(game) != null, 60));
                Boards boards = Harness.Boards(game);
                Assert.Equal(4, boards.CurrentBoard.ID);
                Assert.Equal(DifficultyLevel.Hard, boards.Difficulty);
                Assert.Equal(4, Harness.Field(boards, "_pinkylives"));
                Assert.Equal(PlayerIndex.Two, game.ControlPinkyA);
                Assert.Equal(PlayerIndex.Two, game.ControlBlocksA);
            }
        }

        [Fact]
        public void ACorruptedSaveIsDeletedAndLeadsBackToTheMainMenu()
        {
            Directory.CreateDirectory(Container);
            // An unreadable data file sits beside a boards file that holds a level with no boards
            // before its "+".
            File.WriteAllText(Path.Combine(Container, "Ann_single.sav"), "not a save");
            File.WriteAllText(Path.Combine(Container, "Ann_savedboards.sav"), "0\n+\n");
            using (PinkyvsBlocks game = ChooseSingle())
            {
                game.Menus["singlecontinueornew"].Items["continue"].Action();
                // A failed continue deletes both files and returns to the main menu.
                Assert.True(Harness.Until(game, () => game.CurrentMenuName == "mainmenu", 60));
                Assert.False(File.Exists(Path.Combine(Container, "Ann_single.sav")));
                Assert.False(File.Exists(Path.Combine(Container, "Ann_savedboards.sav")));
            }
        }

        [Fact]
        public void ASaveThatFailsToLoadReturnsToTheMainMenu()
        {
            using (PinkyvsBlocks game = Harness.StartGame())
                ReachTheFifthBoard(game);
            // Valid files, but the saved board lies past the end of the saved level.
            string data = Path.Combine(Container, "Ann_single.sav");
            // Board 40 lies past the end of the six-board level that was saved.
            File.WriteAllText(data, File.ReadAllText(data).Replace("<CurrentBoard>4</CurrentBoard>", "<CurrentBoard>40</CurrentBoard>"));
            using (PinkyvsBlocks game = ChooseSingle())
            {
                game.Menus["singlecontinueornew"].Items["continue"].Action();
                Assert.True(Harness.Until(game, () => game.CurrentMenuName == "mainmenu", 60));
            }
        }

        [Fact]
        public void HighScoresAreSavedToDiskAndPaged()
        {
            using (PinkyvsBlocks game = Harness.StartGame())
            {
                Harness.Press(game, Keys.Space);
                // Adding a score writes scoress.xml at once, before any menu is shown.
                game.Scores.AddSingle("Zed", 9, DifficultyLevel.Normal, "hash-9");
                Assert.Contains("<Gametag>Zed</Gametag>", File.ReadAllText(Path.Combine(Container, "scoress.xml")));
                // A real time-attack time sorts above the placeholder times.
                HighScores scores = (HighScores)Harness.Field(game.Scores, "_scores");
                scores.MultiTA.Add(new MultiTAData { Gametag1 = "Ann", Gametag2 = "Bo", Time = "0:01:30" });
                game.Scores.SortAndCull();
                Assert.Equal("0:01:30", scores.MultiTA[0].Time);
                game.Menus["mainmenu"].Items["scores"].Action();
                Harness.Frames(game, 20);
                // The scores screen opens on page 1. D turns to page 2, and two R presses lead
                // back to the main menu.
                Assert.Equal(1, game.Scores.Page);
                Harness.Press(game, Keys.D);
                Assert.Equal(2, game.Scores.Page);
                Harness.Press(game, Keys.R);
                Harness.Press(game, Keys.R);
                Assert.Equal("mainmenu", game.CurrentMenuName);
            }
            // A new game instance reloads the scores from disk, so the entry added above must
            // still be in the Normal list.
            using (PinkyvsBlocks game = Harness.StartGame())
            {
                Harness.Press(game, Keys.Space);
                Assert.Contains(((HighScores)Harness.Field(game.Scores, "_scores")).SingleNormal, s => s.Gametag == "Zed" && s.MaxLevel == 9);
            }
        }

        [Fact]
        public void TheSaveDeviceSavesLoadsAndFindsFilesOnlyOnceADeviceIsChosen()
        {
            using (PinkyvsBlocks game = Harness.StartGame())
            {
                // A fresh device with its own container name. Until a device is chosen it reports
                // none, finds no file, and refuses to save.
                SharedSaveDevice device = new SharedSaveDevice(game, "DeviceTest");
                XmlSaveData<BoardSaveData> saved = new XmlSaveData<BoardSaveData>("probe.sav") { Data = new BoardSaveData { CurrentBoard = 7 } };
                Assert.False(device.HasValidStorageDevice);
                Assert.False(device.FileExists("probe.sav"));
                Assert.Throws<InvalidOperationException>(() => device.Save(saved));

                bool selected = false;
                device.DeviceSelected += (s, e) => selected = true;
                // The prompt is completed by the next Update, which raises DeviceSelected and
                // leaves a valid device.
                device.PromptForDevice();
                device.Update(new GameTime());
                Assert.True(selected && device.HasValidStorageDevice);

                device.Save(saved);
                Assert.True(device.FileExists("probe.sav"));
                XmlSaveData<BoardSaveData> loaded = new XmlSaveData<BoardSaveData>("probe.sav");
                device.Load(loaded);
                Assert.Equal(7, loaded.Data.CurrentBoard);
                // The file lands in a folder named after the device's container name, under the
                // same save root.
                Assert.True(File.Exists(Path.Combine(Harness.SaveRoot, "SavedGames", "DeviceTest", "probe.sav")));
            }
        }
    }
}

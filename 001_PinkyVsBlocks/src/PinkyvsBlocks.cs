/*
 * Runs the game's scene flow on top of Engine: each screen is built by a loader method (language
 * select, main menu, single, multi, end screen) that LoadNewContent runs after a FullClear, and
 * menu item actions chain these loaders together. The flow starts at the language menu, goes to
 * the main menu, and from there to a tutorial, single or local multiplayer game. Shared state
 * lives in fields: the controllers assigned to each Pinky and Blocks side, the mode flags read by
 * the loaders, the two boards, and the shared save device. The save device decides whether high
 * scores are available and whether the single-player continue option is enabled. Continue first
 * checks that both save files can be parsed and deletes them if not.
 */
namespace PinkyVsBlocks
{
    using System;
    using System.IO;

    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.GamerServices;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Storage;

    using ZalriRel;


    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class PinkyvsBlocks : Engine
    {
        /// <summary>
        /// Game boards for player one
        /// </summary>
        protected Boards _boards1;
        /// <summary>
        /// game boards for player two
        /// </summary>
        protected Boards _boards2;
        /// <summary>
        /// Controls PinkyA in single and dual screen
        /// </summary>
        public PlayerIndex ControlPinkyA;
        /// <summary>
        /// controls Blocks A in single and dual screen
        /// </summary>
        public PlayerIndex ControlBlocksA;
        /// <summary>
        /// Controls PinkyB
        /// </summary>
        public PlayerIndex ControlPinkyB;
        /// <summary>
        /// Controls Blocks B
        /// </summary>
        public PlayerIndex ControlBlocksB;
        /// <summary>
        /// Indicates if the game is in dual mode
        /// </summary>
        public bool ISDUALSCREEN = false;
        /// <summary>
        /// indicates if the game is in trial mode
        /// </summary>
        public bool TRIALMODE = false;
        /// <summary>
        /// indicates if the game is in time attack mode
        /// </summary>
        public bool ISTIMEATTACKRUN = false;
        /// <summary>
        /// High Scores instance
        /// </summary>
        private Scores _highscores;
        /// <summary>
        /// Shared Save device for all screens
        /// </summary>
        private SharedSaveDevice _savedevice;
        /// <summary>
        /// Controller that started a single game
        /// </summary>
        private PlayerIndex _singlegameownerpi;
        /// <summary>
        /// Indicates if an existing save is actually present in storage
        /// </summary>
        private bool _existsavegame;
        /// <summary>
        /// Indicates if the existance of a savegame has been checked already
        /// </summary>
        private bool _existsavegamechecked;
        /// <summary>
        /// indicates that a language has been selected
        /// </summary>
        private  bool _languageselected;
        #region novedades
        /// <summary>
        /// Created and loaded each time MainMenuLoader runs, then registered as an always-on-top
        /// drawable by the matching main menu action.
        /// </summary>
        HelpScreen HowToPlayScreen;
        CreditsScreen CreditsScreen;
        #endregion

        /// <summary>
        /// Highscores read-only property
        /// </summary>
        public Scores Scores
        {
            // Returns the single Scores instance built in Initialize; Update switches its
            // availability on and off as the storage device comes and goes.
            get { return _highscores; }
        }

        /// <summary>
        /// global save device
        /// </summary>
        public SharedSaveDevice GlobalSaveDevice
        {
            // Null until Initialize creates the device. Update and the continue checks test it for
            // null or for a valid storage device before using it.
            get { return _savedevice; }
        }

        /// <summary>
        ///  Constructor
        /// </summary>
        public PinkyvsBlocks()
            : base(@"game.xml")
        {
            // Makes XNA call Update at the fixed TargetElapsedTime interval instead of once per
            // drawn frame.
            IsFixedTimeStep = true;
        }

        /// <summary>
        /// Iinitializes the game
        /// </summary>
        protected override void Initialize()
        {
            // In XNA, base.Initialize calls LoadContent, so the XACT audio is loaded before the
            // menus below are built.
            base.Initialize();

            Cameras2D["fullscreen"].ClearColor = Color.WhiteSmoke;
            Cameras2D["fullscreen"].Alpha = false;

            // Caches the trial state at start-up; Update compares it with Guide.IsTrialMode to
            // detect an unlock during play.
            TRIALMODE = Guide.IsTrialMode;

            // The save device is created and added to EngineComponents here. ClearEnd adds it back
            // after each clear, so screens loaded later keep using this one instance.
            _savedevice = new SharedSaveDevice(this, "PinkyVsBlocks");
            _savedevice.PromptForDevice();
            EngineComponents.Add(_savedevice);

            _highscores = new Scores(this);

            _existsavegamechecked = false;
            _existsavegame = false;

            // English is the default until the player picks a language; _languageselected stays
            // false so an unlock before that choice returns to this menu.
            Locales.Default = Languages.English;
            _languageselected = false;
            // The first scene is the language menu, loaded with a full clear and the menu-return
            // loading mode used by every other scene change.
            LoadNewContent(Engine.LoadingScreenMode.WithMenuReturn, LanguageSelectLoader, EngineClearMode.FullClear);
        }

        protected override void LoadContent()
        {
            // Loads the XACT project before base.LoadContent; every later PlaySound, StopSound,
            // GetVolume and SetVolume call uses the "xact" name.
            LoadXACT(@"xact", "audio.xml");
            base.LoadContent();
        }

        /// <summary>
        /// utility method for pausing from several sources
        /// </summary>
        public void PauseUnpause()
        {
            // Each board's flag is flipped on its own, so a call with only _boards1 present
            // (single screen) toggles just that board.
            if (_boards1 != null) _boards1.PAUSED = !_boards1.PAUSED;
            if (_boards2 != null) _boards2.PAUSED = !_boards2.PAUSED;
        }

        /// <summary>
        /// Update game logic
        /// </summary>
        /// <param name="gameTime">game time</param>
        protected override void Update(GameTime gameTime)
        {
            // Fires once when the game stops being a trial while TRIALMODE is still set. Clearing
            // TRIALMODE first stops the reload from repeating on later frames.
            if (!Guide.IsTrialMode && TRIALMODE)
            {
                TRIALMODE = false;
                Engine.ContentLoader contentOp = MainMenuLoader;
                // If no language was chosen yet, the unlock returns to the language menu instead
                // of the main menu.
                if (!_languageselected) contentOp = LanguageSelectLoader;
                // A running tutorial is not interrupted. Any other game, or no game at all, is
                // cleared and reloaded so the full-version menus replace the trial ones.
                if (_boards1 != null && !_boards1.IsTutorial)
                    LoadNewContent(Engine.LoadingScreenMode.WithMenuReturn, contentOp, EngineClearMode.FullClear);
                else if (_boards1 == null)
                    LoadNewContent(Engine.LoadingScreenMode.WithMenuReturn, contentOp, EngineClearMode.FullClear);
            }
            base.Update(gameTime);
            if (IsActive)
            {
                // Manage highscores availability through storage saving device
                if (GlobalSaveDevice != null && GlobalSaveDevice.HasValidStorageDevice)
                {
                    // Scores are reloaded only when availability switches from false to true, not
                    // on every frame the device is valid.
                    if (!_highscores.Available)
                    {
                        _highscores.Available = true;
                        _highscores.Load();
                    }
                }
                else
                {
                    // A missing or lost device marks scores unavailable. The next frame with a
                    // valid device reloads them through the branch above.
                    _highscores.Available = false;
                }
                // Checking if there is a storage device available
                if (_savedevice != null && !_savedevice.HasValidStorageDevice)
                    _existsavegamechecked = false;
            }
        }

        /// <summary>
        /// Overrides the engine's ClearEnd hook and adds the shared save device back to
        /// EngineComponents, so it survives the FullClear used for every scene change.
        /// </summary>
        protected override void ClearEnd()
        {
            EngineComponents.Add(_savedevice); // re-adding save device
        }

        #region Scene Loaders

        /// <summary>
        /// Language Selection Screen
        /// </summary>
        public void LanguageSelectLoader()
        {
            // The menu file has no parent menu (null), so there is no menu to go back to from
            // here.
            AddMenu("langselect", new Menu2D(this, "Ents/menus/idioma.xml", null));
            // All three language actions do the same steps: mark the choice, set Locales.Default,
            // then load the main menu with a full clear.
            SetMenuItemAction("langselect", "english", delegate
            {
                _languageselected = true;
                Locales.Default = Languages.English;
                LoadNewContent(Engine.LoadingScreenMode.WithMenuReturn,
                    MainMenuLoader, EngineClearMode.FullClear);
            });
            SetMenuItemAction("langselect", "spanish", delegate
            {
                _languageselected = true;
                Locales.Default = Languages.Spanish;
                LoadNewContent(Engine.LoadingScreenMode.WithMenuReturn,
                    MainMenuLoader, EngineClearMode.FullClear);
            });
            SetMenuItemAction("langselect", "italiano", delegate
            {
                _languageselected = true;
                Locales.Default = Languages.Italian;
                LoadNewContent(Engine.LoadingScreenMode.WithMenuReturn,
                    MainMenuLoader, EngineClearMode.FullClear);
            });
            ShowMenu("langselect");
        }
        /// <summary>
        /// Loads the main menu into the engine
        /// </summary>
        public void MainMenuLoader()
        {
            // Built per call, but delegate equality compares target and method, so the -= in the
            // single action removes a handler added by an earlier main menu load.
            EventHandler<GameControllerOwnerChangedEventArgs> changeOwnerHandler = new EventHandler<GameControllerOwnerChangedEventArgs>(OnControllerGamerChanged);

            // Dropping both boards tells Update's unlock check and PauseUnpause that no game is
            // running while the menus are shown.
            _boards1 = null;
            _boards2 = null;
            StopSound("xact", "theme");
            // Loads scores each time the main menu is built, as well as in Update and in the
            // scores action.
            _highscores.Load();
            HowToPlayScreen = new HelpScreen(this);
            HowToPlayScreen.LoadContent();

            CreditsScreen = new CreditsScreen(this);
            CreditsScreen.LoadContent();
            // Trial and full versions use different menu files. Only the trial menu gets the buy
            // action below.
            if (Guide.IsTrialMode)
                AddMenu("mainmenu", new Menu2D(this, @"Ents/menus/mainmenutrial.xml", null));
            else
                AddMenu("mainmenu", new Menu2D(this, @"Ents/menus/mainmenu.xml", null));
            SetMenuItemAction("mainmenu", "play", delegate
            {
                ShowMenu("menuplay");
            });
            SetMenuItemAction("mainmenu", "help", delegate
            {
                CloseMenu();
                // The help screen is drawn on the "alwaysontop" layer after the menu closes; it is
                // not a menu entry.
                RegisterDrawable2DEntity(HowToPlayScreen, "alwaysontop");
            });
            SetMenuItemAction("mainmenu", "scores", delegate
            {
                CloseMenu();
                RegisterDrawable2DEntity(_highscores);
                _highscores.Load();
                // Scores are reloaded and the page is set to 1 each time the screen opens, so it
                // does not reopen on the page last viewed.
                _highscores.Page = 1; // resetting page to page 1
            });
            // comprobamos si existe algún dispositivo válido
            SetMenuItemEnabler("mainmenu", "scores", delegate
            {
                // The scores item is enabled only while a valid storage device exists; the same
                // check controls Scores.Available in Update.
                return (_savedevice != null && _savedevice.HasValidStorageDevice);
            });
            SetMenuItemAction("mainmenu", "credits", delegate
            {
                CloseMenu(); 
                RegisterDrawable2DEntity(this.CreditsScreen, "alwaysontop");
            });
            // Copies the current XACT category volumes into the two sliders before showing the
            // options menu, so the sliders start at the live values.
            SetMenuItemAction("mainmenu", "options", delegate
            {
                ((MenuItem2DMovableControl)Menus["optionsmenu"].Items["musiccontrol"]).Value = GetVolume(@"xact", "Music");
                ((MenuItem2DMovableControl)Menus["optionsmenu"].Items["fxcontrol"]).Value = GetVolume(@"xact", "Default");
                ShowMenu("optionsmenu");
            });
            if (Guide.IsTrialMode)
                SetMenuItemAction("mainmenu", "buy", delegate
                {
                    // The purchase is made for the controller that selected this item
                    // (ActionOwner).
                    Menus["mainmenu"].ActionOwner.BuyGame();
                });
            SetMenuItemAction("mainmenu", "exit", delegate
            {
                Exit();
            });
            
            // "mainmenu" is given as the parent, so backing out of the play menu returns to the
            // main menu.
            AddMenu("menuplay", new Menu2D(this, @"Ents/menus/newgamemenu.xml", "mainmenu"));
            SetMenuItemAction("menuplay", "tutorial", delegate
            {
                // The tutorial gives both Pinky and Blocks to the controller that picked it.
                ControlPinkyA = Menus["menuplay"].ActionOwner;
                ControlBlocksA = Menus["menuplay"].ActionOwner;
                LoadNewContent(Engine.LoadingScreenMode.WithMenuReturn, delegate
                {
                    PlayGameLoaderSingleScreen(@"levels/tutorial.txt", DifficultyLevel.Tutorial);
                }, EngineClearMode.FullClear);
            });
            SetMenuItemAction("menuplay", "single", delegate
            {
                // Stores the controller that chose single play. The continue check and action
                // later read its signed-in gamer from this field.
                _singlegameownerpi = CurrentMenu.ActionOwner;

                // create a new handler for the method and add it to the event

                GameController owner = Controls.GetPlayerController(_singlegameownerpi);

                // Subscribing here means a gamer signing in or out on the owning controller clears
                // the cached save check, so the continue option is re-evaluated for the new
                // gamertag. The handler is taken off first, so choosing single play again
                // leaves one subscription.
                owner.OwnerChanged -= changeOwnerHandler;
                // The new handler only clears _existsavegamechecked, which makes the continue
                // enabler look at storage again.
                owner.OwnerChanged += changeOwnerHandler;

                // Clears the cached result so the continue option checks storage again for the
                // controller that just chose single play.
                _existsavegamechecked = false;
                // The continue-or-new menu is shown to the owning controller only.
                ShowMenu("singlecontinueornew", owner);
            });
            AddMenu("singlecontinueornew", new Menu2D(this, @"Ents/menus/NewGameSingleContinueOrNew.xml", "menuplay"));
            SetMenuItemAction("singlecontinueornew", "continue", delegate
            {
                // The gamertag prefixes both save file names: gamertag + "_single.sav" and
                // gamertag + "_savedboards.sav".
                string gamertag = _singlegameownerpi.GetSignedInGamer().Gamertag;

                // Both files are parsed before any game loads. If either fails, the player is
                // notified and the code tries to delete both files.
                if (!SaveGameOk(gamertag))
                {
                    _singlegameownerpi.Notification(@"I/O Error", @"Corrupted file detected. Trying to delete. Returning to Main Menu.");
                    // Any exception from opening the container or deleting the files is caught and
                    // ignored; the main menu is loaded next either way.
                    try
                    {
                        using (StorageContainer container =
                                            GlobalSaveDevice.Device.OpenContainer(GlobalSaveDevice.StorageContainerName))
                        {
                            string boardsdata = Path.Combine(container.Path, gamertag + @"_savedboards.sav");
                            string gamedata = Path.Combine(container.Path, gamertag + @"_single.sav");
                            File.Delete(boardsdata);
                            File.Delete(gamedata);
                        }
                    }
                    catch (Exception)
                    {
                    }
                    // Returning to the main menu rebuilds the single-play menus and drops the
                    // boards.
                    LoadNewContent(Engine.LoadingScreenMode.WithMenuReturn, MainMenuLoader, EngineClearMode.FullClear);
                }
                else
                {
                    // A resumed game gives both roles to the gamer who owns the save.
                    ControlPinkyA = _singlegameownerpi;
                    ControlBlocksA = _singlegameownerpi;
                    LoadNewContent(Engine.LoadingScreenMode.WithMenuReturn, delegate
                    {
                        // Passes null as the levels file and Normal as the difficulty; new games
                        // pass a level file path instead.
                        PlayGameLoaderSingleScreen(null, DifficultyLevel.Normal);
                    }, EngineClearMode.FullClear);
                }
            });
            // The enabler checks the cheapest conditions first: a signed-in gamer, a valid device,
            // and not trial mode. It touches storage only when no cached answer exists.
            SetMenuItemEnabler("singlecontinueornew", "continue",
                delegate
                {
                    if (_singlegameownerpi.GetSignedInGamer() == null)
                        return false;
                    if (!GlobalSaveDevice.HasValidStorageDevice) return false;
                    if (TRIALMODE) return false;
                    // The file-existence result is cached until something resets
                    // _existsavegamechecked: choosing single play, a change of owner on the
                    // controller, or a lost device in Update.
                    if (!_existsavegamechecked)
                    {
                        string gamertag = _singlegameownerpi.GetSignedInGamer().Gamertag;

                        // Continue is offered only when both save files exist. One file without
                        // the other counts as no save.
                        _existsavegame = ((_savedevice != null) &&
                            _savedevice.HasValidStorageDevice &&
                            _savedevice.FileExists(gamertag + @"_single.sav") &&
                            _savedevice.FileExists(gamertag + @"_savedboards.sav"));
                        _existsavegamechecked = true;
                    }
                    return _existsavegame;
                });
            SetMenuItemAction("singlecontinueornew", "newgame", delegate
            {
                // A new game goes to difficulty selection. Its parent is "singlecontinueornew", so
                // backing out returns there.
                ShowMenu("singledifficulty");
            });
            AddMenu("singledifficulty", new Menu2D(this, @"Ents/menus/NewGameSingleDificult.xml", "singlecontinueornew"));
            SetMenuItemAction("singledifficulty", "easy", delegate
            {
                // Each difficulty action gives both roles to the controller that chose it. The
                // level file depends only on trial state: singledemo.txt in trial, single.txt
                // otherwise.
                ControlPinkyA = Menus["singledifficulty"].ActionOwner;
                ControlBlocksA = Menus["singledifficulty"].ActionOwner;
                if (Guide.IsTrialMode)
                {
                    LoadNewContent(Engine.LoadingScreenMode.WithMenuReturn, delegate
                    {
                        PlayGameLoaderSingleScreen(@"levels/singledemo.txt", DifficultyLevel.Easy);
                    }, EngineClearMode.FullClear);
                }
                else
                {
                    LoadNewContent(Engine.LoadingScreenMode.WithMenuReturn, delegate
                    {
                        PlayGameLoaderSingleScreen(@"levels/single.txt", DifficultyLevel.Easy);
                    }, EngineClearMode.FullClear);
                }
            });
            // Same steps as easy, with DifficultyLevel.Normal passed to the board.
            SetMenuItemAction("singledifficulty", "normal", delegate
            {
                ControlPinkyA = Menus["singledifficulty"].ActionOwner;
                ControlBlocksA = Menus["singledifficulty"].ActionOwner;
                if (Guide.IsTrialMode)
                {
                    LoadNewContent(Engine.LoadingScreenMode.WithMenuReturn, delegate
                    {
                        PlayGameLoaderSingleScreen(@"levels/singledemo.txt", DifficultyLevel.Normal);
                    }, EngineClearMode.FullClear);
                }
                else
                {
                    LoadNewContent(Engine.LoadingScreenMode.WithMenuReturn, delegate
                    {
                        PlayGameLoaderSingleScreen(@"levels/single.txt", DifficultyLevel.Normal);
                    }, EngineClearMode.FullClear);
                }
            });
            // Same steps as easy, with DifficultyLevel.Hard passed to the board.
            SetMenuItemAction("singledifficulty", "hard", delegate
            {
                ControlPinkyA = Menus["singledifficulty"].ActionOwner;
                ControlBlocksA = Menus["singledifficulty"].ActionOwner;
                if (Guide.IsTrialMode)
                {
                    LoadNewContent(Engine.LoadingScreenMode.WithMenuReturn, delegate
                    {
                        PlayGameLoaderSingleScreen(@"levels/singledemo.txt", DifficultyLevel.Hard);
                    }, EngineClearMode.FullClear);
                }
                else
                {
                    LoadNewContent(Engine.LoadingScreenMode.WithMenuReturn, delegate
                    {
                        PlayGameLoaderSingleScreen(@"levels/single.txt", DifficultyLevel.Hard);
                    }, EngineClearMode.FullClear);
                }
            });
            SetMenuItemAction("menuplay", "multi", delegate
            {
                // Multiplayer first loads the lobby scene, where the controllers for the shared
                // device are chosen.
                LoadNewContent(Engine.LoadingScreenMode.WithMenuReturn, LocalMultiplayerSelectionScreen, EngineClearMode.FullClear);
            });

            AddMenu("optionsmenu", new Menu2D(this, @"Ents/menus/optionsmenu.xml", "mainmenu"));
            // The slider actions write their value back to the XACT category at once. The effects
            // slider also plays a sample sound so the new level can be heard.
            SetMenuItemAction("optionsmenu", "musiccontrol", delegate
            {
                SetVolume(@"xact", "Music", ((MenuItem2DMovableControl)Menus["optionsmenu"].Items["musiccontrol"]).Value);
            });
            SetMenuItemAction("optionsmenu", "fxcontrol", delegate
            {
                SetVolume(@"xact", "Default", ((MenuItem2DMovableControl)Menus["optionsmenu"].Items["fxcontrol"]).Value);
                PlaySound(@"xact", "sb1", "block");
            });
            // Shows the main menu only after all menus and actions are registered, since the
            // actions refer to menus by name.
            ShowMenu("mainmenu");
        }


        /// <summary>
        /// Shows the local multiplayer selection screen so the user can choose the players taking part in sharing the device
        /// </summary>
        private void LocalMultiplayerSelectionScreen()
        {
            // The lobby gets StartGameMulti as its content loader and calls it once players are
            // chosen.
            LocalMultiPlayerLobby lmplobby = new LocalMultiPlayerLobby(this, new ContentLoader(StartGameMulti), true);
            RegisterDrawable2DEntity(lmplobby);
        }

        /// <summary>
        /// Starts a multiplayer localgame (locally shared in one or two screens with each player having his own controller)
        /// </summary>
        private void StartGameMulti()
        {
            // ISDUALSCREEN is read as it stands when this runs. Without dual screen, the
            // multiplayer choice becomes a single-screen game on Normal difficulty.
            if (!ISDUALSCREEN)
            {
                if (Guide.IsTrialMode)
                    PlayGameLoaderSingleScreen(@"levels/singledemo.txt", DifficultyLevel.Normal);
                else PlayGameLoaderSingleScreen(@"levels/single.txt", DifficultyLevel.Normal);
            }
            else
            {
                // In dual-screen mode the players also choose normal or time attack. The menu has
                // no parent, so there is no back step.
                AddMenu("multimode", new Menu2D(this, @"Ents/menus/NewGameMultiType.xml", null));
                if (Guide.IsTrialMode)
                {
                    SetMenuItemAction("multimode", "normal", delegate
                    {
                        LoadNewContent(Engine.LoadingScreenMode.WithMenuReturn, delegate
                        {
                            // The time attack flag is set inside the loading delegate, before
                            // PlayGameLoaderMultiScreen builds the boards.
                            ISTIMEATTACKRUN = false;
                            PlayGameLoaderMultiScreen(@"levels/singledemo.txt");
                        }, EngineClearMode.FullClear);
                    });
                    SetMenuItemAction("multimode", "timeattack", delegate
                    {
                        LoadNewContent(Engine.LoadingScreenMode.WithMenuReturn, delegate
                        {
                            ISTIMEATTACKRUN = true;
                            PlayGameLoaderMultiScreen(@"levels/multiTAdemo.txt");
                        }, EngineClearMode.FullClear);
                    });
                }
                else
                {
                    // The full version uses multi.txt for normal play and multiTA.txt for time
                    // attack. The trial branch above uses singledemo.txt and multiTAdemo.txt.
                    SetMenuItemAction("multimode", "normal", delegate
                    {
                        LoadNewContent(Engine.LoadingScreenMode.WithMenuReturn, delegate
                        {
                            ISTIMEATTACKRUN = false;
                            PlayGameLoaderMultiScreen(@"levels/multi.txt");
                        }, EngineClearMode.FullClear);
                    });
                    SetMenuItemAction("multimode", "timeattack", delegate
                    {
                        LoadNewContent(Engine.LoadingScreenMode.WithMenuReturn, delegate
                        {
                            ISTIMEATTACKRUN = true;
                            PlayGameLoaderMultiScreen(@"levels/multiTA.txt");
                        }, EngineClearMode.FullClear);
                    });
                }
                ShowMenu("multimode");
            }
        }


        /// <summary>
        /// Starts a one player game
        /// </summary>
        /// <param name="levels">level file name</param>
        /// <param name="difficulty">the game difficulty</param>
        private void PlayGameLoaderSingleScreen(string levels, DifficultyLevel difficulty)
        {
            // Resets both mode flags, so a single-screen game, including one started from the
            // multiplayer lobby, never runs as time attack or dual screen.
            ISTIMEATTACKRUN = false;
            ISDUALSCREEN = false;
            // Scene menus are added after the full clear. "gamepause" has no parent, and the
            // in-game options menu below names it as its parent.
            AddMenu("gamepause", new Menu2D(this, @"Ents/menus/singlegamepausemenu.xml", null));
            SetMenuItemAction("gamepause", "continue", delegate
            {
                CloseMenu();
                // Continue unpauses _boards1 and also _boards2 when a second board exists.
                _boards1.PAUSED = false;
                if (_boards2 != null) _boards2.PAUSED = false;
            });
            SetMenuItemAction("gamepause", "exit", delegate
            {
                StopSound(@"xact", "theme");
                // Before returning to the main menu, the run is recorded as a score using the
                // board number plus one. For example, leaving while CurrentBoard.ID is 4 records
                // 5. The name is the localized "ANONYMOUS" when no gamer is signed in.
                if (ControlPinkyA.GetSignedInGamer() == null)
                    this.Scores.AddSingle(Locales.GetString("ANONYMOUS"), _boards1.CurrentBoard.ID + 1, _boards1.Difficulty, _boards1.Hash);
                else this.Scores.AddSingle(ControlPinkyA.GetName(), _boards1.CurrentBoard.ID + 1, _boards1.Difficulty, _boards1.Hash);
                LoadNewContent(Engine.LoadingScreenMode.WithMenuReturn, MainMenuLoader, EngineClearMode.FullClear);
            });
            SetMenuItemAction("gamepause", "options", delegate
            {
                ((MenuItem2DMovableControl)Menus["optionsmenu"].Items["musiccontrol"]).Value = GetVolume(@"xact", "Music");
                ((MenuItem2DMovableControl)Menus["optionsmenu"].Items["fxcontrol"]).Value = GetVolume(@"xact", "Default");
                ShowMenu("optionsmenu");
            });


            // Replaces the main menu's options menu with the in-game version, whose parent is the
            // pause menu, so backing out returns to the pause menu.
            AddMenu("optionsmenu", new Menu2D(this, @"Ents/menus/gameoptionsmenu.xml", "gamepause"));
            SetMenuItemAction("optionsmenu", "musiccontrol", delegate
            {
                SetVolume(@"xact", "Music", ((MenuItem2DMovableControl)Menus["optionsmenu"].Items["musiccontrol"]).Value);
            });
            SetMenuItemAction("optionsmenu", "fxcontrol", delegate
            {
                SetVolume(@"xact", "Default", ((MenuItem2DMovableControl)Menus["optionsmenu"].Items["fxcontrol"]).Value);
                PlaySound(@"xact", "sb1", "block");
            });

            // Adding player cameras

            AddCamera("playeronescore", new Camera2D(this, "playeronescore", new Rectangle(0, 0,
                275, 720), new Rectangle(-1000, 0, 275, 720)), 5);
            // The 1280x720 screen is split into a 275-pixel score strip at x 0 and a 1005-pixel
            // game area from x 275 to x 1280.
            AddCamera("playeronegame", new Camera2D(this, "playeronegame", new Rectangle(275, 0,
                1005, 720), new Rectangle(275, 0, 1005, 720)), 6);
            
            // Adding boards
            
            _boards1 = new Boards(this, levels, Cameras2D["playeronegame"], Cameras2D["playeronescore"],
                Cameras2D["fullscreen"], ControlPinkyA, ControlBlocksA, difficulty);
            // Board one is drawn through the "playeronegame" camera, and PauseUnpause, IsGameOver
            // and the pause menu use it.
            RegisterDrawable2DEntity(_boards1, "playeronegame");
        }

        /// <summary>
        /// Starts a multiplayer game locally (two players in same device)
        /// </summary>
        /// <param name="levels">level file name</param>
        private void PlayGameLoaderMultiScreen(string levels)
        {
            // The multiplayer pause menu's exit goes straight to the main menu and records no
            // score.
            AddMenu("gamepause", new Menu2D(this, @"Ents/menus/multigamepausemenu.xml", null));
            SetMenuItemAction("gamepause", "continue", delegate
            {
                CloseMenu();
                _boards1.PAUSED = false;
                if (_boards2 != null) _boards2.PAUSED = false;
            });
            SetMenuItemAction("gamepause", "exit", delegate
            {
                LoadNewContent(Engine.LoadingScreenMode.WithMenuReturn, MainMenuLoader, EngineClearMode.FullClear);
            });

            SetMenuItemAction("gamepause", "options", delegate
            {
                ((MenuItem2DMovableControl)Menus["optionsmenu"].Items["musiccontrol"]).Value = GetVolume(@"xact", "Music");
                ((MenuItem2DMovableControl)Menus["optionsmenu"].Items["fxcontrol"]).Value = GetVolume(@"xact", "Default");
                ShowMenu("optionsmenu");
            });

            AddMenu("optionsmenu", new Menu2D(this, @"Ents/menus/gameoptionsmenu.xml", "gamepause"));
            SetMenuItemAction("optionsmenu", "musiccontrol", delegate
            {
                SetVolume(@"xact", "Music", ((MenuItem2DMovableControl)Menus["optionsmenu"].Items["musiccontrol"]).Value);
            });
            SetMenuItemAction("optionsmenu", "fxcontrol", delegate
            {
                SetVolume(@"xact", "Default", ((MenuItem2DMovableControl)Menus["optionsmenu"].Items["fxcontrol"]).Value);
                PlaySound(@"xact", "sb1", "block");
            });

            // Camera layout on a 1280x720 screen: score strips at x 0 and x 1005, each 275 wide;
            // game areas at x 275 and x 640, each 365 wide; and one full half of 640 pixels per
            // player.
            AddCamera("playeronescore", new Camera2D(this, "playeronescore", new Rectangle(0, 0,
                275, 720), new Rectangle(-1000, 0, 275, 720)), 5);
            AddCamera("playeronegame", new Camera2D(this, "playeronegame", new Rectangle(275, 0,
                365, 720), new Rectangle(275, 0, 365, 720)), 6); // dual screen but splitted game (1)
            AddCamera("playeronefull", new Camera2D(this, "playeronefull", new Rectangle(0, 0,
                640, 720), new Rectangle(0, 0, 640, 720)), 4);

            AddCamera("playertwoscore", new Camera2D(this, "playertwoscore", new Rectangle(1005, 0,
                275, 720), new Rectangle(-2000, 0, 275, 720)), 5);
            AddCamera("playertwogame", new Camera2D(this, "playertwogame", new Rectangle(640, 0,
                365, 720), new Rectangle(640, 0, 365, 720)), 6); // dual screen but splitted game (2)
            AddCamera("playertwofull", new Camera2D(this, "playertwofull", new Rectangle(640, 0,
                640, 720), new Rectangle(640, 0, 640, 720)), 4);
            // Both boards load the same level file on Normal difficulty. Each board is given its
            // own player's game, score and full camera and its own pair of controllers.
            _boards1 = new Boards(this, levels, Cameras2D["playeronegame"], Cameras2D["playeronescore"],
                Cameras2D["playeronefull"], ControlPinkyA, ControlBlocksA, DifficultyLevel.Normal);
            _boards2 = new Boards(this, levels, Cameras2D["playertwogame"], Cameras2D["playertwoscore"],
                Cameras2D["playertwofull"], ControlPinkyB, ControlBlocksB, DifficultyLevel.Normal);
            RegisterDrawable2DEntity(_boards1, "playeronegame");
            RegisterDrawable2DEntity(_boards2, "playertwogame");
            // A separator entity from its own XML file is drawn on the top layer.
            Drawable2DEntity separator = new Drawable2DEntity(this, @"Ents/separator.xml");
            RegisterDrawable2DEntity(separator, "alwaysontop");

        }


        /// <summary>
        /// Indicates if the game has ended in both boards in single player mode
        /// or in the trial mode or in both boards in in the single time attack run
        /// </summary>
        /// <returns>If game has ended or not</returns>
        public bool IsGameOver()
        {
            // In dual screen the game is over only when both boards are over. Otherwise only
            // _boards1 counts.
            if (ISDUALSCREEN)
                return (_boards1.GAMEOVER && _boards2.GAMEOVER);
            else return _boards1.GAMEOVER;
        }

        /// <summary>
        /// Called when a trial run time is over to end both boards game
        /// </summary>
        public void TAFinished()
        {
            // Ends both boards at once, so it relies on _boards2 having been created by
            // PlayGameLoaderMultiScreen.
            _boards1.GAMEOVER = true;
            _boards2.GAMEOVER = true;
        }

        /// <summary>
        /// Shows the winning board
        /// </summary>
        public void EndScreenLoader()
        {
            // The end screen is added on the "alwaysontop" layer over the current scene; nothing
            // is cleared.
            EndScreen winningscreen = new EndScreen(this);
            RegisterDrawable2DEntity(winningscreen, "alwaysontop");
        }

        #endregion

        /// <summary>
        /// Returns true only when the boards file passes LevelFileOK and the game data file passes
        /// SaveGameDataOK. No device, or any exception while opening the container, gives false.
        /// </summary>
        private bool SaveGameOk(string gamertag)
        {
            // Without a valid device the files cannot be read, so the save is treated as not OK.
            if (!GlobalSaveDevice.HasValidStorageDevice) return false; // can't tell...

            string boardsdata = null, gamedata = null;
            try
            {
                // The container is opened only to build the two full paths from container.Path;
                // the checks below use those paths.
                using (StorageContainer container =
                            GlobalSaveDevice.Device.OpenContainer(GlobalSaveDevice.StorageContainerName))
                {
                    boardsdata = Path.Combine(container.Path, gamertag + @"_savedboards.sav");
                    gamedata = Path.Combine(container.Path, gamertag + @"_single.sav");
                }
                // && stops early, so the game data file is not parsed when the boards file already
                // fails.
                return (LevelFileOK(boardsdata) && SaveGameDataOK(gamedata));
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Deserializes the game data file as BoardSaveData through the save device. The loaded
        /// data is not kept: success means true and any exception means false.
        /// </summary>
        private bool SaveGameDataOK(string filename)
        {
            if (filename == null) return false;
            try
            {
                XmlSaveData<BoardSaveData> sdata = new XmlSaveData<BoardSaveData>(filename);
                GlobalSaveDevice.Load(sdata);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Walks the saved boards file with the same line layout the boards reader expects. Any
        /// parse error or missing row throws and returns false.
        /// </summary>
        private bool LevelFileOK(string filename)
        {
            if (filename == null) return false;
            try
            {
                using (StorageContainer container =
                                GlobalSaveDevice.Device.OpenContainer(GlobalSaveDevice.StorageContainerName))
                using (StreamReader fileIn = new StreamReader(filename))
                {
                    string line;
                    line = fileIn.ReadLine();
                    // Convert.ToInt32 throws FormatException on a non-numeric line, which the
                    // catch turns into false. A null line converts to 0 without throwing.
                    Convert.ToInt32(line); // board counter
                    line = fileIn.ReadLine();

                    // Reads records until a line equal to "+". Each record has a hash line, width,
                    // height, four more integers, height grid rows, and a closing line that is
                    // then tested against "+".
                    while (line != "+")
                    {
                        // Reaching end of file before the "+" terminator means the file was cut
                        // short.
                        if (line == null) return false; // unexpected end of file
                        fileIn.ReadLine(); // reading hash...
                        // Example record: width 10 and height 8 means eight grid rows are read
                        // after the four integer lines.
                        int width = Convert.ToInt32(fileIn.ReadLine());
                        int height = Convert.ToInt32(fileIn.ReadLine());
                        Convert.ToInt32(fileIn.ReadLine());
                        Convert.ToInt32(fileIn.ReadLine());
                        Convert.ToInt32(fileIn.ReadLine());
                        Convert.ToInt32(fileIn.ReadLine());

                        for (int j = 0; j < height; j++)
                        {
                            line = fileIn.ReadLine();
                            // A missing grid row leaves line null, so line.Length throws and the
                            // method returns false.
                            for (int i = 0; i < line.Length; i++)
                            {
                                if (i > width - 1) break;
                            }
                        }
                        // This line becomes the loop test: "+" ends the file, and anything else
                        // starts the next record.
                        line = fileIn.ReadLine(); // reading hash end marker...
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        // auxiliary method for belonging to delegate association... (events!)
        public void OnControllerGamerChanged(object sender, GameControllerOwnerChangedEventArgs args)
        {
            // Clearing the cache makes the next continue check read storage again for whoever owns
            // the controller now.
            _existsavegamechecked = false;
        }

    }
}

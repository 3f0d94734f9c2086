/*
 * Runs a chain of puzzle boards laid edge to edge. On each board one controller steers falling
 * pieces of blue and yellow blocks, and another steers the physics-driven Pinky character, who
 * must reach the far side; both roles can share one pad. LoadLevel, or LoadGame for a saved run,
 * parses a text level file into integer grids whose values code each kind of cell. Updater then
 * drives play on each update: it spawns Pinky and pieces, calls CheckBoardChange, counts down the
 * start delay, drops and moves the piece and reads Pinky's input. GoNext locks a landed piece into
 * the grid and runs CheckLines, Restart rolls the board back from _databackup, and Drawer renders
 * everything.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using ZalriRel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace PinkyVsBlocks
{
    /// <summary>
    /// Owns every board of the run plus the one shared Block and Teleport entities, whose sprites
    /// are reused to draw every cell of every board; currentboard selects the board that gets
    /// input, backups and timers.
    /// </summary>
    public class Boards : Drawable2DEntity
    {
        /// <summary>
        /// Each board's grid is allocated at this fixed size in LoadLevel, so a board's Width and
        /// Height read from the file must not exceed MAXSIZEWIDTH and MAXSIZEHEIGHT, because cells
        /// are written up to column Width-1 and row Height-1.
        /// </summary>
        public const int MAXSIZEWIDTH = 35;
        public const int MAXSIZEHEIGHT = 27;
        /// <summary>
        /// Boards in file order; the index is also the board's ID and its left-to-right position,
        /// since LoadLevel accumulates BaseX across the list.
        /// </summary>
        List<Board> _boards;
        /// <summary>
        /// Index into _boards of the board Pinky is on. It is read from the first line of the level
        /// file and then updated by CheckBoardChange as Pinky crosses into the next board.
        /// </summary>
        int currentboard;
        Pinky _pinky;
        /// <summary>
        /// Spare lives. When a death happens with this at zero, the game ends, except in
        /// time-attack runs, where it is never decremented.
        /// </summary>
        int _pinkylives;
        /// <summary>
        /// Copy of the current board's grid, Width by Height, taken on entering the board; Restart
        /// copies it back to undo placed pieces and cleared lines.
        /// </summary>
        int[,] _databackup;
        /// <summary>
        /// LinesToOpen as it was on entering the current board, restored by Restart together with
        /// _databackup.
        /// </summary>
        int _linesbackup = 0;
        PinkyvsBlocks PinkyGame;
        TextureFont tfont;

        /// <summary>
        /// The falling piece on the current board; null between boards or after Restart until
        /// GoNext promotes _nextPiece.
        /// </summary>
        Piece _currentPiece = null;
        /// <summary>
        /// The preview piece drawn in the score panel; GoNext creates one if it is null and then
        /// makes it the current piece.
        /// </summary>
        Piece _nextPiece = null;

        /// <summary>
        /// Millisecond accumulators: time since the last automatic drop, since the last
        /// stick-driven step down and since the last sideways step. _repeattime is the fixed repeat
        /// delay used only in the branches where no gamepad is connected.
        /// </summary>
        double _gravityelapsed = 0,_repeatelapseddown=0,_repeatelapsedmove=0,_repeattime=0;
        /// <summary>
        /// Level file path; null makes the full constructor resume a saved game instead.
        /// </summary>
        string _file;

        /// <summary>
        /// Set when a death or time-out happens with no lives left outside time-attack runs;
        /// Updater then stops handling play input and Drawer shows the game-over text.
        /// </summary>
        public bool GAMEOVER = false;
        /// <summary>
        /// Set once Pinky reaches the last board during a time-attack run; it hides the level
        /// banner and switches the end text to the win message.
        /// </summary>
        public bool TAWINNER = false;
        Block _block;
        Teleport teleport;
        /// <summary>
        /// World position where the teleport marker is drawn and where Pinky lands on the second A
        /// press; recomputed on each update while aiming.
        /// </summary>
        Vector2 _aimedteleport;
        /// <summary>
        /// Board column being aimed at; the clamping and wrapping in Updater keep it between 1 and
        /// Width-2, off the side columns.
        /// </summary>
        int _aimedtelecol;
        /// <summary>
        /// True once Pinky has gone past the right inner edge of the current board; it stops piece
        /// drops, moves and rotations, hides the piece, disables cooldowns and blocks teleporting.
        /// </summary>
        bool _pinkygotborders;
        /// <summary>
        /// Read after PinkyGame.PauseUnpause to decide whether to open or close the pause menu;
        /// while true, Updater disables the physics simulator and Pinky and returns early.
        /// </summary>
        public bool PAUSED = false;
        /// <summary>
        /// Milliseconds before play starts on a board: 3000, plus 4000 in the tutorial. It keeps
        /// falling below zero, and the level banner stays up until it passes -1000.
        /// </summary>
        double _countdownstart = 0;
        /// <summary>
        /// Milliseconds left on a time-attack board, set from the board's Time in seconds times
        /// 1000.
        /// </summary>
        double _timelimit;
        /// <summary>
        /// Milliseconds for which the saving notice stays on screen; it decreases on every update
        /// and the notice shows while it is positive.
        /// </summary>
        double _countdownsaving;

        /// <summary>
        /// Cameras supplied by the caller: the play field, the side score panel and the full
        /// screen.
        /// </summary>
        Camera2D _camgame;
        Camera2D _camscore;
        Camera2D _camfull;
        Texture2D _fondogame;
        Texture2D _scorebg;
        public bool IsTutorial = false;
        /// <summary>
        /// Render targets sized to the score and game cameras; the score one receives the panel
        /// background drawn once in PrerenderScoreBackground.
        /// </summary>
        RenderTarget2D _rendertargetscore;
        RenderTarget2D _rendertargetgame;
        Texture2D _resolvedbg;

        /// <summary>
        /// Which pad drives Pinky and which drives the pieces. They may be the same pad, and
        /// LoadGame sets both to the saved control index.
        /// </summary>
        PlayerIndex _playerpinky;
        PlayerIndex _playerblocks;

        /// <summary>
        /// The camera's "Fade" post-effect, pulsed by DoFade when Pinky loses a life.
        /// </summary>
        FadeEffect _fade;

        /// <summary>
        /// Set by CheckBoardChange on entering a new board; the next Drawer call glides the game
        /// camera to that board and clears it.
        /// </summary>
        bool _needchangefocus;
        /// <summary>
        /// Multiplier on the board's Speed for the automatic drop interval. Easy uses 1.5, so a
        /// Speed of 600 drops every 900 ms; Hard uses 0.7, giving 420 ms.
        /// </summary>
        float _downtimescale;
        DifficultyLevel _difficulty;
        /// <summary>
        /// Identifier of this run: the construction time in ticks as a string, replaced by the
        /// saved value in LoadGame, and passed with the score to Scores.AddSingle.
        /// </summary>
        string _gamehash;

        public List<Board> BoardsList
        {
            get
            {
                return _boards;
            }
        }

        /// <summary>
        /// Valid only after LoadLevel has filled _boards, since it indexes the list directly.
        /// </summary>
        public Board CurrentBoard
        {
            get
            {
                return _boards[currentboard];
            }
        }

        /// <summary>
        /// May be null, for example on a board whose permitted block counts are both zero.
        /// </summary>
        public Piece CurrentPiece
        {
            get
            {
                return _currentPiece;
            }
        }

        public Block BlockEnt
        {
            get
            {
                return _block;
            }
        }

        public DifficultyLevel Difficulty
        {
            get
            {
                return _difficulty;
            }
        }

        public string Hash
        {
            get
            {
                return _gamehash;
            }
        }

        /// <summary>
        /// Shared setup that does not read any board, so _boards stays null until LoadLevel or
        /// LoadGame runs; the full constructor below chains to it so _block exists before a level
        /// is parsed.
        /// </summary>
        public Boards(PinkyvsBlocks game, Camera2D cam,Camera2D camscore,Camera2D camfull)
            : base(game, null)
        {
            PinkyGame = game;
            _camgame = cam;
            _camscore = camscore;
            _camfull = camfull;

            currentboard = 0;
            // Three seconds of countdown before Pinky joins the physics world.
            _countdownstart = 3000;

            _aimedteleport = new Vector2();

            _downtimescale = 1;

            // Created first because LoadLevel and every drawing routine convert grid cells to
            // pixels with _block.Width and _block.Height.
            _block = new Block(game);
            teleport = new Teleport(game);
            game.RegisterDrawable2DEntity(_block, _camgame.Name);
            game.RegisterDrawable2DEntity(teleport, _camgame.Name, 1);

            tfont = new TextureFont(game, @"Ents/abcd.xml");
            game.RegisterDrawable2DEntity(tfont);

            // The game theme starts under the "theme" name, so Restart can stop and restart it by
            // that name.
            Engine.PlaySound("xact", "sb1", "gametheme","theme"); 

            // The current DateTime ticks give each new run a distinct hash string.
            _gamehash = Convert.ToString(DateTime.Now.Ticks);
        }
        
        /// <summary>
        /// With a null filename the run is resumed for the gamer signed in on Pinky's pad, and
        /// LoadGame applies the saved difficulty itself. Otherwise the level file is parsed and the
        /// chosen difficulty is applied afterwards, because SetDifficulty changes the lives and the
        /// countdown that the board setup uses.
        /// </summary>
        public Boards(PinkyvsBlocks game, string filename, Camera2D cam,Camera2D camscore,Camera2D camfull,PlayerIndex playerpinky,PlayerIndex playerblocks,DifficultyLevel difficulty)
            : this(game,cam,camscore,camfull)
        {
            _difficulty = difficulty;
            _playerpinky = playerpinky;
            _playerblocks = playerblocks;
            _file = filename;
            if (_file == null)
            {
                LoadGame(_playerpinky.GetSignedInGamer().Gamertag);
            }
            else
            {
                LoadLevel(filename);
                SetDifficulty(difficulty);
            }
        }

        /// <summary>
        /// Sets lives, the tutorial flag and the drop-speed scale for the difficulty. The tutorial
        /// adds four seconds to the current start countdown rather than replacing it, so from the
        /// constructor's 3000 it becomes 7000 ms.
        /// </summary>
        public void SetDifficulty(DifficultyLevel difficulty)
        {
            switch (difficulty)
            {
                case DifficultyLevel.Tutorial:
                    IsTutorial = true;
                    _countdownstart += 4000;
                    _pinkylives = 15;
                    _downtimescale = 1;
                    break;
                case DifficultyLevel.Easy:
                    IsTutorial = false;
                    _pinkylives = 5;
                    _downtimescale = 1.5f;
                    break;
                case DifficultyLevel.Normal:
                    IsTutorial = false;
                    _pinkylives = 3;
                    _downtimescale = 1;
                    break;
                case DifficultyLevel.Hard:
                    IsTutorial = false;
                    _pinkylives = 3;
                    _downtimescale = 0.7f;
                    break;
            }
            // Time-attack runs never spend lives, since every decrement checks ISTIMEATTACKRUN, so
            // the count is held at zero there.
            if (PinkyGame.ISTIMEATTACKRUN)
            {
                _pinkylives = 0;
            }
        }

        /// <summary>
        /// Restores a single-player run from two files in the storage container: the board text
        /// written by SaveLevel, parsed first so that _boards exists, then the XML player record
        /// from SaveGame. Any exception while reading either one shows an I/O notification and
        /// returns to the main menu.
        /// </summary>
        public void LoadGame(string gamertag)
        {
            // Without a usable storage device nothing can be read, so the player is sent back to
            // the menu at once.
            if (!PinkyGame.GlobalSaveDevice.HasValidStorageDevice)
            {
                GuideHelper.Notification(_playerpinky, @"I/O Error", @"Error finding game files. Returning to main menu.");
                Engine.LoadNewContent(Engine.LoadingScreenMode.Show, PinkyGame.MainMenuLoader, EngineClearMode.FullClear);
                return;
            }

            try
            {
                using (StorageContainer container = PinkyGame.GlobalSaveDevice.Device.OpenContainer(PinkyGame.GlobalSaveDevice.StorageContainerName))
                {
                    string filename = Path.Combine(container.Path, gamertag + @"_savedboards.sav");
                    LoadLevel(filename);
                }

                XmlSaveData<BoardSaveData> boarddata = new XmlSaveData<BoardSaveData>(gamertag + "_single.sav");
                PinkyGame.GlobalSaveDevice.Load(boarddata);

                // Saves are only written when both roles use the same pad, so the one stored index
                // is given to both.
                _playerpinky = boarddata.Data.Control;
                _playerblocks = boarddata.Data.Control;

                _difficulty = boarddata.Data.Difficulty;
                // SetDifficulty also sets _pinkylives, but the saved count below overwrites it; it
                // is still needed for the drop scale, the tutorial flag and the tutorial's extra
                // countdown.
                SetDifficulty(_difficulty);

                // Pinky is built here with the saved lives and registered before his position,
                // velocity and cooldowns are restored. Because _pinky is then non-null, Updater
                // does not call PinkySpawn over it.
                _pinky = new Pinky(Engine, boarddata.Data.PinkyLives, _camscore, this);
                Engine.RegisterPhysical2DEntity(_pinky, _camgame.Name);
                _pinky.PBody.Position = boarddata.Data.PinkyLocation;
                _pinky.PBody.LinearVelocity.Y = boarddata.Data.PinkyLinearVelocity;
                _pinky.SuperJumpCD = boarddata.Data.PinkySuperjumpCD;
                _pinky.TeleportCD = boarddata.Data.PinkyTeleportCD;
                _pinky.FacingLeft = false;
               
                // Both pieces are cleared so that GoNext below creates a fresh current piece and
                // preview without stamping anything into the grid.
                _nextPiece = null;

                _currentPiece = null;
                
                currentboard = boarddata.Data.CurrentBoard;
                Board board = _boards[currentboard];

                _pinkylives = boarddata.Data.PinkyLives;
                _gamehash = boarddata.Data.Hash;

                // Seals the entrance column of every board up to and including the current one, as
                // CheckBoardChange would have done on the way there.
                for (int i = 0; i <= currentboard; i++)
                {
                    ClosePass(i);
                }

                // Creates the pieces for the restored board; with no current piece it only runs
                // CheckLines and sets up new pieces.
                GoNext();
            }
            catch (Exception)
            {
                // Any failure in opening the container, parsing, loading the XML or indexing the
                // boards ends here.
                GuideHelper.Notification(_playerpinky, @"I/O Error", @"Error with game files. Returning to main menu.");
                Engine.LoadNewContent(Engine.LoadingScreenMode.Show, PinkyGame.MainMenuLoader, EngineClearMode.FullClear);
            }
        }

        /// <summary>
        /// Writes the player record to gamertag_single.sav and then the board layouts through
        /// SaveLevel. It returns without writing when there is no storage device or when Pinky's
        /// pad has no signed-in gamer.
        /// </summary>
        public void SaveGame()
        {
            if (!PinkyGame.GlobalSaveDevice.HasValidStorageDevice)
            {
                return;
            }

            SignedInGamer gamer = _playerpinky.GetSignedInGamer();
            if (gamer == null)
            {
                return;
            }

            XmlSaveData<BoardSaveData> boarddata = new XmlSaveData<BoardSaveData>(gamer.Gamertag + "_single.sav");

            BoardSaveData data = new BoardSaveData();
            data.CurrentBoard = currentboard;
            data.PieceLocation = _currentPiece.Location;
            data.PinkyLinearVelocity = _pinky.PBody.LinearVelocity.Y;
            data.PinkySuperjumpCD = _pinky.SuperJumpCD;
            data.PinkyTeleportCD = _pinky.TeleportCD;
            data.PinkyLives = _pinkylives;
            data.PinkyLocation = _pinky.Location;
            data.Difficulty = _difficulty;
            data.Control = _playerpinky;
            data.Hash = _gamehash;
            boarddata.Data = data;

            PinkyGame.GlobalSaveDevice.Save(boarddata);

            // The same gamertag prefix is used so LoadGame finds both files.
            SaveLevel(gamer.Gamertag);
        }

        /// <summary>
        /// Writes the current state of every board in the text format LoadLevel reads: the current
        /// board index, then for each board its description, permitted-block digits, Width, Height,
        /// Speed, LinesToOpen, Time, DesplY and Height rows of cell characters, and finally a "+"
        /// line. Grids are written as they are now, so placed blocks, cleared lines and sealed
        /// entrances persist.
        /// </summary>
        public void SaveLevel(string gamertag)
        {
            if (!PinkyGame.GlobalSaveDevice.HasValidStorageDevice)
            {
                return;
            }

            using (StorageContainer container = PinkyGame.GlobalSaveDevice.Device.OpenContainer(PinkyGame.GlobalSaveDevice.StorageContainerName))
            {
                string filename = Path.Combine(container.Path, gamertag + "_savedboards.sav");

                TextWriter twriter = new StreamWriter(filename);
                twriter.WriteLine(currentboard + "");

                for (int i = 0; i < _boards.Count; i++)
                {
                    Board board = _boards[i];

                    twriter.WriteLine(board.Description);

                    // Concatenates the two permitted counts as digits; for example {2, 1} becomes
                    // "21", which LoadLevel splits back one character at a time.
                    string perblocks = "";
                    for (int j = 0; j < board.PermittedBlocks.Length; j++)
                    {
                        perblocks += board.PermittedBlocks[j];
                    }
                    twriter.WriteLine(perblocks);

                    twriter.WriteLine(board.Width);
                    twriter.WriteLine(board.Height);
                    twriter.WriteLine(board.Speed);
                    // The remaining count is written, so after a reload it is also the board's new
                    // TotalLinesToOpen.
                    twriter.WriteLine(board.LinesToOpen);
                    twriter.WriteLine(board.Time);
                    twriter.WriteLine(board.DesplY);

                    for (int j = 0; j < board.Height; j++)
                    {
                        string line = "";
                        for (int k = 0; k < board.Width; k++)
                        {
                            // On boards without a teleport entry, the spawn cell is written as 's'
                            // when it holds an open pass value 9 and as 'S' otherwise, so
                            // LoadLevel restores both the spawn point and the cell.
                            if ((k == board.Spawn.X) && (j == board.Spawn.Y) && !board.Teleported)
                            {
                                if (board.Data[k, j] == 9)
                                {
                                    line += "s";
                                }
                                else
                                {
                                    line += "S";
                                }
                            }
                            else
                            {
                                // Maps cell values back to characters: 0 to a space, 8 and 200 to
                                // '#', 10 to 'w', a closed gate 100 to 'P' and 201 to 't'. Other
                                // values are written as their number, such as a blue block 2 as
                                // "2", which LoadLevel's default case reads back by subtracting 48
                                // from the character code.
                                switch (board.Data[k, j])
                                {
                                    case 0:
                                        line += " ";
                                        break;
                                    case 8:
                                        line += "#";
                                        break;
                                    case 9:
                                        // A value 9 at the pass becomes 'P' again. In column 0 it
                                        // is the entrance and is written as wall, because
                                        // LoadLevel reopens column 0 at the incoming row from the
                                        // previous board's pass.
                                        if ((k == board.Pass.X) && (j == board.Pass.Y))
                                        {
                                            line += "P";
                                        }
                                        else if (k == 0)
                                        {
                                            line += "#";
                                        }
                                        else
                                        {
                                            line += "9";
                                        }
                                        break;
                                    case 10:
                                        line += "w";
                                        break;
                                    case 100:
                                        line += "P";
                                        break;
                                    case 200:
                                        line += "#";
                                        break;
                                    case 201:
                                        line += "t";
                                        break;
                                    default:
                                        line+=board.Data[k,j];
                                        break;
                                }
                            }
                        }
                        twriter.WriteLine(line);
                    }
                }
                // The "+" line is what stops LoadLevel's board loop.
                twriter.WriteLine("+");

                twriter.Close();
            }
        }

        /// <summary>
        /// Rebuilds _boards from a level file. Boards are placed left to right, BaseX being the
        /// running total of earlier widths in pixels and BaseY coming from DesplY. Each board after
        /// the first gets an entrance in column 0 aligned with the previous board's exit. At the
        /// end the current board is snapshotted for Restart and its time limit is set.
        /// </summary>
        public void LoadLevel(string filename)
        {
            using StreamReader sreader = new StreamReader(filename);

            _boards = new List<Board>();
            int basex = 0;
            int basey = 0;

            string line = sreader.ReadLine();
            currentboard = Convert.ToInt32(line);
            
            line = sreader.ReadLine();
            int count = 0;
            // Each pass through this loop reads one board; the line in hand at the top is that
            // board's description key.
            while (line != "+")
            {
                Board board = new Board();
                // Always allocated at the maximum size; only the top-left Width by Height region
                // is used.
                board.Data = new int[MAXSIZEWIDTH, MAXSIZEHEIGHT];
                board.BaseX = basex;
                board.BaseY = basey;
                board.ID = count;
                // Two counts: the most blue and the most yellow blocks a piece on this board may
                // get. Each character is one digit, and digits outside 0 to 2 are stored as 0.
                board.PermittedBlocks = new int[2];
                // The description is kept as the localized text for the key on this line.
                board.Description = PinkyGame.Locales.GetString(line);

                string differentpieces = sreader.ReadLine();
                for (int i = 0; i < differentpieces.Length; i++)
                {
                    board.PermittedBlocks[i] = Convert.ToInt32(differentpieces[i]+"");
                    if (board.PermittedBlocks[i] < 0 || board.PermittedBlocks[i] > 2)
                    {
                        board.PermittedBlocks[i] = 0;
                    }
                }
                board.Width = Convert.ToInt32(sreader.ReadLine());
                board.Height = Convert.ToInt32(sreader.ReadLine());
                board.Speed = Convert.ToInt32(sreader.ReadLine());
                board.LinesToOpen = Convert.ToInt32(sreader.ReadLine());
                board.Time = Convert.ToInt32(sreader.ReadLine());
                // A positive Time, in seconds, makes the board time-attack; Updater then counts
                // _timelimit down and treats reaching zero like a death.
                if (board.Time > 0)
                {
                    board.IsTimeAttack = true;
                }
                // Keeps the original count, since LinesToOpen itself is decremented as lines are
                // cleared.
                board.TotalLinesToOpen = board.LinesToOpen;
                board.DesplY = Convert.ToInt32(sreader.ReadLine());
                // DesplY shifts the board down by that many block heights; for example DesplY 2
                // puts BaseY two blocks below the top.
                board.BaseY = board.DesplY * _block.Height;

                bool founddefinedspawn = false;
                board.Teleported = false;

                // Reads Height rows. Characters past Width-1 are ignored, and a short row leaves
                // its remaining cells at the array's default of 0.
                for (int i = 0; i < board.Height; i++)
                {
                    line = sreader.ReadLine();

                    for (int j = 0; j < line.Length; j++)
                    {
                        if (j > board.Width-1)
                        {
                            break;
                        }
                        switch (line[j])
                        {
                            // Character codes: '#' is wall 8 and a space is empty 0. 'D' marks the
                            // cell where new pieces appear and stays empty.
                            case '#':
                                board.Data[j, i] = 8;
                                break;
                            case ' ':
                                board.Data[j, i] = 0;
                                break;
                            case 'D':
                                board.Drop = new Point(j, i);
                                board.Data[j, i] = 0;
                                break;
                            // 'P' is the exit. On a board that needs lines it becomes a closed
                            // gate 100 with a Gate entity drawn at that cell; otherwise it is an
                            // open pass 9 from the start.
                            case 'P':
                                board.Pass = new Point(j, i);
                                if (board.LinesToOpen > 0)
                                {
                                    board.Gate = new Gate(Engine);
                                    board.Data[j, i] = 100;
                                    // The gate's pixel position is the cell's column and row
                                    // scaled by the block size, offset by this board's BaseX and
                                    // BaseY.
                                    board.Gate.MoveTo(new Vector2(basex + (j) * _block.Width, board.BaseY+basey + (i) * _block.Height));
                                    Engine.RegisterDrawable2DEntity(board.Gate, _camgame.Name,1);
                                }
                                else
                                {
                                    board.Data[j, i] = 9;
                                }
                                break;
                            // 'w' is stored as 10, which DrawBoardsMoving draws with block frame
                            // 9.
                            case 'w':
                                board.Data[j, i] = 10;
                                break;
                            // 't' is a teleport exit 201 that also serves as the spawn point and
                            // marks the board as Teleported; Updater clears it once the start
                            // countdown has passed.
                            case 't':
                                board.Data[j, i] = 201;
                                board.Spawn = new Point(j, i);
                                board.Teleported = true;
                                founddefinedspawn = true;
                                break;
                            // 's' and 'S' both set the spawn point; 's' leaves an open pass 9 in
                            // the cell and 'S' leaves it empty.
                            case 's':
                                board.Data[j, i] = 9;
                                board.Spawn = new Point(j, i);
                                founddefinedspawn = true;
                                break;
                            case 'S':
                                board.Data[j, i] = 0;
                                board.Spawn = new Point(j, i);
                                founddefinedspawn = true;
                                break;
                            // Any other character is stored as its character code minus 48, so the
                            // digits '1' to '7' become block values 1 to 7.
                            default:
                                board.Data[j, i] = Convert.ToInt32(line[j])-48;
                                break;
                        }
                    }
                }
                // Every board after the first gets an entrance in column 0 at the previous board's
                // pass row, corrected by the difference in DesplY so both openings sit at the same
                // screen height. For example, a previous pass at row 10 with DesplY 0 and this
                // board at DesplY 3 gives entrance row 7, since 3 + 7 = 10 block heights.
                // Teleported boards mark it as a teleport entry 200 instead of an open cell.
                if (count > 0)
                {
                    int desplY = board.DesplY-_boards[count-1].DesplY;
                    if (board.Teleported)
                    {
                        board.Data[0, _boards[count - 1].Pass.Y - desplY] = 200;
                    }
                    else
                    {
                        board.Data[0, _boards[count - 1].Pass.Y - desplY] = 9;
                    }
                    board.IncomingPass = new Point(0, _boards[count - 1].Pass.Y - desplY);
                    // Without 's', 'S' or 't' in the rows, Pinky spawns in column 1 on the row
                    // number of the previous board's pass.
                    if (!founddefinedspawn)
                    {
                        board.Spawn = new Point(1, _boards[count - 1].Pass.Y);
                    }
                }

                _boards.Add(board);

                // Boards sit edge to edge; with widths of 20 and 25 blocks, the BaseX values are
                // 0, 20 and 45 block widths.
                basex += (board.Width) * _block.Width;
                
               
                line = sreader.ReadLine();
                count++;
            }
            sreader.Close();

            // The snapshot for Restart is taken from the board named by the file's first line,
            // before any entrance is sealed; Restart seals it again through ClosePass.
            _databackup = new int[_boards[currentboard].Width, _boards[currentboard].Height];
            for (int i = 0; i < _boards[currentboard].Width; i++)
            {
                for (int j = 0; j < _boards[currentboard].Height; j++)
                {
                    _databackup[i, j] = _boards[currentboard].Data[i, j];
                }
            }
            _linesbackup = _boards[currentboard].LinesToOpen;

            // Time is in seconds and the countdown works in milliseconds.
            _timelimit = (_boards[currentboard].Time * 1000);

            _gravityelapsed = 0;
        }

        /// <summary>
        /// Loads the background, centres the game camera on the current board and creates render
        /// targets sized to the score and game cameras. It then takes the "Fade" effect from the
        /// camera's post-effects, which must be a FadeEffect or the cast throws, and draws the
        /// static score panel. It needs _boards loaded, so it depends on a constructor having
        /// parsed a level.
        /// </summary>
        protected override void ContentLoader()
        {
            base.ContentLoader();
            _fondogame = Engine.Content.Load<Texture2D>(@"Content/screens/fondojuego");

            Board board = _boards[currentboard];
            int width = board.Width * _block.Width;
            int height = board.Height * _block.Height;

            // The board centre in pixels; for a board 20 blocks wide at BaseX 0, the focus x is 10
            // block widths.
            _camgame.Focus = new Vector2(board.BaseX + (width / 2), board.BaseY + (height / 2));

            PresentationParameters present = Engine.GraphicsDevice.PresentationParameters;
            SurfaceFormat surfaceformat = present.BackBufferFormat;

            _rendertargetscore = new RenderTarget2D(Engine.GraphicsDevice, _camscore.Width, _camscore.Height, false, surfaceformat, DepthFormat.None);
            _rendertargetgame = new RenderTarget2D(Engine.GraphicsDevice, _camgame.Width, _camgame.Height, false, surfaceformat, DepthFormat.None);
            _resolvedbg = new Texture2D(Engine.GraphicsDevice, Engine.Cameras2D["fullscreen"].Width, Engine.Cameras2D["fullscreen"].Height, false, surfaceformat);
            _camgame.PostEffects.LoadContent();
            _fade = (FadeEffect)_camgame.PostEffects.Effects["Fade"];

            // Must follow the creation of _rendertargetscore, which it draws into.
            PrerenderScoreBackground();
        }

        /// <summary>
        /// The ping-pong fade only runs when a retry will follow, that is when lives remain or in
        /// time-attack runs, so the final death gets no flash.
        /// </summary>
        public void DoFade()
        {
            if (_pinkylives > 0 || PinkyGame.ISTIMEATTACKRUN)
            {
                _fade.Mode = FadeMode.PingPong;
                _fade.SetFadeTime(1);
                _fade.Enable = true;
            }
        }
        
        /// <summary>
        /// Draws the unchanging part of the score panel once into _rendertargetscore: the
        /// background, a grid of block frame 7 across 11 columns and 30 rows with four windows left
        /// empty, and the NEXT, LIVES and LEVEL labels. DrawStatus then draws the changing values
        /// into those windows.
        /// </summary>
        private void PrerenderScoreBackground()
        {
            // A score camera at screen x 0 sits on the left, so the windows move three block
            // columns right (columns 4 to 9 instead of 1 to 6) and the text moves by the same
            // offset.
            bool scorecamisleft = _camscore.Destination.X == 0;

            int offset;
            if (scorecamisleft)
            {
                offset = _block.Width * 3;
            }
            else
            {
                offset = 0;
            }
            Engine.GraphicsDevice.SetRenderTarget(_rendertargetscore);
            // A temporary camera whose destination starts at 0,0 with the score camera's size, so
            // the drawing lands at the render target's origin.
            Camera2D camscore = new Camera2D(Engine, "render", new Rectangle(0, 0, _camscore.Destination.Width, _camscore.Destination.Height), _camscore.Source);

            camscore.DrawTexture(_fondogame, _camscore.Destination, camscore.Destination);

            _block.DrawMode = EntDrawMode.Static;
            for (int i = 0; i < 11; i++)
            {
                for (int j = 0; j < 30; j++)
                {
                    if (scorecamisleft)
                    {
                        if (i > 3 && i < 10)
                        {
                            // The windows span rows 1 to 6, 8 to 12, 14 to 19 and 21 to 27; rows
                            // 0, 7, 13, 20, 28 and 29 stay solid as frames. For example, i = 5 and
                            // j = 3 is skipped in the left layout, while j = 7 is drawn as a
                            // separator.
                            if ((j > 0 && j < 7) || (j > 7 && j < 13) || (j > 13 && j < 20))
                            {
                                continue;
                            }
                            else
                            {
                                if (j > 20 && j < 28)
                                {
                                    continue;
                                }
                            }                            
                        }
                    }
                    else
                    {
                        if (i > 0 && i < 7)
                        {
                            if ((j > 0 && j < 7) || (j > 7 && j < 13) || (j > 13 && j < 20) || (j > 20 && j < 28))
                            {
                                continue;
                            }
                        }
                    }
                    _block.CurrentSprite.Frame = 7;
                    _block.DrawAt(camscore, new Vector2((_block.Width / 2) + camscore.Offset.X + (i * _block.Width),
                                                          (_block.Height / 2) + camscore.Offset.Y + (j * _block.Height)));
                }
            }
            tfont.SetCurrentSprite("YELLOW");
            tfont.Write(camscore, PinkyGame.Locales.GetString("NEXT"), new Vector2(100+offset, 45), 150);
            tfont.Write(camscore, PinkyGame.Locales.GetString("LIVES"), new Vector2(100+offset, 220), 140);
            tfont.SetCurrentSprite("RED");
            tfont.Write(camscore, PinkyGame.Locales.GetString("LEVEL"), new Vector2(100+offset, 363), .5f*.5f);         

            // Flushes the queued draws into the current render target.
            camscore.Render();

            // The back buffer is restored before the target is used as a texture.
            Engine.GraphicsDevice.SetRenderTarget(null);
            // RenderTarget2D derives from Texture2D, so the target itself serves as the panel
            // image.
            _scorebg = _rendertargetscore;
        }

        /// <summary>
        /// Draws the per-frame part of the score panel over _scorebg: lives, the next piece, the
        /// level number, the lines still needed or GATE OPEN, and the teleport and super-jump
        /// cooldowns. The horizontal offset must match the one used in PrerenderScoreBackground so
        /// the text lands inside the windows.
        /// </summary>
        protected void DrawStatus()
        {
            bool scorecamisleft = _camscore.Destination.X == 0;

            int offset;
            if (scorecamisleft)
            {
                offset = _block.Width * 3;
            }
            else
            {
                offset = 0;
            }

            _camscore.DrawTexture(_scorebg);

            if (_pinky != null)
            {
                _pinky.DrawLives(_camscore);
            }

            if (_nextPiece != null)
            {
                _nextPiece.ForceDraw(_camscore);
            }

            tfont.SetCurrentSprite("YELLOW");
            // Boards are numbered from 1 on screen.
            tfont.Write(_camscore, "" + (currentboard + 1), new Vector2((100 + offset), 395), .7f * .4f);
            
            if (_boards[currentboard].LinesToOpen > 0)
            {
                string linetoopen = "" + _boards[currentboard].LinesToOpen;
                // Pads to two digits, so 7 lines shows as "07".
                if (_boards[currentboard].LinesToOpen < 10)
                {
                    linetoopen = "0" + linetoopen;
                }

                tfont.SetCurrentSprite("RED");
                tfont.Write(_camscore, PinkyGame.Locales.GetString("LINESLEFT"), new Vector2((100 + offset), 435), .17f);

                tfont.SetCurrentSprite("YELLOW");
                tfont.Write(_camscore, linetoopen, new Vector2((100 + offset),470), .75f * .4f);
            }
            else
            {
                tfont.SetCurrentSprite("GREEN");
                tfont.Write(_camscore, PinkyGame.Locales.GetString("GATE"), new Vector2((100 + offset), 432), 125);
                tfont.Write(_camscore, PinkyGame.Locales.GetString("OPEN"), new Vector2((100 + offset), 470), 125);
            }

            if (_pinky != null)
            {
                tfont.SetCurrentSprite("RED");
                tfont.Write(_camscore, PinkyGame.Locales.GetString("SKILLS"), new Vector2((100 + offset), 540), 140);


                teleport.SetCurrentSprite("BIG");
                teleport.DrawAt(_camscore, new Vector2(_camscore.Offset.X + 12+36+offset, _camscore.Offset.Y + 595), .8f);

                // The cooldown in milliseconds is shown through a DateTime built from its ticks,
                // so 75000 ms prints as "01:15". The positive-ticks check is needed because a
                // DateTime cannot be built from negative ticks.
                TimeSpan timespan = new TimeSpan(0, 0, 0, 0, (int)_pinky.TeleportCD);
                DateTime clock = new DateTime();
                if (timespan.Ticks > 0)
                {
                    clock = new DateTime(timespan.Ticks);
                }

                if (_pinky.TeleportCD > 0)
                {
                    tfont.SetCurrentSprite("YELLOW");
                    tfont.Write(_camscore, clock.ToString("mm:ss"), new Vector2((125 + offset), 595), .18f);
                }
                else
                {
                    tfont.SetCurrentSprite("GREEN");
                    tfont.Write(_camscore, PinkyGame.Locales.GetString("READY"), new Vector2((125 + offset), 592), .18f);
                }

                // Borrows Pinky's SUPERJUMP sprite for the icon and then puts the previous sprite
                // back, so Pinky's own drawing is unaffected.
                Sprite oldsprite = _pinky.CurrentSprite;
                _pinky.SetCurrentSprite("SUPERJUMP");
                _pinky.DrawAt(_camscore, new Vector2(_camscore.Offset.X + 12+36+offset, _camscore.Offset.Y + 672), .8f);
                _pinky.CurrentSprite = oldsprite;

                // clock keeps the teleport value when the super jump cooldown is zero, but in that
                // case the READY text is drawn instead of the time.
                timespan = new TimeSpan(0, 0, 0, 0, (int)_pinky.SuperJumpCD);
                if (timespan.Ticks > 0)
                {
                    clock = new DateTime(timespan.Ticks);
                }
                if (_pinky.SuperJumpCD > 0)
                {
                    tfont.SetCurrentSprite("YELLOW"); 
                    // Only seconds are shown for the super jump; 12500 ms prints as "12".
                    tfont.Write(_camscore, clock.ToString("ss"), new Vector2((110 + offset), 648), .7f * .4f);
                }
                else
                {
                    tfont.SetCurrentSprite("GREEN");
                    tfont.Write(_camscore, PinkyGame.Locales.GetString("READY"), new Vector2((125 + offset), 645), .18f);
                }
            }
        }

        /// <summary>
        /// Draws the background and then every board whose horizontal pixel span overlaps the
        /// camera's source rectangle, so neighbouring boards stay visible while the camera glides.
        /// Cells with values 1 to 10 use block frame value-1, so a wall 8 uses frame 7; 200 and 201
        /// use the teleport entry and exit sprites. A closed gate 100 is not drawn as a cell but
        /// through its Gate entity.
        /// </summary>
        public void DrawBoardsMoving(Camera2D cam)
        {
            _camgame.DrawTexture(_fondogame, _camgame.Destination);
            foreach (Board board in _boards)
            {
                // Overlap test: the board's left edge is at or before the view's right edge, and
                // its right edge is at or after the view's left edge.
                if (board.BaseX <= cam.Source.X + cam.Source.Width && board.BaseX+board.Width*_block.Width >= cam.Source.X) 
                {
                    _block.DrawMode = EntDrawMode.Static;
                    for (int i = 0; i < board.Height; i++)
                    {
                        for (int j = 0; j < board.Width; j++)
                        {
                            if (board.Data[j, i]!=0)
                            {
                                if (board.Data[j, i] < 11)
                                {
                                    if (board.Data[j, i] == 10)
                                    {
                                        _block.SetCurrentSprite("BLOCK");
                                    }
                                    else
                                    {
                                        _block.SetCurrentSprite("BLOCK");
                                    }
                                    _block.CurrentSprite.Frame = board.Data[j, i] - 1;
                                    _block.DrawAt(cam, new Vector2(board.BaseX + (j) * _block.Width, board.BaseY + (i) * _block.Height));
                                }
                                else
                                {
                                    if (board.Data[j, i] == 200)
                                    {
                                        teleport.SetCurrentSprite("ENTRADA");
                                        teleport.DrawAt(cam, new Vector2(board.BaseX + (j) * _block.Width, board.BaseY + (i) * _block.Height));
                                    }
                                    else if (board.Data[j, i] == 201)
                                    {
                                        teleport.SetCurrentSprite("SALIDA");
                                        teleport.DrawAt(cam, new Vector2(board.BaseX + (j) * _block.Width, board.BaseY + (i) * _block.Height));
                                    }
                                }
                            }
                        }
                    }
                    // An opened gate is drawn until it is marked Dead.
                    if (board.Gate != null && !board.Gate.Dead)
                    {
                        board.Gate.ForceDraw(cam);
                    }
                }
            }
        }

        /// <summary>
        /// Draw order: move the camera if the board changed, then the boards, the falling piece
        /// (hidden once Pinky is past the border), the score panel, Pinky and the teleport marker,
        /// the time-attack clock, the level banner, the game-over or win text, and the saving
        /// notice.
        /// </summary>
        protected override void Drawer(Camera2D cam)
        {
            Board board = _boards[currentboard];
            if (_needchangefocus)
            {
                int width = board.Width * _block.Width;
                int height = board.Height * _block.Height;

                // Glides to the board centre shifted half a block up and to the left; the flag is
                // cleared so this is started once per board change.
                _camgame.LookAt(new Vector2(board.BaseX + (width / 2) - (_block.Width / 2), board.BaseY + (height / 2) - (_block.Height / 2)), CameraFocusMode.Lerp, CameraZoomFX.None, 400);
                _needchangefocus = false;
            }
            
            DrawBoardsMoving(cam);

            if (_currentPiece != null && !_pinkygotborders)
            {
                _currentPiece.ForceDraw(cam);
            }
            
            //End of draw of pure game elements
            DrawStatus();

            if (_pinky != null)
            {
                _pinky.ForceDraw(cam);
                if (_pinky.AimingTeleport)
                {
                    teleport.SetCurrentSprite("SALIDA");
                    teleport.DrawAt(cam, _aimedteleport);
                }
            }
            // Before play starts the TIMEATTACK label shows; afterwards the remaining time shows
            // as mm:ss. Math.Max keeps the ticks at zero or above once _timelimit goes negative,
            // and a time of zero or less prints "00:00".
            if (board.IsTimeAttack)
            {
                TimeSpan timespan = new TimeSpan(0, 0, 0, 0, (int)_timelimit);
                DateTime clock = new DateTime(Math.Max(0, timespan.Ticks));
                
                tfont.SetCurrentSprite("YELLOW");
                float scale = .5f;
                if (PinkyGame.ISDUALSCREEN)
                {
                    scale = .25f;
                }
                if (_countdownstart > 0)
                {
                    tfont.Write(cam, PinkyGame.Locales.GetString("TIMEATTACK"), new Vector2(cam.Source.Width / 2, 40), scale);
                }
                else
                {
                    if (_timelimit > 0)
                    {
                        tfont.Write(cam, clock.ToString("mm:ss"), new Vector2(cam.Source.Width / 2, 30), .4f);
                    }
                    else
                    {
                        tfont.Write(cam, clock.ToString("00:00"), new Vector2(cam.Source.Width / 2, 30), .4f);
                    }
                }
            }
            float levelscale = 1f;
            float descriptionscale = .35f*.8f;
            float gameoverscale = 1.65f;

            // Dual-screen views are smaller, so all overlay text is scaled down.
            if (PinkyGame.ISDUALSCREEN)
            {
                levelscale /= 2.2f;
                descriptionscale /= 2.2f;
                gameoverscale /= 3.0f;
            }
            // The level banner shows during the countdown and for one more second, because it is
            // tested in seconds against -1.
            if ((_countdownstart / 1000f) > -1 && !PAUSED && !TAWINNER)
            {
                tfont.SetCurrentSprite("RED");

                // Each word is shifted by half the other's width, plus a gap of 70 scaled units
                // for the number, so the pair "LEVEL n" sits around centerx.
                int leveltext = tfont.Length(PinkyGame.Locales.GetString("LEVEL"), levelscale);
                int numberleveltext = tfont.Length("" + (currentboard + 1), levelscale) + (int)(70*levelscale);

                int centerx = _camgame.Source.Width / 2;

                tfont.Write(_camgame, PinkyGame.Locales.GetString("LEVEL"), new Vector2(centerx - (numberleveltext / 2), 200), levelscale);
                tfont.SetCurrentSprite("YELLOW");
                tfont.Write(_camgame, "" + (currentboard + 1), new Vector2(centerx + (leveltext / 2), 200), levelscale);
                if (!PinkyGame.ISDUALSCREEN)
                {
                    tfont.SetCurrentSprite("PINK");
                    float currenty = 360;
                    // Descriptions use '/' as a line break; each part is drawn 65 pixels below the
                    // previous one.
                    string[] split = Engine.Locales.GetString(board.Description).Split('/');
                    if (split != null)
                    {
                        for (int i = 0; i < split.Length; i++)
                        {
                            tfont.Write(_camgame, split[i], new Vector2(centerx, currenty), descriptionscale);
                            currenty += 65;
                        }
                    }
                }
            }
            if (GAMEOVER)
            {
                int centerx = _camgame.Source.Width / 2;
                if (!TAWINNER)
                {
                    tfont.SetCurrentSprite("RED");
                    tfont.Write(_camgame, PinkyGame.Locales.GetString("GAME"), new Vector2(centerx, 220), gameoverscale);
                    tfont.Write(_camgame, PinkyGame.Locales.GetString("OVER"), new Vector2(centerx, 400), gameoverscale);
                }
                else
                {
                    // A winning trial-mode run shows the current board's description in place of
                    // the YOU WIN text.
                    if (!Guide.IsTrialMode) 
                    {
                        tfont.SetCurrentSprite("GREEN");
                        tfont.Write(_camgame, PinkyGame.Locales.GetString("YOU"), new Vector2(centerx, 220), gameoverscale);
                        tfont.Write(_camgame, PinkyGame.Locales.GetString("WIN"), new Vector2(centerx, 400), gameoverscale);
                    }
                    else
                    {
                        tfont.SetCurrentSprite("PINK");
                        float currenty = 260;
                        string[] split = Engine.Locales.GetString(board.Description).Split('/');
                        if (split != null)
                        {
                            for (int i = 0; i < split.Length; i++)
                            {
                                tfont.Write(_camgame, split[i], new Vector2(centerx, currenty), .2f);
                                currenty += 65;
                            }
                        }
                    }
            
                }
            }

            if (_countdownsaving > 0)
            {
                tfont.SetCurrentSprite("YELLOW");
                tfont.Write(_camgame, PinkyGame.Locales.GetString("SAVINGGAME"), new Vector2(_camgame.Width / 2, 650), .6f);
            }

        }

        /// <summary>
        /// Called when the current piece lands and whenever there is no piece. It stamps the landed
        /// piece into the grid (blue 2, yellow 3, cells in both 4), runs CheckLines and promotes
        /// the preview to the current piece. It then makes a new preview and places the current
        /// piece at the board's drop cell. If the piece collides as soon as it appears, the board
        /// is blocked and Pinky loses a life or the game ends.
        /// </summary>
        protected void GoNext()
        {
            if (GAMEOVER)
            {
                return;
            }
            Board board = _boards[currentboard];
            if (_nextPiece == null)
            {
                // Boards that allow no blocks of either colour have no pieces; _currentPiece stays
                // null, so Updater calls this again on each update with no effect.
                if (board.PermittedBlocks[0] == 0 && board.PermittedBlocks[1] == 0)
                {
                    return;
                }
                // Each piece gets from 1 up to PermittedBlocks[0] blue blocks and from 1 up to
                // PermittedBlocks[1] yellow blocks, picked at random.
                _nextPiece = new Piece(Engine, Engine.Rnd.Next(board.PermittedBlocks[0])+1, Engine.Rnd.Next(board.PermittedBlocks[1])+1, _block, this);
                // The new preview is registered once here; the code after the stamping creates the
                // following preview.
                _nextPiece.DrawMode = EntDrawMode.Dynamic;
                Engine.RegisterDrawable2DEntity(_nextPiece, _camgame.Name);
            }

            if (_currentPiece != null)
            {
                Engine.PlaySound("xact", "sb1", "block"); 

                // Collects every blue cell (the anchor plus its offsets) so yellow cells can be
                // checked against it. ArrayList.Contains compares the boxed Points by value.
                ArrayList arraycompare = new ArrayList();

                arraycompare.Add(_currentPiece.BoardPositionBlue);
                for (int i = 0; i < _currentPiece.NBlocksBlue; i++)
                {
                    arraycompare.Add(new Point(_currentPiece.BoardPositionBlue.X + _currentPiece.OffsetsBlue[i].X,
                                               _currentPiece.BoardPositionBlue.Y + _currentPiece.OffsetsBlue[i].Y));
                }

                board.Data[_currentPiece.BoardPositionBlue.X, _currentPiece.BoardPositionBlue.Y] = 2; //Azul

                for (int i = 0; i < _currentPiece.NBlocksBlue; i++)
                {
                    board.Data[_currentPiece.BoardPositionBlue.X + _currentPiece.OffsetsBlue[i].X,
                                       _currentPiece.BoardPositionBlue.Y + _currentPiece.OffsetsBlue[i].Y] = 2; //azul
                }
                // The yellow anchor is relative to the blue anchor; with blue at (5,3) and
                // OffsetYellowFromBlue (1,0), yellow is at (6,3), and if (6,3) is also blue the
                // cell becomes 4.
                Point tmpyellow = new Point(_currentPiece.BoardPositionBlue.X + _currentPiece.OffsetYellowFromBlue.X,
                                            _currentPiece.BoardPositionBlue.Y + _currentPiece.OffsetYellowFromBlue.Y);

                if (arraycompare.Contains(tmpyellow))
                {
                    board.Data[tmpyellow.X, tmpyellow.Y] = 4;
                }
                else
                {
                    board.Data[tmpyellow.X, tmpyellow.Y] = 3;
                }

                for (int i = 0; i < _currentPiece.NBlocksYellow; i++)
                {
                    Point tempoffsets = new Point(tmpyellow.X + _currentPiece.OffsetsYellow[i].X,
                                            tmpyellow.Y + _currentPiece.OffsetsYellow[i].Y);

                    if (arraycompare.Contains(tempoffsets))
                    {
                        board.Data[tmpyellow.X + _currentPiece.OffsetsYellow[i].X,
                               tmpyellow.Y + _currentPiece.OffsetsYellow[i].Y] = 4;
                    }
                    else
                    {
                        board.Data[tmpyellow.X + _currentPiece.OffsetsYellow[i].X,
                                   tmpyellow.Y + _currentPiece.OffsetsYellow[i].Y] = 3;
                    }
                }

                // The piece now lives in the grid, so its entity no longer needs drawing.
                Engine.UnregisterDrawable2DEntity(_currentPiece);
            }

            
            // Runs after stamping so rows completed by this piece are cleared before the next one
            // appears.
            CheckLines();

            _currentPiece = _nextPiece;
            _currentPiece.DrawMode = EntDrawMode.Static;
            _nextPiece = new Piece(Engine, Engine.Rnd.Next(board.PermittedBlocks[0])+1, Engine.Rnd.Next(board.PermittedBlocks[1])+1, _block, this);
            _nextPiece.DrawMode = EntDrawMode.Dynamic;
            
            // The preview sits at a fixed pixel spot in the score panel, moved three blocks right
            // when the panel is on the left, matching the offset in DrawStatus.
            _nextPiece.WorldPositionBlue = new Point(100, 117);
            if (_camscore.Destination.X == 0)
            {
                _nextPiece.WorldPositionBlue.X += _block.Width*3;
            }

            Engine.RegisterDrawable2DEntity(_nextPiece, _camgame.Name);

            // A Drop of (0,0) counts as no drop cell defined, and the piece then starts at the top
            // centre; for Width 20 that is (10,1).
            if (board.Drop != new Point(0, 0))
            {
                _currentPiece.BoardPositionBlue = board.Drop;
            }
            else
            {
                _currentPiece.BoardPositionBlue = new Point(board.Width / 2, 1);
            }
            _currentPiece.WorldPositionBlue = new Point(board.BaseX + _currentPiece.BoardPositionBlue.X * _block.Width,
                                                    board.BaseY + _currentPiece.BoardPositionBlue.Y * _block.Height);

            // A piece colliding at its spawn cell means the board is full there, which counts as a
            // death.
            if (_currentPiece.BoardCollision())
            {
                if (_pinkylives == 0 && !PinkyGame.ISTIMEATTACKRUN)
                {
                    GAMEOVER = true;
                    return;
                }
                else
                {
                    // Pinky is removed from physics before Restart creates a new one in
                    // PinkySpawn.
                    Engine.UnregisterPhysical2DEntity(_pinky);
                    if (!PinkyGame.ISTIMEATTACKRUN)
                    {
                        _pinkylives--;
                    }
                    DoFade();
                    Restart();
                }
            }
        }
        
        /// <summary>
        /// Returns the current board to how it was on entry: the grid and line count from the
        /// backups, a new time limit, a sealed entrance, a closed gate and fresh pieces. It then
        /// respawns Pinky, resets the start countdown and, on a single screen, restarts the theme.
        /// Callers adjust _pinkylives before calling it.
        /// </summary>
        protected void Restart()
        {
            Board board = _boards[currentboard];
            for (int i = 0; i < board.Width; i++)
            {
                for (int j = 0; j < board.Height; j++)
                {
                    board.Data[i, j] = _databackup[i, j];
                }
            }
            board.LinesToOpen = _linesbackup;
            _timelimit = (board.Time * 1000);

            _pinkygotborders = false;

            // Seals column 0 again, because the backup taken in LoadLevel predates any sealing.
            ClosePass(currentboard);
            if (board.Gate != null)
            {
                board.Gate.Dead = false;
                // Revives a gate that was opened before the retry and shows it closed again.
                board.Gate.Dying = false;
                board.Gate.SetCurrentSprite("CERRADA");
                Engine.RegisterDrawable2DEntity(board.Gate, _camgame.Name);
            }
            
            Engine.UnregisterDrawable2DEntity(_currentPiece);
            _currentPiece = null;

            Engine.UnregisterDrawable2DEntity(_nextPiece);
            _nextPiece = null;

            // GoNext runs before PinkySpawn, so its CheckLines still sees the previous Pinky
            // object.
            GoNext();

            PinkySpawn();
            
            // As at construction, three seconds plus four in the tutorial.
            _countdownstart = 3000;
            if (IsTutorial)
            {
                _countdownstart += 4000;
            }

            if (!PinkyGame.ISDUALSCREEN)
            {
                Engine.StopSound("xact", "theme");
                Engine.PlaySound("xact", "sb1", "gametheme", "theme");
            }
        }

        /// <summary>
        /// Repeatedly finds the highest row between 1 and Height-2 that has no empty cell and holds
        /// at least one placed block (values 1 to 7). It clears that row's cells below 8 and lets
        /// the cells above fall one row, column by column, until no such row remains. Each cleared
        /// row decrements LinesToOpen and opens the gate when the count reaches zero; the total is
        /// passed to Pinky.BonusLines.
        /// </summary>
        protected void CheckLines()
        {
            Board board = _boards[currentboard];

            int foundline = -1;
            int times = 0;
            bool goodtoanalyze = true;

            while (goodtoanalyze)
            {
                // Pinky's cell: adding half a block before the integer division picks the nearest
                // cell, so an offset of 1.4 blocks gives cell 1 and 1.6 blocks gives cell 2.
                Point pos = new Point(((int)(_pinky.Location.X - board.BaseX + (_block.Width / 2)) / _block.Width),
                                             ((int)(_pinky.Location.Y - board.BaseY + (_block.Height / 2))) / _block.Height);

                goodtoanalyze = false;

                // Rows 0 and Height-1 are skipped; a full row made only of values 8 or higher
                // never counts, since blockfound needs a value from 1 to 7.
                for (int i = 1; i < board.Height-1; i++)
                {
                    bool brokenline = false;
                    bool blockfound = false;

                    for (int j = 0; j < board.Width; j++)
                    {
                        if (board.Data[j, i] == 0)
                        {
                            brokenline = true;
                            break;
                        }
                        if (board.Data[j, i] > 0 && board.Data[j, i] < 8)
                        {
                            blockfound = true;
                        }
                    }
                    if (!brokenline)
                    {
                        if (blockfound) //Para que no pase con las lineas del principio
                        {
                            foundline = i;
                            break;
                        }
                    }
                }

                if (foundline >= 0)
                {
                    times++;
                    Engine.PlaySound("xact", "sb1", "line"); 

                    board.LinesToOpen--;
                    // The gate only opens on the exact step to zero; further lines push
                    // LinesToOpen below zero, which DrawStatus still shows as GATE OPEN.
                    if (board.LinesToOpen == 0 && board.Gate != null)
                    {
                        board.Gate.Open();
                    }

                    for (int i = 0; i < board.Width; i++)
                    {
                        // Walls, passes, gates and teleports (8 and above) stay in the cleared
                        // row.
                        if (board.Data[i, foundline] < 8)
                        {
                            board.Data[i, foundline] = 0;
                        }
                    }

                    // covered marks columns where falling has stopped: once a fixed cell (8 or
                    // more) is met in row i or i-1, nothing above it moves in that column. With a
                    // wall at row 5 of column 3 and a line at row 8, rows 8, 7 and 6 pull down
                    // from above, and at i = 6 the wall stops the column.
                    bool[] covered = new bool[board.Width];

                    for (int i = foundline; i > 0; i--)
                    {
                        for (int j = 0; j < board.Width; j++)
                        {
                            if (!covered[j] && board.Data[j, i - 1] < 8 && board.Data[j, i] < 8)
                            {
                                board.Data[j, i] = board.Data[j, i - 1];

                                // If a non-empty cell falls into Pinky's cell, he is moved down
                                // one block with it.
                                if (pos.X == j && pos.Y == i && board.Data[j, i - 1]!=0)
                                {
                                    _pinky.MoveTo(new Vector2(_pinky.PBody.Position.X, _pinky.PBody.Position.Y + _block.Height));
                                }

                                board.Data[j, i - 1] = 0;
                            }
                            else
                            {
                                covered[j] = true;
                            }
                        }
                    }

                    // Nothing lies above row 1 to refill it, so its placed blocks are cleared
                    // after the shift.
                    for (int j = 0; j < board.Width; j++)
                    {
                        if (board.Data[j, 1] < 8)
                        {
                            board.Data[j, 1] = 0;
                        }
                    }
                    // Shifting can complete another row, so the scan runs again until a pass finds
                    // nothing.
                    goodtoanalyze = true;
                    foundline = -1;
                }
            }
            _pinky.BonusLines(times);
        }

        /// <summary>
        /// Fills column 0 of the given board with wall 8, which replaces the entrance cell (open 9
        /// or teleport entry 200) with solid wall.
        /// </summary>
        public void ClosePass(int board)
        {
            Board b = _boards[board];
            for (int i = 0; i < b.Height; i++)
            {
                b.Data[0, i] = 8;
            }
        }

        /// <summary>
        /// Finds the board whose inner span, from half a block past its left edge to half a block
        /// before its last column, contains Pinky's x position. On entering a different board it
        /// grants a life every fifth board, may autosave, seals the new board's entrance, takes
        /// fresh backups, sets the timer, replaces the pieces, resets the countdown and asks Drawer
        /// to refocus. Pinky past the right of the current board's span sets _pinkygotborders.
        /// </summary>
        public void CheckBoardChange()
        {
            for (int i = 0; i < _boards.Count; i++)
            {
                Board board = _boards[i];
                if (_pinky.PBody.Position.X > board.BaseX + (_block.Width / 2) && 
                    _pinky.PBody.Position.X < board.BaseX + ((board.Width-1) * _block.Width) - (_block.Width / 2))
                {
                    if (currentboard != i)
                    {
                        currentboard = i;

                        // (i+1) % 5 == 0 means the 5th, 10th, 15th board and so on, counted from
                        // 1; time-attack runs and the tutorial get no extra life.
                        if ((i+1) % 5 == 0 && !PinkyGame.ISTIMEATTACKRUN && !IsTutorial)
                        {
                            _pinky.AddLive();
                            _pinkylives++;

                            SignedInGamer gamer = _playerpinky.GetSignedInGamer();
                            // Autosave needs a signed-in gamer, a single screen, the full game,
                            // one pad for both roles and a storage device.
                            if (gamer != null && !PinkyGame.ISDUALSCREEN && !PinkyGame.TRIALMODE && _playerblocks == _playerpinky
                                && PinkyGame.GlobalSaveDevice.HasValidStorageDevice)
                            {
                                try
                                {
                                    // SaveGame runs here, before the board is rebuilt, so it reads one
                                    // consistent state. _countdownsaving keeps the "saving" text on
                                    // screen for 2.5 seconds.
                                    SaveGame();
                                    // A failed save is ignored so the board change still
                                    // completes.
                                    _countdownsaving = 2500;
                                }
                                catch (Exception)
                                {
                                }
                            }
                        }

                        _pinky.DISABLEDCDS = false;

                        // Sealed before the backup so Restart also restores a sealed entrance.
                        ClosePass(i);
                        // Sized to the new board, since Restart copies back exactly Width by
                        // Height cells.
                        _databackup = new int[board.Width, board.Height];
                        for (int j = 0; j < board.Width; j++)
                        {
                            for (int k = 0; k < board.Height; k++)
                            {
                                _databackup[j, k] = board.Data[j, k];
                            }
                        }
                        _linesbackup = board.LinesToOpen;

                        _timelimit = (board.Time * 1000);

                        Engine.UnregisterDrawable2DEntity(_currentPiece);
                        _currentPiece = null;
                        Engine.UnregisterDrawable2DEntity(_nextPiece);
                        _nextPiece = null;

                        // The pieces were just set to null, so GoNext makes both new and stamps
                        // nothing.
                        GoNext();

                        _pinkygotborders = false;

                        _countdownstart = 3000;
                        if (IsTutorial)
                        {
                            _countdownstart += 4000;
                        }

                        _needchangefocus = true;
                    }
                    currentboard = i;
                    break;
                }
                else
                {
                    // Pinky beyond the last inner column of the board he is on leaves the pieces
                    // frozen until he enters the next board.
                    if (currentboard == i && _pinky.PBody.Position.X > board.BaseX + ((board.Width-1) * _block.Width) - (_block.Width / 2))
                    {
                        _pinkygotborders = true;
                    }
                }
            }

            // Reaching the last board in a time-attack run counts as finishing it.
            if (currentboard == _boards.Count - 1 && PinkyGame.ISTIMEATTACKRUN)
            {
                TAWINNER = true;
                PinkyGame.TAFinished();
            }
        }

        /// <summary>
        /// Unregisters from physics each entry of the previous Pinky's Lives, then builds a new
        /// Pinky with the current life count, facing right at the board's spawn cell, and registers
        /// it on the game camera.
        /// </summary>
        private void PinkySpawn()
        {
            if (_pinky != null)
            {
                foreach (Pinky pinky in _pinky.Lives)
                {
                    Engine.UnregisterPhysical2DEntity(pinky);
                }
            }

            Board board = _boards[currentboard];
            _pinky = new Pinky(Engine, _pinkylives, _camscore, this);
            _pinky.FacingLeft = false;
            // The spawn cell converted to pixels with the board's offsets.
            _pinky.MoveTo(new Vector2(board.BaseX + board.Spawn.X * _block.Width, board.BaseY + board.Spawn.Y * _block.Height));

            Engine.RegisterPhysical2DEntity(_pinky, _camgame.Name);
        }


        /// <summary>
        /// Each update: ensure Pinky and a piece exist, track board changes, handle falls and
        /// deaths, choose controllers, handle game over and pause, run the start countdown and time
        /// limit, then apply piece gravity and input and Pinky's input. Most early returns leave
        /// the later input handling for the next update.
        /// </summary>
        protected override void Updater(GameTime gameTime)
        {
            // On the first update after a level file load no Pinky exists yet; a loaded save has
            // already created one.
            if (_pinky == null)
            {
                PinkySpawn();
            }

            if (_currentPiece == null)
            {
                GoNext();
            }

            // Runs before the board is read below, so the rest of the update works on the board
            // Pinky is actually on.
            CheckBoardChange();

            _pinky.SkipCollisions(!_pinkygotborders);

            // When the window is inactive or the system guide is open, the update stops after
            // board tracking.
            if (!Engine.IsActive || Guide.IsVisible) return;

            Board board = _boards[currentboard];
            // Pinky's cell, used below for piece collision checks, crush tests and the teleport
            // aim column.
            Point position = new Point(
                                   ((int)(_pinky.Location.X - board.BaseX + (_block.Width / 2)) / _block.Width),
                                   ((int)(_pinky.Location.Y - board.BaseY + (_block.Height / 2))) / _block.Height);
            //La translacion de pixel a la unidad de board es ese dividir y truncar, porque si dividimos sin truncar y estamos en medio de un *0.0xx lo redondea
            //mal al valor mas cercano y no es lo que buscamos.

            if (_currentPiece != null)
            {
                // The piece's pixel position follows its board cell on every update, so drawing
                // matches any moves made on the previous update.
                _currentPiece.WorldPositionBlue = new Point(board.BaseX + _currentPiece.BoardPositionBlue.X * _block.Width,
                                        board.BaseY + _currentPiece.BoardPositionBlue.Y * _block.Height);
            }

            if (_countdownstart < 0)
            {
                // After the countdown the teleport exit at the spawn cell is cleared to empty, so
                // it no longer draws or blocks.
                if (board.Data[board.Spawn.X, board.Spawn.Y] == 201)
                {
                    board.Data[board.Spawn.X, board.Spawn.Y] = 0;
                }
            }

            // Decreases on every update, paused or not.
            _countdownsaving -= gameTime.ElapsedGameTime.TotalMilliseconds;

            // Falling 400 pixels below the board bottom means Pinky left through the exit. On the
            // last board it ends the run: the end screen normally, or the main menu in the
            // tutorial. On other boards he is sent down further by Die.
            if (_pinky.PBody.Position.Y > (board.Height * _block.Height)+ board.BaseY + 400 && !_pinky.Dying) //400 para que de tiempo a llegar a la bajada.
            {
                if (currentboard == _boards.Count - 1)
                {
                    if (!IsTutorial)
                    {
                        // PAUSED is set so the end screen loader is only called once on later
                        // updates.
                        if (!PAUSED)
                            PinkyGame.EndScreenLoader();
                        PAUSED = true;
                        return;
                    }
                    else
                    {
                        Engine.LoadNewContent(Engine.LoadingScreenMode.Show, PinkyGame.MainMenuLoader, EngineClearMode.FullClear);
                        return;
                    }
                }
                else
                {
                    _pinky.Die(1600); //esto incluye una bajada de 1600, por lo que Pinky bajara en total 2000.
                }
            }

            // A finished death either ends the game, with no lives left outside time-attack, or
            // costs a life and retries the board.
            if (_pinky.Dead)
            {
                if (_pinkylives == 0 && !PinkyGame.ISTIMEATTACKRUN)
                {
                    GAMEOVER = true;
                }
                else
                {
                    if (!PinkyGame.ISTIMEATTACKRUN)
                    {
                        _pinkylives--;
                    }
                    Restart();
                }
            }

            bool controllerwarning = false;

            // Only when none of the four pads is connected do both roles fall back to any
            // controller, with the D-pad mapped to the left stick and a fixed 150 ms repeat.
            if (!GamePad.GetState(PlayerIndex.One).IsConnected)
            {
                if (!GamePad.GetState(PlayerIndex.Two).IsConnected)
                {
                    if (!GamePad.GetState(PlayerIndex.Three).IsConnected)
                    {
                        if (!GamePad.GetState(PlayerIndex.Four).IsConnected)
                        {
                            controllerwarning = true;
                        }
                    }
                }
            }

            GameController controllerpinky, controllerblocks;
            if (!controllerwarning)
            {
                controllerpinky=Engine.Controls.GetPlayerController(_playerpinky);
                controllerblocks=Engine.Controls.GetPlayerController(_playerblocks);
            }
            else
            {
                controllerpinky = Engine.Controls.AnyController;
                controllerblocks = Engine.Controls.AnyController;
                controllerblocks.PadToStickLeft();
                _repeattime = 150;
            }

            // On the game-over screen any button records the reached board as a single-player
            // score (only for one pad on a single screen, under ANONYMOUS when nobody is signed
            // in) and returns to the menu.
            if (PinkyGame.IsGameOver())
            {
                if (controllerpinky.AnyButton || controllerblocks.AnyButton)
                {
                    if (!PinkyGame.ISDUALSCREEN && controllerpinky==controllerblocks)
                    {
                        if (controllerpinky.Owner.GetSignedInGamer() == null)
                        {
                            PinkyGame.Scores.AddSingle(Engine.Locales.GetString("ANONYMOUS"), currentboard+1, _difficulty,_gamehash);
                        }
                        else
                        {
                            PinkyGame.Scores.AddSingle(controllerpinky.Owner.GetName(), currentboard+1, _difficulty,_gamehash);
                        }
                    }
                    Engine.LoadNewContent(Engine.LoadingScreenMode.Show, PinkyGame.MainMenuLoader, EngineClearMode.FullClear);
                }
                return;
            }
            else if (GAMEOVER)
            {
                return;
            }
            else
            {
                // A fresh Start press on either controller toggles pause; the pause menu belongs
                // to the controller that pressed it.
                if (controllerpinky.Start && !controllerpinky.PrevState.Start || controllerblocks.Start && !controllerblocks.PrevState.Start)
                {
                    PinkyGame.PauseUnpause();
                    if (PAUSED)
                    {
                        if (controllerpinky.Start)
                        {
                            Engine.ShowMenu(@"gamepause",controllerpinky);
                        }
                        else
                        {
                            Engine.ShowMenu(@"gamepause", controllerblocks);
                        }
                    }
                    else
                    {
                        Engine.CloseMenu();
                    }
                }

                if (PAUSED)
                {
                    Engine.Physics.PhysicsSimulator2D.Enabled = false;
                    _pinky.Enabled = false;
                    return;
                }
                else
                {
                    _pinky.Enabled = true;
                    Engine.Physics.PhysicsSimulator2D.Enabled = true;
                }

                // While the countdown is positive, Pinky stays out of physics with cooldowns
                // frozen, and pressing A on either controller skips the rest of the countdown.
                _countdownstart -= gameTime.ElapsedGameTime.TotalMilliseconds;

                if (_countdownstart > 0)
                {
                    if (controllerpinky.A || controllerblocks.A)
                    {
                        _countdownstart = 0;
                    }
                    Engine.Physics.Unregister2DEntity(_pinky);
                    _pinky.DISABLEDCDS = true;
                    return;
                }
                else
                {
                    Engine.Physics.Register2DEntity(_pinky);
                    _pinky.DISABLEDCDS = false;
                }

                // The accumulators grow on every unpaused update after the countdown and are reset
                // by the actions they time.
                _gravityelapsed += gameTime.ElapsedGameTime.TotalMilliseconds;
                _repeatelapseddown += gameTime.ElapsedGameTime.TotalMilliseconds;
                _repeatelapsedmove += gameTime.ElapsedGameTime.TotalMilliseconds;

                if (board.IsTimeAttack)
                {
                    _timelimit -= gameTime.ElapsedGameTime.TotalMilliseconds;
                }

                // Running out of time is handled like a death: game over with no lives left, or a
                // lost life and a retry.
                if (board.IsTimeAttack && _timelimit<0)
                {
                    if (_pinkylives == 0 && !PinkyGame.ISTIMEATTACKRUN)
                    {
                        GAMEOVER = true;
                    }
                    else
                    {
                        Engine.UnregisterPhysical2DEntity(_pinky);
                        if (!PinkyGame.ISTIMEATTACKRUN)
                        {
                            _pinkylives--;
                        }
                        Restart();
                    }
                }

                // Back is a voluntary retry that costs a life and is refused at zero lives outside
                // time-attack runs.
                if (controllerpinky.Back && !controllerpinky.PrevState.Back)
                {
                    if (_pinkylives > 0 || PinkyGame.ISTIMEATTACKRUN)
                    {
                        Engine.UnregisterPhysical2DEntity(_pinky);
                        if (!PinkyGame.ISTIMEATTACKRUN)
                        {
                            _pinkylives--;
                        }
                        Restart();
                    }
                }

                // Finds the landing row in the aimed column: the first row from 1 whose cell below
                // is not empty. With rows 1 to 5 empty and a block in row 6, the marker sits at
                // row 5; if no filled cell is found, newy ends at Height-1.
                if (_pinky.AimingTeleport)
                {
                    int newy = 1;
                    for (; newy < board.Height - 1; newy++)
                    {
                        if (board.Data[_aimedtelecol, newy + 1] != 0)
                        {
                            break;
                        }
                    }

                    _aimedteleport = new Vector2(board.BaseX + _aimedtelecol * _block.Width, board.BaseY + newy * _block.Height);
                }

                // Once Pinky is past the border, his cooldowns are frozen.
                if (_pinkygotborders)
                {
                    _pinky.DISABLEDCDS = true;
                }

                // Automatic drop every Speed times _downtimescale milliseconds. If the block
                // player was already pushing down on the previous update, only the timer resets,
                // so soft drops are not doubled.
                if (_currentPiece != null && _gravityelapsed > _boards[currentboard].Speed*_downtimescale && !_pinkygotborders)
                {
                    if (!(controllerblocks.PrevState.StickLeft.Y<-0.25))
                    {
                        _gravityelapsed = 0;
                        _currentPiece.BoardPositionBlue.Y += 1;
                        // After the step, a Collision hit at Pinky's cell with no board collision
                        // crushes him when the cell under him is filled; otherwise he is pushed
                        // down one block.
                        if (_currentPiece.Collision(position) && !_currentPiece.BoardCollision())
                        {
                            if (_boards[currentboard].Data[position.X, position.Y + 1] != 0)
                            {
                                DoFade();
                                _pinky.Die(1600);
                            }
                            else
                            {
                                _pinky.MoveTo(new Vector2(_pinky.PBody.Position.X, _pinky.PBody.Position.Y + _block.Height));
                            }
                        }
                        // A board collision after moving down means the piece has landed, so it
                        // steps back and GoNext locks it in.
                        if (_currentPiece.BoardCollision())
                        {
                            _currentPiece.BoardPositionBlue.Y -= 1;
                            GoNext();
                        }
                    }
                    else
                    {
                        _gravityelapsed = 0;
                    }
                }

                if (_currentPiece != null)
                {
                    bool controllerleft = false, controllerright = false;

                    // D-pad presses count only on the update they start, giving one step per
                    // press.
                    if (controllerblocks.Left && !controllerblocks.PrevState.Left && !_pinkygotborders)
                    {
                        controllerleft = true;
                    }
                    if (controllerblocks.Right && !controllerblocks.PrevState.Right && !_pinkygotborders)
                    {
                        controllerright = true;
                    }

                    // Rotation triggers fire on a fresh press and repeat every 250 ms while held.
                    // X rotates only the blue part, Y only the yellow part and neither rotates
                    // both; a rotation that collides with the board is reversed.
                    if (controllerblocks.TriggerRight > 0.25f)
                    {
                        if (!(controllerblocks.PrevState.TriggerRight > 0.25f) || controllerblocks.TimePushedTriggerRight>250)
                        {
                            if (!_pinkygotborders)
                            {
                                // Resetting the held time makes the next repeat come 250 ms later.
                                controllerblocks.TimePushedTriggerRight = 0;
                                if (controllerblocks.X)
                                {
                                    _currentPiece.Rotate(PieceRotation.Blue);
                                }
                                else if (controllerblocks.Y)
                                {
                                    _currentPiece.Rotate(PieceRotation.Yellow);
                                }
                                else
                                {
                                    _currentPiece.Rotate(PieceRotation.Both);
                                }
                                if (_currentPiece.BoardCollision())
                                {
                                    if (controllerblocks.X)
                                    {
                                        _currentPiece.UndoRotate(PieceRotation.Blue);
                                    }
                                    else if (controllerblocks.Y)
                                    {
                                        _currentPiece.UndoRotate(PieceRotation.Yellow);
                                    }
                                    else
                                    {
                                        _currentPiece.UndoRotate(PieceRotation.Both);
                                    }
                                }
                            }
                        }
                    }
                    // The left trigger turns the other way by calling UndoRotate first and Rotate
                    // to reverse it on collision.
                    if (controllerblocks.TriggerLeft > 0.25f)
                    {
                        if (!(controllerblocks.PrevState.TriggerLeft > 0.25f) || controllerblocks.TimePushedTriggerLeft > 250)
                        {
                            if (!_pinkygotborders)
                            {
                                controllerblocks.TimePushedTriggerLeft = 0;
                                if (controllerblocks.X)
                                {
                                    _currentPiece.UndoRotate(PieceRotation.Blue);
                                }
                                else if (controllerblocks.Y)
                                {
                                    _currentPiece.UndoRotate(PieceRotation.Yellow);
                                }
                                else
                                {
                                    _currentPiece.UndoRotate(PieceRotation.Both);
                                }
                                if (_currentPiece.BoardCollision())
                                {
                                    if (controllerblocks.X)
                                    {
                                        _currentPiece.Rotate(PieceRotation.Blue);
                                    }
                                    else if (controllerblocks.Y)
                                    {
                                        _currentPiece.Rotate(PieceRotation.Yellow);
                                    }
                                    else
                                    {
                                        _currentPiece.Rotate(PieceRotation.Both);
                                    }
                                }
                            }
                        }
                    }

                    // Soft drop repeats faster with more tilt on a pad: (1.15 - |y|) times 250 ms
                    // gives 37.5 ms at full tilt and 212.5 ms at 0.3. Without pads it steps on the
                    // first update of a push and then every 150 ms. Each step also resets the
                    // gravity timer.
                    if (!_pinkygotborders &&
                        controllerblocks.StickLeft.Y < -0.25f && (controllerwarning && (!(controllerblocks.PrevState.StickLeft.Y < -0.25f) || _repeatelapseddown > _repeattime) || 
                            !controllerwarning && _repeatelapseddown > (1.15-Math.Abs(controllerblocks.StickLeft.Y))*250))
                    {
                        _repeatelapseddown = 0;
                        _gravityelapsed = 0;
                        _currentPiece.BoardPositionBlue.Y += 1;
                        if (_currentPiece.Collision(position) && !_currentPiece.BoardCollision())
                        {
                            if (_boards[currentboard].Data[position.X, position.Y + 1] != 0)
                            {
                                _pinky.Die(1600);
                                DoFade();
                            }
                            else
                            {
                                _pinky.MoveTo(new Vector2(_pinky.PBody.Position.X, _pinky.PBody.Position.Y + _block.Height));
                            }
                        }
                        if (_currentPiece.BoardCollision())
                        {
                            _currentPiece.BoardPositionBlue.Y -= 1;
                            GoNext();
                        }
                    }
                    // Sideways repeat is (1.25 - |x|) times 400 ms, so 100 ms at full tilt and 300
                    // ms at half tilt; a D-pad press also moves one step. The crush test here
                    // looks at the cell to Pinky's right.
                    if (controllerright || controllerblocks.StickLeft.X > 0.45f && 
                        (controllerwarning && (!(controllerblocks.PrevState.StickLeft.X > 0.45f) || _repeatelapsedmove > _repeattime) || !controllerwarning && _repeatelapsedmove > (1.25 - Math.Abs(controllerblocks.StickLeft.X)) * 400))
                    {
                        _repeatelapsedmove = 0;
                        _currentPiece.BoardPositionBlue.X += 1;
                        if (_currentPiece.Collision(position) && !_currentPiece.BoardCollision())
                        {
                            if (_boards[currentboard].Data[position.X + 1, position.Y] != 0)
                            {
                                _pinky.Die(1600);
                                DoFade();
                            }
                            else
                            {
                                _pinky.MoveTo(new Vector2(_pinky.PBody.Position.X + _block.Width, _pinky.PBody.Position.Y));
                            }
                        }
                        // A blocked sideways move is undone; unlike a downward move, it does not
                        // lock the piece.
                        if (_currentPiece.BoardCollision())
                        {
                            _currentPiece.BoardPositionBlue.X -= 1;
                        }
                    }
                    // Mirror of the move right, with the crush test on the cell to Pinky's left.
                    if (controllerleft || controllerblocks.StickLeft.X < -0.45f &&
                        (controllerwarning && (!(controllerblocks.PrevState.StickLeft.X < -0.45f) || _repeatelapsedmove > _repeattime) || !controllerwarning && _repeatelapsedmove > (1.25 - Math.Abs(controllerblocks.StickLeft.X)) * 400))
                    {
                        _repeatelapsedmove = 0;
                        _currentPiece.BoardPositionBlue.X -= 1;
                        if (_currentPiece.Collision(position) && !_currentPiece.BoardCollision())
                        {
                            if (_boards[currentboard].Data[position.X - 1, position.Y] != 0)
                            {
                                _pinky.Die(1600);
                                DoFade();
                            }
                            else
                            {
                                _pinky.MoveTo(new Vector2(_pinky.PBody.Position.X - _block.Width, _pinky.PBody.Position.Y));
                            }
                        }
                        if (_currentPiece.BoardCollision())
                        {
                            _currentPiece.BoardPositionBlue.X += 1;
                        }
                    }
                }

                if (_pinky != null && !_pinky.Dying)
                {
                    // Teleporting takes two A presses with the cooldown at zero or below and Pinky
                    // inside the board: the first starts aiming from his column, and the second
                    // moves him to the marker and starts the cooldown through DoTeleport.
                    if (controllerpinky.A && !controllerpinky.PrevState.A && _pinky.TeleportCD <= 0 && !_pinkygotborders)
                    {

                        if (_pinky.AimingTeleport)
                        {
                            Engine.PlaySound("xact", "sb1", "teleport"); 
                            _pinky.MoveTo(_aimedteleport);
                            _pinky.DoTeleport();
                        }
                        else
                        {
                            Engine.PlaySound("xact", "sb1", "teleport"); 
                            _pinky.AimingTeleport = true;
                            _aimedtelecol = position.X;

                            // The starting column is clamped to 1 through Width-2, so the marker
                            // never lands in a side column.
                            if (_aimedtelecol <= 0)
                            {
                                _aimedtelecol = 1;
                            }
                            else
                            {
                                if (_aimedtelecol >= board.Width - 1)
                                {
                                    _aimedtelecol = board.Width - 2;
                                }
                            }
                        }
                    }
                    // B cancels aiming without spending the cooldown.
                    if (controllerpinky.B)
                    {
                        _pinky.AimingTeleport = false;
                    }

                    // Outside aiming, the right stick moves Pinky one pixel per update. While
                    // aiming it steps the marker column instead, on a fresh push or after (1.25 -
                    // |x|) times 100 ms, sharing the piece's sideways timer.
                    if (controllerpinky.StickRight.X < -0.25f)
                    {
                        if (!_pinky.AimingTeleport)
                        {
                            _pinky.MoveTo(new Vector2(_pinky.PBody.Position.X - 1,_pinky.PBody.Position.Y));
                            _pinky.SetCurrentSprite(@"MOVING", SpriteEffects.FlipHorizontally);
                            _pinky.FacingLeft = true;

                        }
                        else
                        {
                            if (!(controllerpinky.PrevState.StickRight.X < -0.25f) || !controllerwarning && _repeatelapsedmove > (1.25 - Math.Abs(controllerpinky.StickRight.X)) * 100)
                            {
                                _repeatelapsedmove = 0;
                                _aimedtelecol--;
                                // Stepping left from column 1 reaches 0 and wraps to Width-2.
                                if (_aimedtelecol == 0)
                                {
                                    _aimedtelecol = board.Width - 2;
                                }
                            }
                        }
                    }
                    if (controllerpinky.StickRight.X > 0.25f)
                    {
                        if (!_pinky.AimingTeleport)
                        {
                            _pinky.MoveTo(new Vector2(_pinky.PBody.Position.X + 1, _pinky.PBody.Position.Y));
                            _pinky.SetCurrentSprite(@"MOVING", SpriteEffects.None);
                            _pinky.FacingLeft = false;

                        }
                        else
                        {
                            if (!(controllerpinky.PrevState.StickRight.X > 0.25f) || !controllerwarning && _repeatelapsedmove > (1.25 - Math.Abs(controllerpinky.StickRight.X)) * 100)
                            {
                                _repeatelapsedmove = 0;
                                _aimedtelecol++;
                                // Stepping right onto Width-1 wraps to 1; with Width 20, column 18
                                // steps to 19 and wraps to 1.
                                if (_aimedtelecol == board.Width - 1)
                                {
                                    _aimedtelecol = 1;
                                }
                            }
                        }
                    }
                    // In the stick's dead zone Pinky shows the standing sprite, flipped to match
                    // his last facing.
                    if (controllerpinky.StickRight.X < 0.25f && controllerpinky.StickRight.X > -0.25f)
                    {
                        if (_pinky.FacingLeft)
                        {
                            _pinky.SetCurrentSprite(@"STANDING", SpriteEffects.FlipHorizontally);
                        }
                        else
                        {
                            _pinky.SetCurrentSprite(@"STANDING", SpriteEffects.None);
                        }
                    }
                    // A jump needs CanJump and an upward or downward speed below 10. Vertical
                    // velocity is zeroed first so that every jump gets the same lift.
                    if (controllerpinky.LeftShoulder && _pinky.CanJump && Math.Abs(_pinky.PBody.LinearVelocity.Y) < 10)
                    {
                        _pinky.PBody.ClearForce();
                        _pinky.PBody.LinearVelocity.Y = 0;
                        _pinky.PBody.ApplyForce(new Vector2(0, -7400));
                        Engine.PlaySound("xact", "sb1", "boing"); 
                        _pinky.CanJump = false;
                    }
                    // The super jump uses a larger force (-13000 against -7400) and needs
                    // SuperJumpCD at zero or below. If both shoulders are pressed on the same
                    // update, the normal jump runs first and clears CanJump, so the super jump is
                    // skipped.
                    if (controllerpinky.RightShoulder && _pinky.CanJump && _pinky.SuperJumpCD <= 0 && Math.Abs(_pinky.PBody.LinearVelocity.Y) < 10)
                    {
                        _pinky.PBody.ClearForce();
                        _pinky.PBody.LinearVelocity.Y = 0;
                        _pinky.PBody.ApplyForce(new Vector2(0, -13000));
                        Engine.PlaySound("xact", "sb1", "boing"); 
                        _pinky.CanJump = false;
                        _pinky.DoSuperJump();
                    }
                }
            }

        }
    }
}

/*
 * Runs a local lobby where up to four pads join, pick one of four screen slots, mark themselves
 * ready and start a match. Updater polls all four pads each frame and compares them with
 * _lastpads, so each button acts once per press. It keeps three arrays in step: _playerstatus per
 * pad, _playerslots from pad to slot, and _slotsowners from slot to pad. Drawer reads only
 * _slotsowners to write each owner's name at its slot. On Start, slots 0–1 and 2–3 are treated as
 * two pairs and mapped onto the Pinky and Blocks controls for one or two screens, and then the
 * given loader runs.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ZalriRel;


namespace PinkyVsBlocks
{
    /// <summary>
    /// Bundles two gametags with a MaxLevel value.
    /// </summary>
    public struct MultiData
    {
        public string Gametag1;
        public string Gametag2;
        public int MaxLevel;
    }

    /// <summary>
    /// Out goes to In when A takes a slot, and In goes to Ready on a second A press. B steps back
    /// one state.
    /// </summary>
    public enum MultiplayerPlayerStatus
    {
        Out = 0,
        In = 1,
        Ready = 3
    };

    class LocalMultiPlayerLobby : Drawable2DEntity
    {
        Texture2D _background;
        Texture2D _text;
        /// <summary>
        /// Indexed by pad number, 0 to 3, matching the PlayerIndex values.
        /// </summary>
        MultiplayerPlayerStatus[] _playerstatus;
        /// <summary>
        /// Maps a pad to the slot it holds, or -1 while the pad is Out.
        /// </summary>
        int[] _playerslots;
        /// <summary>
        /// Maps a slot to the pad that owns it, or -1 while the slot is free. It must mirror
        /// _playerslots.
        /// </summary>
        int[] _slotsowners;
        /// <summary>
        /// Counts pads that hold a slot, whether In or Ready.
        /// </summary>
        int _numplayers;
        /// <summary>
        /// Slots 0 and 1 form the left pair and slots 2 and 3 the right pair, both for layout and
        /// for the start mapping.
        /// </summary>
        Vector2[] _slotsCenter;

        TextureFont tfont;
        /// <summary>
        /// Holds the previous frame's buttons, so a press counts only on the frame it begins.
        /// </summary>
        GameController[] _lastpads;

        /// <summary>
        /// Runs once every joined pad is ready and Start is pressed.
        /// </summary>
        Engine.ContentLoader _loader;

        private PinkyvsBlocks PinkyGame;

        public LocalMultiPlayerLobby(PinkyvsBlocks engine, Engine.ContentLoader loader, bool local) :
            base(engine)
        {
            PinkyGame = engine;
            _loader = loader;
            _playerstatus = new MultiplayerPlayerStatus[4];
            _playerslots = new int[4];
            _slotsowners = new int[4];
            _slotsCenter = new Vector2[4];
            _slotsCenter[0] = new Vector2(200, 300);
            _slotsCenter[1] = new Vector2(450, 350);
            _slotsCenter[2] = new Vector2(780, 300);
            _slotsCenter[3] = new Vector2(1090, 350);
            // Uses -1 rather than 0 as the free marker because 0 is PlayerIndex.One.
            for (int i = 0; i < 4; i++)
            {
                _playerslots[i] = -1;
                _slotsowners[i] = -1;
            }
            _lastpads = new GameController[4];
            for (int i = 0; i < 4; i++)
            {
                _lastpads[i] = new GameController();
            }
            _numplayers = 0;
        }

        protected override void ContentLoader()
        {
            base.ContentLoader();
            _background = Content.Load<Texture2D>("Content/screens/lobbybg");
            _text = Content.Load<Texture2D>("Content/screens/lobbytext" + Engine.Locales.GetTail());
            tfont=new TextureFont(Engine,"Ents/abcd.xml");
            Engine.RegisterDrawable2DEntity(tfont);
        }

        protected override void Drawer(Camera2D cam)
        {
                cam.DrawTexture(_background, null, null, CameraDrawMode.Default);
            cam.DrawTexture(_text, null, null, CameraDrawMode.Default);
            for (int i = 0; i < 4; i++)
            {
                // Holds -1 for an empty slot. The cast to p is only used inside the check below.
                int playernum = _slotsowners[i];
                PlayerIndex p = (PlayerIndex)playernum;
                if (playernum >= 0)
                {
                    // Writes ready players with the GREEN sprite set and the others with BLUE.
                    if (_playerstatus[playernum] == MultiplayerPlayerStatus.Ready)
                    {
                        tfont.SetCurrentSprite("GREEN");
                     }
                    else
                    {
                        tfont.SetCurrentSprite("BLUE");
                    }

                    Vector2 pos = _slotsCenter[i];

                    float size = 0.3f;

                    // When a pair has only one owner, the name is centred between the two slots at
                    // double size. For example, slot 0 alone gives X=(200+450)/2=325, Y=300 and
                    // size 0.6.
                    if ((i == 0 && _slotsowners[1] == -1) || (i == 1 && _slotsowners[0] == -1))
                    {
                        pos.X = (_slotsCenter[0].X + _slotsCenter[1].X) / 2;
                        pos.Y = _slotsCenter[0].Y;
                        size = 0.6f;
                    }
                    else if ((i == 2 && _slotsowners[3] == -1) || (i == 3 && _slotsowners[2] == -1))
                    {
                        pos.X = (_slotsCenter[2].X + _slotsCenter[3].X) / 2;
                        pos.Y = _slotsCenter[2].Y;
                        size = 0.6f;
                    }
                    tfont.Write(cam, PlayerHelper.Name(p), pos, size);

                }
            }
        }

        protected override void Updater(GameTime gameTime)
        {
            GameController[] pads = new GameController[4];

            pads[0] = GameControls.Get360PadState(PlayerIndex.One);
            pads[1] = GameControls.Get360PadState(PlayerIndex.Two);
            pads[2] = GameControls.Get360PadState(PlayerIndex.Three);
            pads[3] = GameControls.Get360PadState(PlayerIndex.Four);

            for (int i = 0; i < 4; i++)
            {
                pads[i].StickLeftToPad();

                // Back on any pad goes to the main menu. The loop still finishes the remaining
                // pads for this frame.
                if (pads[i].Back)
                {
                    Engine.LoadNewContent(Engine.LoadingScreenMode.Show, PinkyGame.MainMenuLoader, EngineClearMode.Force);
                }

                // Handles only one of A, B, Right, Left and Start per pad per frame, in that order
                // of priority.
                if (pads[i].A && !_lastpads[i].A)
                {
                    if (_playerstatus[i] == MultiplayerPlayerStatus.Out)
                    {
                        // Joining takes the lowest free slot. An Out pad never owns a slot, so at
                        // most three slots are taken and one is always free.
                        for (int j = 0; j < 4; j++)
                        {
                            if (_slotsowners[j] < 0)
                            {
                                _slotsowners[j] = i;
                                _playerslots[i] = j;
                                _playerstatus[i] = MultiplayerPlayerStatus.In;
                                _numplayers++;
                                break;
                            }
                        }
                    }
                    else
                        if (_playerstatus[i] == MultiplayerPlayerStatus.In)
                        {
                            _playerstatus[i] = MultiplayerPlayerStatus.Ready;
                        }
                }

                else if (pads[i].B && !_lastpads[i].B)
                {
                    // Leaving frees the slot in both maps and lowers the count. Both maps must
                    // change together.
                    if (_playerstatus[i] == MultiplayerPlayerStatus.In)
                    {
                        _playerstatus[i] = MultiplayerPlayerStatus.Out;
                        _slotsowners[_playerslots[i]] = -1;
                        _playerslots[i] = -1;
                        _numplayers--;
                    }
                    else
                        if (_playerstatus[i] == MultiplayerPlayerStatus.Ready)
                        {
                            _playerstatus[i] = MultiplayerPlayerStatus.In;
                        }
                }
                else if (pads[i].Right && !_lastpads[i].Right && _playerstatus[i] == MultiplayerPlayerStatus.In)
                {
                    // Moves to the next free slot to the right, wrapping after slot 3 and trying
                    // the other three slots at most.
                    int s = _playerslots[i];
                    int t = s;
                    for (int j = 1; j < 4; j++)
                    {
                        t++;
                        if (t == 4) t = 0;
                        // Skips over a pair's empty partner slot, because a lone owner is already
                        // drawn centred across the pair. For example, from slot 0 with slot 1
                        // free, t goes from 1 to 2, so the pad lands in the other pair.
                        if ((t == 1 && _slotsowners[1] == -1 && s == 0) ||
                            (t == 3 && _slotsowners[3] == -1 && s == 2))
                        {
                            t++;
                            if (t == 4) t = 0;
                        }
                        if (_slotsowners[t] == -1)
                        {
                            _slotsowners[t] = i;
                            _playerslots[i] = t;
                            _slotsowners[s] = -1;
                            break;
                        }
                    }
                }
                else if (pads[i].Left && !_lastpads[i].Left && _playerstatus[i] == MultiplayerPlayerStatus.In)
                {
                    int s = _playerslots[i];
                    int t = s;
                    for (int j = 1; j < 4; j++)
                    {
                        t--;
                        if (t < 0) t = 3;
                        // Mirrors the rightward skip. For example, from slot 1 with slot 0 free, t
                        // goes 0, then -1, then wraps to 3.
                        if ((t == 0 && _slotsowners[0] == -1 && s == 1) ||
                            (t == 2 && _slotsowners[2] == -1 && s == 3))
                        {
                            t--;
                            if (t < 0) t = 3;
                        }
                        if (_slotsowners[t] == -1)
                        {
                            _slotsowners[t] = i;
                            _playerslots[i] = t;
                            _slotsowners[s] = -1;
                            break;
                        }
                    }
                }
                else if (pads[i].Start && _playerstatus[i] == MultiplayerPlayerStatus.Ready && _numplayers > 1)
                {
                    // Counts only In as blocking, so Out pads do not hold up the start.
                    bool allready = true;
                    for (int j = 0; j < 4; j++)
                    {
                        if (_playerstatus[j] == MultiplayerPlayerStatus.In)
                        {
                            allready = false;
                        }
                    }

                    if (allready)
                    {
                        // With more than one player and the left pair empty, both right slots must
                        // be owned. That means slot 2 controls Pinky and slot 3 controls Blocks on
                        // one screen.
                        if (_slotsowners[0] == -1 && _slotsowners[1] == -1)
                        {
                            PinkyGame.ControlPinkyA = (PlayerIndex)_slotsowners[2];
                            PinkyGame.ControlBlocksA = (PlayerIndex)_slotsowners[3];
                            PinkyGame.ISDUALSCREEN = false;
                        }
                        else if (_slotsowners[2] == -1 && _slotsowners[3] == -1)
                        {
                            PinkyGame.ControlPinkyA = (PlayerIndex)_slotsowners[0];
                            PinkyGame.ControlBlocksA = (PlayerIndex)_slotsowners[1];
                            PinkyGame.ISDUALSCREEN = false;
                        }
                        else
                        {
                            // Both pairs have someone here. A lone owner fills its partner slot,
                            // so that pad controls both Pinky and Blocks on its screen. For
                            // example, owners {A,-1,B,C} become {A,A,B,C}.
                            if (_slotsowners[0] == -1)
                            {
                                _slotsowners[0] = _slotsowners[1];
                            }
                            else
                                if (_slotsowners[1] == -1)
                                {
                                    _slotsowners[1] = _slotsowners[0];
                                }
                            if (_slotsowners[2] == -1)
                            {
                                _slotsowners[2] = _slotsowners[3];
                            }
                            else if (_slotsowners[3] == -1)
                            {
                                _slotsowners[3] = _slotsowners[2];
                            }

                            PinkyGame.ControlPinkyA = (PlayerIndex)_slotsowners[0];
                            PinkyGame.ControlBlocksA = (PlayerIndex)_slotsowners[1];
                            PinkyGame.ControlPinkyB = (PlayerIndex)_slotsowners[2];
                            PinkyGame.ControlBlocksB = (PlayerIndex)_slotsowners[3];
                            PinkyGame.ISDUALSCREEN = true;
                        }
                        // Loads the match content with the loading screen hidden.
                        PinkyGame.LoadNewContent(Engine.LoadingScreenMode.Hide, _loader, EngineClearMode.Force);
                    }
                }
            }

            for (int i = 0; i < 4; i++)
            {
                // Copies the buttons after all handling, so next frame's edge tests compare
                // against this frame.
                _lastpads[i].CopyButtonState(pads[i]);
            }
            base.Updater(gameTime);
        }
    }

   
}

/*
 * Drives the player character and the small decorative copies shown in the score panel. A player
 * instance owns a list of copies, counts its teleport and super-jump cooldowns up each update, and
 * resolves collisions against the grid cells of the current board and its two neighbours plus the
 * blocks of the falling piece. Each overlap found is handed to RestoreLoc, which pushes the body
 * out along the shallower axis or kills it on a hard landing. Copies instead walk back and forth
 * inside a fixed box and jump at random.
 */
using System.Collections.Generic;
using System.Linq;
using ZalriRel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PinkyVsBlocks {
    public class Pinky : Physical2DEntity {
        Boards _myboards;
        public bool CanJump;
        public bool AimingTeleport;
        public bool FacingLeft = true;
        double _teleportcount;
        double _teleportcd = 300000;
        double _superjumpcount;
        double _superjumpcd = 30000;
        /// <summary>
        /// Time left in milliseconds, total minus count. Setting it back-solves the count: with a
        /// total of 300000, setting 1000 stores 299000. Nothing clamps the count, so this drops
        /// below zero once the count passes the total.
        /// </summary>
        public double TeleportCD {
            get { return _teleportcd - _teleportcount; }
            set {
                this._teleportcount = this._teleportcd - value;
            }
        }
        public double SuperJumpCD {
            get { return _superjumpcd - _superjumpcount; }
            set {
                this._superjumpcount = this._superjumpcd - value;
            }
        }
        public bool DISABLEDCDS;
        public List<Pinky> Lives;
        /// <summary>
        /// True for a copy built with lives == -1; copies skip difficulty setup and cooldowns and
        /// wander inside _livesrect.
        /// </summary>
        bool _islive = false;
        Rectangle _livesrect;
        float _speed;
        Camera2D _camscore;
        /// <summary>
        /// Example: a 40x60 sprite at (100, 200) gives X 80, Y 175, 40 wide and 55 high, so the
        /// bottom stays at 230, the sprite's own bottom.
        /// </summary>
        public Rectangle WorldRectangle {
            get {
                return new Rectangle((int)(Location.X - CurrentSprite.Width / 2),
                    //+5 y Height-5 ensures that the rectangle is at the bottom of the object so that the intersection does not compromise 
                    //collisions up and down [NOTE THAT COLLISIONS BELOW ARE MADE WITH THE PHYSICAL ENTITY]
                    (int)(Location.Y - CurrentSprite.Height / 2 + 5f),
                    CurrentSprite.Width, 
                    CurrentSprite.Height - 5);
            }
        }
        public Pinky(Engine game, int lives, Camera2D camscore, Boards boards)
            : base(game, "Ents/pinky.xml") {
            this.Visible = false;
            this.PGeom.CollisionResponseEnabled = false;
            _myboards = boards;
            _camscore = camscore;
            // The lives box sits 100 px or 25 px right of the score camera's offset, depending on
            // whether that camera's destination X is 0.
            if (camscore.Destination.X == 0)
                _livesrect = new Rectangle((int)camscore.Offset.X + 100, (int)camscore.Offset.Y + 250, 150, 75);
            else
                _livesrect = new Rectangle((int)camscore.Offset.X + 25, (int)camscore.Offset.Y + 250, 150, 75);
            // -1 marks a decorative copy, for which Lives stays null; any other count builds a
            // player with that many copies and applies the difficulty cooldowns.
            if (lives != -1) {
                this.Lives = new List<Pinky>();
                for (int i = 0; i < lives; i++)
                    this.AddLive();
                this.SetDifficulty(_myboards.Difficulty);
            } else
                this._islive = true;
        }
        /// <summary>
        /// Sets cooldown totals only: Tutorial zeroes both, Normal and Hard share values, and an
        /// unlisted level keeps the initialisers 300000 and 30000.
        /// </summary>
        void SetDifficulty(DifficultyLevel difficult) {
            switch (difficult) {
                case DifficultyLevel.Tutorial:
                    _teleportcd = 0;
                    _superjumpcd = 0;
                    break;
                case DifficultyLevel.Easy:
                    _teleportcd = 60000;
                    _superjumpcd = 10000;
                    break;
                case DifficultyLevel.Normal:
                    _teleportcd = 300000;
                    _superjumpcd = 30000;
                    break;
                case DifficultyLevel.Hard:
                    _teleportcd = 300000;
                    _superjumpcd = 30000;
                    break;
            }
        }
        /// <summary>
        /// Pushes the body out of one obstacle. A tall, narrow overlap is a side hit: starting at
        /// the obstacle's left edge means the body is on the left and moves left by the overlap
        /// width, otherwise right. A wide overlap is vertical: starting at the obstacle's top means
        /// a landing, otherwise the head hit the underside and the body moves down.
        /// </summary>
        void RestoreLoc(Rectangle intersect, Rectangle obstacle) { 
            if (this.Dying)
                return;
            if (intersect.Height >= intersect.Width) {
                if (intersect.X == obstacle.X)
                    this.MoveTo(new Vector2(this.PBody.Position.X - intersect.Width, this.PBody.Position.Y));
                else
                    this.MoveTo(new Vector2(this.PBody.Position.X + intersect.Width, this.PBody.Position.Y));
                // Side pushes return here, leaving vertical velocity and forces untouched.
                return;
            } else {
                if (intersect.Y == obstacle.Y) {
                    // Landing moves the body up by subtracting, so positive Y is downward; landing
                    // while falling faster than 190 kills instead of stopping.
                    if (this.PBody.LinearVelocity.Y > 190) {
                        this.Die(1600);
                        _myboards.DoFade();
                    } else {
                        this.MoveTo(new Vector2(this.Location.X, (int)this.Location.Y - intersect.Height));
                        this.CanJump = true;
                    }
                } else
                    this.MoveTo(new Vector2(this.Location.X, (int)this.Location.Y + intersect.Height));
            }
            // Reached by every vertical case, the fatal landing included.
            this.PBody.LinearVelocity.Y = 0;
            this.PBody.ClearForce();
        }
        /// <summary>
        /// Tests the player's box against every colliding cell of the boards with IDs one below,
        /// equal to and one above the current one, then, if piezecheck is set, against each block
        /// of the current piece. BoardsList is indexed by ID, so each board's ID must equal its
        /// position there. Each hit is resolved at once, and WorldRectangle is recomputed from the
        /// new position for the next test.
        /// </summary>
        public void SkipCollisions(bool piezecheck) {
            //CHECK ALSO THE BOARDS ABOVE AND BELOW FOR COLLISIIONS
            Board[] boards = _myboards.BoardsList.ToArray();
            int currb = _myboards.CurrentBoard.ID;
            for (int k = currb - 1; k < currb + 2; k++) {
                if (k >= 0 && k < boards.Length) {
                    Board b = boards[k];
                    for (int i = 0; i < b.Height; i++)
                        for (int j = 0; j < b.Width; j++)
                            if ((b.Data[j, i] > 0 && b.Data[j, i] < 9) || (b.Data[j, i] == 100 && !b.Gate.Dead) || (b.Data[j, i] == 10 || b.Data[j, i] == 200)) {
                                // Boxes are one block in size and centred on the cell: with 32 px
                                // blocks, column 2 spans BaseX+48 to BaseX+80.
                                Rectangle r = new Rectangle(b.BaseX + j * _myboards.BlockEnt.Width - _myboards.BlockEnt.Width / 2, b.BaseY + i * _myboards.BlockEnt.Height - _myboards.BlockEnt.Height / 2, _myboards.BlockEnt.Width, _myboards.BlockEnt.Height);
                                // Value 10 cells are inset 5 px per side, turning a 32 px cell
                                // into 22x22, so contact needs deeper overlap.
                                if (b.Data[j, i] == 10) {
                                    r.X += 5;
                                    r.Y += 5;
                                    r.Width -= 10;
                                    r.Height -= 10;
                                }
                                Rectangle intersect = Rectangle.Intersect(r, this.WorldRectangle);
                                if (intersect != Rectangle.Empty) {
                                    // While already dying, values 10 and 200 fall to RestoreLoc,
                                    // which returns at once for a dying body.
                                    if (b.Data[j, i] == 10 && !this.Dying) {
                                        this.Die(1600);
                                        _myboards.DoFade();
                                    } else if (b.Data[j, i] == 200 && !this.Dying) {
                                        Engine.PlaySound("xact", "sb1", "teleport");
                                        this.MoveTo(new Vector2(b.BaseX + b.Spawn.X * _myboards.BlockEnt.Width, b.BaseY + b.Spawn.Y * _myboards.BlockEnt.Height));
                                        _myboards.CheckBoardChange();
                                        return;
                                    } else
                                        this.RestoreLoc(intersect, r);
                                }
                            }
                }
            }
            // Only the current board's piece is tested, one box per block: the blue anchor and its
            // NBlocksBlue offsets, then the yellow anchor and its NBlocksYellow offsets.
            if (piezecheck && _myboards.CurrentPiece != null) {
                Board board = boards[currb];
                Rectangle r = new Rectangle(
                        board.BaseX + _myboards.CurrentPiece.BoardPositionBlue.X * _myboards.BlockEnt.Width - _myboards.BlockEnt.Width / 2,
                        board.BaseY + _myboards.CurrentPiece.BoardPositionBlue.Y * _myboards.BlockEnt.Height - _myboards.BlockEnt.Height / 2,
                        _myboards.BlockEnt.Width,
                        _myboards.BlockEnt.Height);
                Rectangle intersect = Rectangle.Intersect(r, this.WorldRectangle);
                if (intersect != Rectangle.Empty)
                    this.RestoreLoc(intersect, r);
                for (int i = 0; i < _myboards.CurrentPiece.NBlocksBlue; i++) {
                    r = new Rectangle(
                        board.BaseX + (_myboards.CurrentPiece.BoardPositionBlue.X + _myboards.CurrentPiece.OffsetsBlue[i].X) * _myboards.BlockEnt.Width - _myboards.BlockEnt.Width / 2,
                        board.BaseY + (_myboards.CurrentPiece.BoardPositionBlue.Y + _myboards.CurrentPiece.OffsetsBlue[i].Y) * _myboards.BlockEnt.Height - _myboards.BlockEnt.Height / 2,
                        _myboards.BlockEnt.Width,
                        _myboards.BlockEnt.Height);
                    intersect = Rectangle.Intersect(r, this.WorldRectangle);
                    if (intersect != Rectangle.Empty)
                        this.RestoreLoc(intersect, r);
                }
                // The yellow anchor is stored relative to the blue one, so it is rebuilt in board
                // cells before its offsets are added.
                Point postyellowrelative = new Point(_myboards.CurrentPiece.BoardPositionBlue.X + _myboards.CurrentPiece.OffsetYellowFromBlue.X,
                    _myboards.CurrentPiece.BoardPositionBlue.Y + _myboards.CurrentPiece.OffsetYellowFromBlue.Y);
                r = new Rectangle(
                        board.BaseX + postyellowrelative.X * _myboards.BlockEnt.Width - _myboards.BlockEnt.Width / 2,
                        board.BaseY + postyellowrelative.Y * _myboards.BlockEnt.Height - _myboards.BlockEnt.Height / 2,
                        _myboards.BlockEnt.Width,
                        _myboards.BlockEnt.Height);
                intersect = Rectangle.Intersect(r, this.WorldRectangle);
                if (intersect != Rectangle.Empty)
                    this.RestoreLoc(intersect, r);
                for (int i = 0; i < _myboards.CurrentPiece.NBlocksYellow; i++) {
                    r = new Rectangle(
                        board.BaseX + (postyellowrelative.X + _myboards.CurrentPiece.OffsetsYellow[i].X) * _myboards.BlockEnt.Width - _myboards.BlockEnt.Width / 2,
                        board.BaseY + (postyellowrelative.Y + _myboards.CurrentPiece.OffsetsYellow[i].Y) * _myboards.BlockEnt.Height - _myboards.BlockEnt.Height / 2,
                        _myboards.BlockEnt.Width,
                        _myboards.BlockEnt.Height);
                    intersect = Rectangle.Intersect(r, this.WorldRectangle);
                    if (intersect != Rectangle.Empty)
                        this.RestoreLoc(intersect, r);
                }
            }
        }
        /// <summary>
        /// Copies are constructed invisible and are visible only during their own Draw here. Needs
        /// Lives, which only a player instance has.
        /// </summary>
        public void DrawLives(Camera2D cam) {
            foreach (Pinky p in this.Lives) {
                p.Visible = true;
                p.Draw(cam);
                p.Visible = false;
            }
        }
        /// <summary>
        /// Places a copy 20 to 119 px right of the box's left edge and 20 px below its top, with a
        /// speed of 0.25, 0.5, 0.75 or 1 px per update.
        /// </summary>
        public void AddLive() {
            Pinky p = new Pinky(this.Engine, -1, _camscore, _myboards);
            this.Lives.Add(p);
            p.MoveTo(new Vector2(_livesrect.X + 20 + Engine.Rnd.Next(100), _livesrect.Y + 20));
            p._speed = (Engine.Rnd.Next(4) + 1) / 4f;
            this.Engine.RegisterPhysical2DEntity(p, _camscore.Name, 1);
        }
        /// <summary>
        /// Zeroing the count makes the full teleport total elapse again.
        /// </summary>
        public void DoTeleport() {
            this.AimingTeleport = false;
            _teleportcount = 0;
            this.PBody.LinearVelocity.Y = 0;
        }
        public void DoSuperJump() {
            _superjumpcount = 0;
        }
        /// <summary>
        /// Line clears advance both counts: four lines take 20000 ms off the super jump and 60000
        /// ms off the teleport. Counts outside 1 to 4 give nothing.
        /// </summary>
        public void BonusLines(int lines) {
            switch (lines) {
                case 1:
                    _superjumpcount += 1000;
                    _teleportcount += 3000;
                    break;
                case 2:
                    _superjumpcount += 3000;
                    _teleportcount += 10000;
                    break;
                case 3:
                    _superjumpcount += 10000;
                    _teleportcount += 20000;
                    break;
                case 4:
                    _superjumpcount += 20000;
                    _teleportcount += 60000;
                    break;
            }
        }
        public override void Die(float milliseconds) {
            base.Die(milliseconds);
            this.Engine.PlaySound("xact", "sb1", "splash", "splahs");
        }
        /// <summary>
        /// A copy corrects itself into _livesrect and walks; a player only advances cooldowns;
        /// base.Updater runs for both.
        /// </summary>
        protected override void Updater(GameTime gameTime) {
            if (this._islive) {
                Rectangle wr = Rectangle.Intersect(_livesrect, this.WorldRectangle);
                if (wr != Rectangle.Empty) {
                    // An overlap starting at the box's left edge means the copy sticks out on the
                    // left, so it is pushed right by the uncovered width and turns right; a
                    // narrower overlap otherwise means it sticks out on the right. With no overlap
                    // nothing is corrected.
                    if (wr.X == _livesrect.X) {
                        this.MoveTo(new Vector2(this.PBody.Position.X + (this.WorldRectangle.Width - wr.Width), this.PBody.Position.Y));
                        this.FacingLeft = false;
                    } else if (wr.Width != this.WorldRectangle.Width) {
                        this.MoveTo(new Vector2(this.PBody.Position.X - this.WorldRectangle.Width + wr.Width, this.PBody.Position.Y));
                        this.FacingLeft = true;
                    }
                    // Full overlap height is Height - 5, as in WorldRectangle; anything less moves
                    // the copy up by the difference, stops it vertically and lets it jump.
                    if (wr.Height != this.Height - 5) {
                        this.MoveTo(new Vector2(this.PBody.Position.X, this.PBody.Position.Y - this.Height + 5 + wr.Height));
                        this.PBody.LinearVelocity.Y = 0;
                        this.PBody.ClearForce();
                        this.CanJump = true;
                    } else
                        this.CanJump = false;
                }
                if (this.FacingLeft) {
                    this.SetCurrentSprite("MOVING", SpriteEffects.FlipHorizontally);
                    this.MoveTo(new Vector2(this.PBody.Position.X - _speed, this.PBody.Position.Y));
                } else {
                    this.SetCurrentSprite("MOVING", SpriteEffects.None);
                    this.MoveTo(new Vector2(this.PBody.Position.X + _speed, this.PBody.Position.Y));
                }
                // About one update in ten while grounded, an upward force of 5000 to 6999 is
                // applied.
                if (this.CanJump && Engine.Rnd.Next(10) == 1)
                    this.PBody.ApplyForce(new Vector2(0, -5000 - Engine.Rnd.Next(2000)));
            } else if (!_myboards.PAUSED && !DISABLEDCDS && !Microsoft.Xna.Framework.GamerServices.Guide.IsVisible) {
                // In the tutorial both counts are pinned to their totals, so the time left stays
                // zero.
                if (!_myboards.IsTutorial) {
                    this._superjumpcount += gameTime.ElapsedGameTime.TotalMilliseconds;
                    this._teleportcount += gameTime.ElapsedGameTime.TotalMilliseconds;
                } else {
                    this._superjumpcount = this._superjumpcd;
                    this._teleportcount = this._teleportcd;
                }
            }
            base.Updater(gameTime);
        }
    }
}

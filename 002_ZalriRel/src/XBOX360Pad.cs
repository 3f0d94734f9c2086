/*
 * Reads Xbox 360 gamepads and a keyboard-driven virtual pad into GameController snapshots, times
 * how long each input is held, and raises events on power and signed-in-gamer changes.
 * GameControls builds fresh snapshots: one per physical pad, one from the keyboard, and a merged
 * one combining all five. A GameController either polls those builders in Update or, when
 * orphaned, takes a state handed to CopyState. Each Update first copies its values into PrevState
 * so events and callers can compare frames. InputControlManager owns one controller per player
 * plus the merged one and updates all five together.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

namespace ZalriRel
{ 
  #region GameControllerPower
  public sealed class GameControllerPowerSwitchEventArgs : EventArgs
  {
    public GameControllerPowerState Power;
    public PlayerIndex Player;
    public GameControllerPowerSwitchEventArgs(PlayerIndex player, GameControllerPowerState newstate) { Power = newstate; Player = player; }
  }
  #endregion
  #region GameControllerOwnerChange
  /// <summary>
  /// Carries the gamer references that Update compared, from the previous frame and the current
  /// one.
  /// </summary>
  public sealed class GameControllerOwnerChangedEventArgs : EventArgs
  {
    public SignedInGamer OldOwner;
    public SignedInGamer NewOwner;
    public GameControllerOwnerChangedEventArgs(SignedInGamer  oldgamer, SignedInGamer newgamer) { OldOwner = oldgamer; NewOwner = newgamer; }
  }
  #endregion
  #region GameController
  public class GameController
  {
     #region Fields
     public PlayerIndex Owner;
     public SignedInGamer SignedGamer;
     /// <summary>
     /// Filled by CopyAllState at the start of each Update, so it holds the values from before the
     /// latest read.
     /// </summary>
     public GameController PrevState;
     /// <summary>
     /// Set by the parameterless constructor; Update then polls no hardware and only applies a
     /// state handed to CopyState.
     /// </summary>
     public bool ORPHAN;
     /// <summary>
     /// Makes Update read the merged state of all pads and the keyboard instead of the pad at
     /// Owner.
     /// </summary>
     public bool ANYCONTROLLER;
     #endregion
     #region Events
     public event EventHandler<GameControllerPowerSwitchEventArgs> PowerSwitched;
     public event EventHandler<GameControllerOwnerChangedEventArgs> OwnerChanged;
     #endregion
     #region Public Status Properties
     public bool POWERON;
     public bool Left;
     public bool Right;
     public bool Up;
     public bool Down;
     public bool LeftShoulder;
     public bool LeftStickButton;
     public bool RightShoulder;
     public bool RightStickButton;
     public bool Start;
     public bool Back;
     public bool A;
     public bool B;
     public bool X;
     public bool Y;
     public bool BigButton;
     public bool AnyButton;
     public float TriggerLeft;
     public float TriggerRight;
     /// <summary>
     /// Triggers below these values count as released for the hold timers: at 0.2 the timer stays
     /// zero, at 0.25 it counts.
     /// </summary>
     public float TriggerLeftThreshold = 0.25f;
     public float TriggerRightThreshold = 0.25f;
     /// <summary>
     /// Read only by StickLeftToPad, which needs an axis strictly beyond ±0.5 to press a direction.
     /// </summary>
     public float SticksAxisThreshold = 0.50f;
     public Vector2 StickLeft;
     public Vector2 StickRight;
     /// <summary>
     /// Milliseconds each input has been held without a break, grown by Update and zeroed on the
     /// first frame it is released.
     /// </summary>
     public double TimePushedLeft;
     public double TimePushedRight;
     public double TimePushedUp;
     public double TimePushedDown;
     public double TimePushedLeftShoulder;
     public double TimePushedLeftStick;
     public double TimePushedRightShoulder;
     public double TimePushedRightStick;
     public double TimePushedStart;
     public double TimePushedBack;
     public double TimePushedA;
     public double TimePushedB;
     public double TimePushedX;
     public double TimePushedY;
     public double TimePushedBigButton;
     public double TimePushedAnyButton;
     public double TimePushedTriggerRight;
     public double TimePushedTriggerLeft;
     #endregion

     public GameController()
     {
        ORPHAN = true;
        ANYCONTROLLER = false;
     }

     /// <summary>
     /// Any marks the merged controller and leaves Owner at its default; other values are cast
     /// straight to PlayerIndex, keeping their numeric value.
     /// </summary>
     public GameController(ControllerIndex ci)
     {
        if (ci == ControllerIndex.Any)
        {
           ANYCONTROLLER = true;
        }
        else
        {
           ANYCONTROLLER = false;
           Owner = (PlayerIndex)ci;
           SignedGamer = Owner.GetSignedInGamer();
        }
        ORPHAN = false;
        PrevState = new GameController();
     }

     public void CopyButtonState(GameController state)
     {
        POWERON = state.POWERON;
        // Reset runs before the copy and zeroes this controller's and PrevState's timers, so a
        // disconnected source leaves no stale hold times; buttons are still copied.
        if (!POWERON) Reset();
        Left = state.Left;
        Right = state.Right;
        Up = state.Up;
        Down = state.Down;
        LeftShoulder = state.LeftShoulder;
        LeftStickButton = state.LeftStickButton;
        RightShoulder = state.RightShoulder;
        RightStickButton = state.RightStickButton;
        Start = state.Start;
        Back = state.Back;
        A = state.A;
        B = state.B;
        X = state.X;
        Y = state.Y;
        BigButton = state.BigButton;
        AnyButton = state.AnyButton;
        TriggerLeft = state.TriggerLeft;
        TriggerRight = state.TriggerRight;
        StickLeft = state.StickLeft;
        StickRight = state.StickRight;
     }

     public void CopyAllState(GameController state)
     {
        CopyButtonState(state);
        // When the source is off the timers were just zeroed, so they stay zero instead of taking
        // the source's values.
        if (!POWERON) return;
        TimePushedLeft = state.TimePushedLeft;
        TimePushedRight = state.TimePushedRight;
        TimePushedUp = state.TimePushedUp;
        TimePushedDown = state.TimePushedDown;
        TimePushedLeftShoulder = state.TimePushedLeftShoulder;
        TimePushedLeftStick = state.TimePushedLeftStick;
        TimePushedRightShoulder = state.TimePushedRightShoulder;
        TimePushedRightStick = state.TimePushedRightStick;
        TimePushedStart = state.TimePushedStart;
        TimePushedBack = state.TimePushedBack;
        TimePushedA = state.TimePushedA;
        TimePushedB = state.TimePushedB;
        TimePushedX = state.TimePushedX;
        TimePushedY = state.TimePushedY;
        TimePushedBigButton = state.TimePushedBigButton;
        TimePushedAnyButton = state.TimePushedAnyButton;
        TimePushedTriggerLeft = state.TimePushedTriggerLeft;
        TimePushedTriggerRight = state.TimePushedTriggerRight;
     }

     /// <summary>
     /// Angle from straight up, positive toward the right: (0,1) gives π/2 − π/2 = 0, (1,0) gives π
     /// − π/2 = π/2, (−1,0) gives −π/2, (0,−1) gives −π; results lie in (−3π/2, π/2].
     /// </summary>
     public float GetRadiansFromStickLeft() { return (float)(Math.Atan2(this.StickLeft.Y, -StickLeft.X) - (Math.PI / 2)); }
     public float GetRadiansFromStickRight() { return (float)(Math.Atan2(this.StickRight.Y, -StickRight.X) - (Math.PI / 2)); }

     /// <summary>
     /// An axis changes only when a direction is held; Up beats Down, Left beats Right, and a
     /// diagonal gives (±1, ±1) unnormalised.
     /// </summary>
     public void PadToStickLeft()
     {
        if (this.Up) StickLeft.Y = 1;
        else if (this.Down) StickLeft.Y = -1;
        if (this.Left) StickLeft.X = -1;
        else if (this.Right) StickLeft.X = 1;
     }

     /// <summary>
     /// Only sets directions, never clears them, so existing pad presses stay; a stick at (0.3,
     /// −0.7) sets Down but not Left.
     /// </summary>
     public void StickLeftToPad()
     {
        if (this.StickLeft.Y > SticksAxisThreshold) this.Up = true;
        else if (this.StickLeft.Y < -SticksAxisThreshold) this.Down = true;
        if (this.StickLeft.X < -SticksAxisThreshold) this.Left = true;
        else if (this.StickLeft.X > SticksAxisThreshold) this.Right = true;
     }

     // A state handed to CopyState, copied by Update once PrevState is saved.
     private GameController _copiedstate;

     /// <summary>
     /// Update applies the stored state only on its orphan path; a polling controller reads
     /// hardware instead.
     /// </summary>
     public void CopyState(GameController state, GameTime gameTime)
     {
        _copiedstate = state;
        this.Update(gameTime);
     }

     public void Reset()
     {
        TimePushedLeft = 0;
        TimePushedRight = 0;
        TimePushedUp = 0;
        TimePushedDown = 0;
        TimePushedLeftShoulder = 0;
        TimePushedLeftStick = 0;
        TimePushedRightShoulder = 0;
        TimePushedRightStick = 0;
        TimePushedStart = 0;
        TimePushedBack = 0;
        TimePushedA = 0;
        TimePushedB = 0;
        TimePushedX = 0;
        TimePushedY = 0;
        TimePushedAnyButton = 0;
        TimePushedBigButton = 0;
        TimePushedTriggerLeft = 0;
        TimePushedTriggerRight = 0;
        if (this.PrevState != null) this.PrevState.Reset();
     }

    /// <summary>
    /// Updates the state of the controller.
    ///   Needs to be called every frame 
    /// </summary>
     public void Update(GameTime gameTime)
     {
        // Orphans from the parameterless constructor start without a holder and get one here.
        if (PrevState == null) PrevState = new GameController();
        // Saving before the new read is what makes PrevState hold last frame's values; reversing
        // the order would make every transition check see no change.
        PrevState.CopyAllState(this);
        PrevState.SignedGamer = this.SignedGamer;
        if (!ORPHAN)
        {
           if (ANYCONTROLLER) CopyButtonState(GameControls.GetAny360PadState());
           else CopyButtonState(GameControls.Get360PadState(Owner));
        }
        else if (_copiedstate != null)
        {
           CopyButtonState(_copiedstate);
           _copiedstate = null;
        }
        // The merged controller never sets Owner, so it looks up the gamer for Owner's default
        // value.
        SignedGamer = Owner.GetSignedInGamer();
        // Adding frame time to every timer, then zeroing released ones, leaves each equal to the
        // continuous hold including this frame: three frames of about 16.7 ms read about 50 ms,
        // and the first pressed frame already reads one frame.
        TimePushedLeft += gameTime.ElapsedGameTime.TotalMilliseconds;
        TimePushedRight += gameTime.ElapsedGameTime.TotalMilliseconds;
        TimePushedUp += gameTime.ElapsedGameTime.TotalMilliseconds;
        TimePushedDown += gameTime.ElapsedGameTime.TotalMilliseconds;
        TimePushedLeftShoulder += gameTime.ElapsedGameTime.TotalMilliseconds;
        TimePushedLeftStick += gameTime.ElapsedGameTime.TotalMilliseconds;
        TimePushedRightShoulder += gameTime.ElapsedGameTime.TotalMilliseconds;
        TimePushedRightStick += gameTime.ElapsedGameTime.TotalMilliseconds;
        TimePushedStart += gameTime.ElapsedGameTime.TotalMilliseconds;
        TimePushedBack += gameTime.ElapsedGameTime.TotalMilliseconds;
        TimePushedA += gameTime.ElapsedGameTime.TotalMilliseconds;
        TimePushedB += gameTime.ElapsedGameTime.TotalMilliseconds;
        TimePushedX += gameTime.ElapsedGameTime.TotalMilliseconds;
        TimePushedY += gameTime.ElapsedGameTime.TotalMilliseconds;
        TimePushedBigButton += gameTime.ElapsedGameTime.TotalMilliseconds;
        TimePushedAnyButton += gameTime.ElapsedGameTime.TotalMilliseconds;
        TimePushedTriggerLeft += gameTime.ElapsedGameTime.TotalMilliseconds;
        TimePushedTriggerRight += gameTime.ElapsedGameTime.TotalMilliseconds;

        if (!Left) TimePushedLeft = 0;
        if (!Right) TimePushedRight = 0;
        if (!Up) TimePushedUp = 0;
        if (!Down) TimePushedDown = 0;
        if (!LeftShoulder) TimePushedLeftShoulder = 0;
        if (!LeftStickButton) TimePushedLeftStick = 0;
        if (!RightShoulder) TimePushedRightShoulder = 0;
        if (!RightStickButton) TimePushedRightStick = 0;
        if (!Start) TimePushedStart = 0;
        if (!Back) TimePushedBack = 0;
        if (!A) TimePushedA = 0;
        if (!B) TimePushedB = 0;
        if (!X) TimePushedX = 0;
        if (!Y) TimePushedY = 0;
        if (!BigButton) TimePushedBigButton = 0;
        if (!AnyButton) TimePushedAnyButton = 0;
        // Triggers count as held at or above their threshold.
        if (Math.Abs(TriggerLeft) < TriggerLeftThreshold) TimePushedTriggerLeft = 0;
        if (Math.Abs(TriggerRight) < TriggerRightThreshold) TimePushedTriggerRight = 0;
   
        // Power events fire only when POWERON differs from the value saved in PrevState this
        // frame.
        if(POWERON && !PrevState.POWERON)
        {
          GameControllerPowerSwitchEventArgs ge = new GameControllerPowerSwitchEventArgs(Owner, GameControllerPowerState.On);
          if (PowerSwitched != null)
             PowerSwitched(this, ge);
        }
        else
          if (!POWERON && PrevState.POWERON)
          {
            GameControllerPowerSwitchEventArgs ge = new GameControllerPowerSwitchEventArgs(Owner, GameControllerPowerState.Off);
            if (PowerSwitched != null)
             PowerSwitched(this, ge);
          }

        
        // Compares gamer references, so any different object counts as an owner change.
        if (SignedGamer != PrevState.SignedGamer)
        {
           if (OwnerChanged != null)
              OwnerChanged(this, new GameControllerOwnerChangedEventArgs(PrevState.SignedGamer, this.SignedGamer));
        }
     }
  }
  #endregion
  #region GameControls
  public static class GameControls{
    /// <summary>
     /// Get a controller in the specified PlayerIndex, if not connected returns a orphan gc;
    /// </summary>
    public static GameController Get360PadState(PlayerIndex num)
    {
      // Builds a new orphan from a fresh GamePad read; a disconnected pad returns at once with
      // POWERON false and every input at its default.
      GamePadState ts  = GamePad.GetState(num);
      GameController gc = new GameController();
      gc.POWERON = ts.IsConnected;
      if (!gc.POWERON) return gc;
      gc.Owner = num;
      gc.SignedGamer = gc.Owner.GetSignedInGamer();
      gc.ANYCONTROLLER = false;
      gc.LeftShoulder = ts.Buttons.LeftShoulder == ButtonState.Pressed;
      gc.RightShoulder = ts.Buttons.RightShoulder == ButtonState.Pressed;
      gc.A = ts.Buttons.A == ButtonState.Pressed;
      gc.B = ts.Buttons.B == ButtonState.Pressed;
      gc.X = ts.Buttons.X == ButtonState.Pressed;
      gc.Y = ts.Buttons.Y == ButtonState.Pressed;
      gc.Start = ts.Buttons.Start == ButtonState.Pressed;
      gc.Back = ts.Buttons.Back == ButtonState.Pressed;
      gc.LeftStickButton = ts.Buttons.LeftStick == ButtonState.Pressed;
      gc.RightStickButton = ts.Buttons.RightStick == ButtonState.Pressed;
      gc.Left = ts.DPad.Left == ButtonState.Pressed;
      gc.Right = ts.DPad.Right == ButtonState.Pressed;
      gc.Up = ts.DPad.Up == ButtonState.Pressed;
      gc.Down = ts.DPad.Down == ButtonState.Pressed;
      gc.TriggerLeft = ts.Triggers.Left;
      gc.TriggerRight = ts.Triggers.Right;
      gc.StickLeft = ts.ThumbSticks.Left;
      gc.StickRight = ts.ThumbSticks.Right;
      gc.BigButton = ts.Buttons.BigButton == ButtonState.Pressed;
      // AnyButton covers only A, B, X, Y, Start and Back, not shoulders, stick buttons, D-pad,
      // triggers or BigButton.
      gc.AnyButton = gc.A || gc.B || gc.X || gc.Y || gc.Start || gc.Back;

      return gc;
    }

    public static GameController GetAny360PadState()
    {
      GameController c1 = Get360PadState(PlayerIndex.One);
      GameController c2 = Get360PadState(PlayerIndex.Two);
      GameController c3 = Get360PadState(PlayerIndex.Three);
      GameController c4 = Get360PadState(PlayerIndex.Four);
      GameController cv = GetVirtual360PadState();
      GameController c = new GameController();
      c.ANYCONTROLLER = true;
      // The virtual pad always reports POWERON true, so the merged state is always on and the
      // early return below is never taken.
      c.POWERON =    c1.POWERON || c2.POWERON || c3.POWERON || c4.POWERON || cv.POWERON;

      if (!c.POWERON) return c;
      
      // Physical left sticks past the threshold press D-pad directions before the OR below; the
      // virtual pad needs no conversion because the same keys already set its directions.
      c1.StickLeftToPad();
      c2.StickLeftToPad();
      c3.StickLeftToPad();
      c4.StickLeftToPad();
      c.LeftShoulder = c1.LeftShoulder || c2.LeftShoulder || c3.LeftShoulder || c4.LeftShoulder || cv.LeftShoulder ;
      c.RightShoulder = c1.RightShoulder || c2.RightShoulder || c3.RightShoulder || c4.RightShoulder || cv.RightShoulder ;
      c.A = c1.A || c2.A || c3.A || c4.A || cv.A ;
      c.B = c1.B || c2.B || c3.B || c4.B || cv.B ;
      c.X = c1.X || c2.X || c3.X || c4.X || cv.X ;
      c.Y = c1.Y || c2.Y || c3.Y || c4.Y || cv.Y ;
      c.Start = c1.Start || c2.Start || c3.Start || c4.Start || cv.Start ;
      c.Back = c1.Back || c2.Back || c3.Back || c4.Back || cv.Back ;
      c.LeftStickButton = c1.LeftStickButton || c2.LeftStickButton || c3.LeftStickButton || c4.LeftStickButton || cv.LeftStickButton ;
      c.RightStickButton = c1.RightStickButton || c2.RightStickButton || c3.RightStickButton || c4.RightStickButton || cv.RightStickButton ;
      c.Left = c1.Left || c2.Left || c3.Left || c4.Left || cv.Left ;
      c.Right = c1.Right || c2.Right || c3.Right || c4.Right || cv.Right ;
      c.Up = c1.Up || c2.Up || c3.Up || c4.Up || cv.Up ;
      c.Down = c1.Down || c2.Down || c3.Down || c4.Down || cv.Down ;
      // Each trigger takes the largest of the five sources; disconnected pads contribute zero.
      c.TriggerLeft = c1.TriggerLeft;
      if (c.TriggerLeft < c2.TriggerLeft) c.TriggerLeft = c2.TriggerLeft;
      if (c.TriggerLeft < c3.TriggerLeft) c.TriggerLeft = c3.TriggerLeft;
      if (c.TriggerLeft < c4.TriggerLeft) c.TriggerLeft = c4.TriggerLeft;
      if (c.TriggerLeft < cv.TriggerLeft) c.TriggerLeft = cv.TriggerLeft;
      c.TriggerRight = c1.TriggerRight;
      if (c.TriggerRight < c2.TriggerRight) c.TriggerRight = c2.TriggerRight;
      if (c.TriggerRight < c3.TriggerRight) c.TriggerRight = c3.TriggerRight;
      if (c.TriggerRight < c4.TriggerRight) c.TriggerRight = c4.TriggerRight;
      if (c.TriggerRight < cv.TriggerRight) c.TriggerRight = cv.TriggerRight;
      // Stick vectors come only from the keyboard, so physical sticks reach the merged controller
      // only through the D-pad conversion above.
      c.StickLeft = cv.StickLeft;
      c.StickRight = cv.StickRight;
      c.BigButton = c1.BigButton || c2.BigButton || c3.BigButton || c4.BigButton || cv.BigButton;
      c.AnyButton = c.A || c.B || c.X || c.Y || c.Start || c.Back;
      return c;
    }

    public static GameController GetVirtual360PadState()
    {
      GameController  gc = new GameController();
      KeyboardState ks = Keyboard.GetState();
      // The keyboard has no connection state, so it is always on.
      gc.POWERON = true; 
      gc.LeftShoulder = ks.IsKeyDown(Keys.NumPad0);
      gc.RightShoulder = ks.IsKeyDown(Keys.NumPad1);
      gc.A = ks.IsKeyDown(Keys.Space);
      gc.B = ks.IsKeyDown(Keys.R);
      gc.X = ks.IsKeyDown(Keys.F);
      gc.Y = ks.IsKeyDown(Keys.C);
      gc.Start = ks.IsKeyDown(Keys.H);
      gc.Back = ks.IsKeyDown(Keys.G);
      // NumPad1 also drives RightShoulder, so one key reports two buttons.
      gc.LeftStickButton = ks.IsKeyDown(Keys.NumPad1);
      gc.RightStickButton = ks.IsKeyDown(Keys.NumPad4);
      gc.Left = ks.IsKeyDown(Keys.A);
      gc.Right = ks.IsKeyDown(Keys.D);
      gc.Up = ks.IsKeyDown(Keys.W);
      gc.Down = ks.IsKeyDown(Keys.S);
      if (ks.IsKeyDown(Keys.Q)) gc.TriggerLeft = 1; else gc.TriggerLeft = 0f;
      if (ks.IsKeyDown(Keys.E)) gc.TriggerRight = 1; else gc.TriggerRight = 0;
      Vector2 v2 = new Vector2();
      // Opposite keys cancel, W with S giving Y 0, and W with D gives (1, 1), length about 1.41,
      // unnormalised.
      if (ks.IsKeyDown(Keys.W)) v2.Y += 1;
      if (ks.IsKeyDown(Keys.S)) v2.Y += -1;
      if (ks.IsKeyDown(Keys.A)) v2.X += -1;
      if (ks.IsKeyDown(Keys.D)) v2.X += 1;
      gc.StickLeft = v2;
      Vector2 v1 = new Vector2();
      if (ks.IsKeyDown(Keys.Up)) v1.Y += 1;
      if (ks.IsKeyDown(Keys.Down)) v1.Y += -1;
      if (ks.IsKeyDown(Keys.Left)) v1.X += -1;
      if (ks.IsKeyDown(Keys.Right)) v1.X += 1;
      gc.StickRight = v1;
      gc.BigButton = ks.IsKeyDown(Keys.F10);
      gc.AnyButton = gc.A || gc.B || gc.X || gc.Y || gc.Start || gc.Back;
      return gc;
    }
    
  }
  #endregion
  #region InputControlManager and Input State
  public class InputControlManager : EngineComponent
  {
     public GameController ControllerA;
     public GameController ControllerB;
     public GameController ControllerC;
     public GameController ControllerD;
     public GameController AnyController;

     public InputControlManager(Engine engine): base(engine)
     {
        // Each constructor reads the signed-in gamer for its index at creation.
        ControllerA = new GameController(ControllerIndex.One);
        ControllerB = new GameController(ControllerIndex.Two);
        ControllerC = new GameController(ControllerIndex.Three);
        ControllerD = new GameController(ControllerIndex.Four);
        AnyController = new GameController(ControllerIndex.Any);
     }

    /// <summary>
     /// Returns the correct controller for the player. Index 4, the keyboard's virtual pad, gets
    /// the controller that merges it with the pads. Any other invalid index returns null.
    /// </summary>
     public GameController GetPlayerController(PlayerIndex  pi)
     {
        // Comparing as int lets an index outside One to Four select the merged controller; the
        // others match on each controller's Owner, set in the constructor.
        if ((int)pi == (int)ControllerIndex.Any) return AnyController;
        if (ControllerA.Owner == pi) return ControllerA;
        if (ControllerB.Owner == pi) return ControllerB;
        if (ControllerC.Owner == pi) return ControllerC;
        if (ControllerD.Owner == pi) return ControllerD;
        return null;
     }

     public void Reset()
     {
        // Zeroes hold timers only; button values and power flags stay, so the next Update still
        // compares against them.
        ControllerA.Reset();
        ControllerB.Reset();
        ControllerC.Reset();
        ControllerD.Reset();
        AnyController.Reset();
     }

     protected override void Updater(GameTime gameTime)
     {
        // Each controller polls on its own, so the merged one reads all four pads and the keyboard
        // again rather than reusing these reads.
        ControllerA.Update(gameTime);
        ControllerB.Update(gameTime);
        ControllerC.Update(gameTime);
        ControllerD.Update(gameTime);
        AnyController.Update(gameTime);
     }
  }
  #endregion
}

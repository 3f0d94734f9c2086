/*
 * Runs as a game whose only job is to show an exception's message and stack trace. The constructor
 * copies both strings and swaps accented letters for plain ones. LoadContent sets a 1280×720 back
 * buffer and loads the font. Draw writes the text every frame, and Update exits when Back is
 * pressed on the first pad.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;

namespace ZalriRel
{
  public class CrashDebugGame : Microsoft.Xna.Framework.Game
  {
    SpriteBatch spriteBatch;
    SpriteFont font;
    readonly Exception exception;
    string message, stack;

    GraphicsDeviceManager _graphics;
    
    public CrashDebugGame(Exception exception)
    {
      this.exception = exception;
      _graphics = new GraphicsDeviceManager(this);

      string illegalChars = "áàäéèëíìïóòöúùüñÁÀÄÉÈËÍÌÏÓÒÖÚÙÜÑçÇ";
      string replaceChars = "aaaeeeiiiooouuunAAAEEEIIIOOOUUUNcC";

      message = exception.Message;
      stack = exception.StackTrace;

      // The two strings line up letter by letter, so the character at index i becomes the one at
      // the same index. For example, "é" at index 3 becomes "e".
      for (int i = 0; i < replaceChars.Length; i++)
      {
        var illegalChar = illegalChars.Substring(i, 1);
        var replaceChar = replaceChars.Substring(i, 1);

        message = message.Replace(illegalChar, replaceChar);
        stack = stack.Replace(illegalChar, replaceChar);
      }
    }

    protected override void LoadContent()
    {
      _graphics.PreferredBackBufferWidth = 1280;
      _graphics.PreferredBackBufferHeight = 720;
      _graphics.ApplyChanges();

      font = Content.Load<SpriteFont>("Content/Fonts/CrashFont");
      spriteBatch = new SpriteBatch(GraphicsDevice);
    }

    protected override void Update(GameTime gameTime)
    {
      if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
        Exit();

      base.Update(gameTime);
    }

    protected override void Draw(GameTime gameTime)
    {
      GraphicsDevice.Clear(Color.Black);

      spriteBatch.Begin();
      // Lines are 20 pixels apart, starting at y 100. The stack trace is drawn last, so its own
      // newlines let it run on down the screen.
      spriteBatch.DrawString(font, "**** CRASH LOG ****", new Vector2(100, 100), Color.White);
      spriteBatch.DrawString(font, "Press Back to Exit", new Vector2(100, 120), Color.White);
      spriteBatch.DrawString(font, String.Format("Exception: {0}", message), new Vector2(100, 140), Color.White);
      spriteBatch.DrawString(font, String.Format("Stack Trace:\n{0}", stack), new Vector2(100, 160), Color.White);
      spriteBatch.End();

      base.Draw(gameTime);
    }
  }
}

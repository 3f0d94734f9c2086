using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace ZalriRel
{
  /// <summary>
  /// Standardní položka 2D menu
  /// </summary>
  public class MenuItem2D : Drawable2DEntity
  {
    /// <summary>
    /// Zda je daná položka povolena
    /// </summary>
    public bool IsEnabled;
    /// <summary>
    /// Zda je daná položka aktivní
    /// </summary>
    public bool Active;

    // Fields
    protected Menu2D parent;
    protected float scale;
    protected int id;
    protected Menu2DItemType type;

    /// <summary>
    /// Typ položky
    /// </summary>
    public Menu2DItemType Type
    {
      get { return type; }
    }

    /// <summary>
    /// Akce - pokud bude nenull, tak se při potvrzení (stiknutí) akce provede položkou menu
    /// </summary>
    public MenuItemAction Action;
    /// <summary>
    /// Povolovač - pokud bude nenull, tak se podle něj povolí akce položkou menu
    /// </summary>
    public MenuItemEnabler Enabler;
    
    /// <summary>
    /// X follows the parent menu's location at creation; y sets the row.
    /// </summary>
    public MenuItem2D(Engine game, string file, Menu2D parent, int y, int id, float scale, bool enabled)
      : base(game, file)
    {
      IsEnabled = enabled;
      Active = false;
      this.parent = parent;
      Location.X = parent.Location.X;
      Location.Y = y;
      this.id = id;
      this.scale = scale;
      DrawMode = EntDrawMode.CameraForeground;
    }

    /// <summary>
    /// Skipped while the game window is inactive. A set Enabler overrides IsEnabled every update,
    /// including the constructor's value.
    /// </summary>
    protected override void Updater(GameTime gameTime)
    {
      if (!this.Engine.IsActive)
        return;

      if (Enabler != null)
        IsEnabled = Enabler();

      base.Updater(gameTime);
    }    
  }
}

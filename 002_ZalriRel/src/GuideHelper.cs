using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace ZalriRel
{
  /// <summary>
  /// Statická třída která usnadňuje použití Xbox360 uživatelského rozhraní
  /// </summary>
  public static class GuideHelper
  {
    private static int? dialogResult = null;

    public static bool Showing { get; set; }

    public static void Notification(this PlayerIndex player, string header, string text)
    {
      if (Guide.IsVisible)
        return;

      Guide.BeginShowMessageBox(player, header, text, new string[] { "OK" }, 0, MessageBoxIcon.None, NotificationEnd, null);
    } 

    /// <summary>
    /// Zobrazí standardní zprávu v Xbox360 uživatelském rozhraní
    /// </summary>
    /// <param name="title">Nadpis</param>
    /// <param name="text">Text zprávy</param>
    /// <param name="buttons">Tlačítka na stisknutí</param>
    /// <param name="focusButton">Označené tlačítko</param>
    /// <param name="icon">Ikona</param>
    /// <returns>Výsledek akce (tlačítko)</returns>
    public static int? ShowMessageBox(string title, string text, IEnumerable<string> buttons, int focusButton, MessageBoxIcon icon)
    {
      // Meant to be polled every frame. It returns null while the box is pending, then once the
      // chosen button index, or -1 if closed without one, and resets for the next box.
      if (Guide.IsVisible)
        return null;

      if (dialogResult.HasValue)
      {
        int? result = dialogResult;
        dialogResult = null;
        Showing = false;
        return result;
      }

      if (Showing)
        return null;

      Showing = true;

      Guide.BeginShowMessageBox(title, text, buttons, focusButton, icon, MessageBoxEnd, null);

      return null;      
    }

    private static void NotificationEnd(IAsyncResult result)
    {
      // A notification has no answer to keep, so it must not complete the next message box.
      Guide.EndShowMessageBox(result);
    }

    private static void MessageBoxEnd(IAsyncResult result)
    {
      // EndShowMessageBox gives null when no button was chosen; storing -1 keeps HasValue as the
      // completion signal.
      dialogResult = Guide.EndShowMessageBox(result);
      if (!dialogResult.HasValue)
      {
        dialogResult = -1;
      }
    }
  }
}

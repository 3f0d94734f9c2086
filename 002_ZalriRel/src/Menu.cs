using System;

namespace ZalriRel
{
    /// <summary>
    /// Delegate that allows a method to be called as a result of an action in a menu
    /// </summary>
    public delegate void MenuItemAction();

    /// <summary>
    /// Delegate that allows validation of an item in a menu.
    /// </summary>
    /// <returns>True if the item is to be enabled and selected</returns>
    public delegate bool MenuItemEnabler();
}

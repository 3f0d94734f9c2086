using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ZalriRel
{
    /// <summary>
    /// Delegate that sets the choosen parameters on an fx file. Used to set environment and attributes of a model
    /// </summary>
    public delegate void FXParametersModifier(Effect effect);
}

/*
 * Declares shared enums: difficulty levels with explicit values 0 to 3, where Tutorial comes last,
 * and which part of a piece a rotation applies to.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using ZalriRel;



namespace PinkyVsBlocks
{
    public enum DifficultyLevel {Easy=0,Normal=1,Hard=2,Tutorial=3};

    public enum PieceRotation {Blue,Yellow,Both };
}

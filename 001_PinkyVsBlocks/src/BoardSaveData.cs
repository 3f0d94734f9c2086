/*
 * Holds one board's saved state as plain fields: the controlling player, Pinky's position,
 * cooldowns, lives and velocity, the piece position, the piece indices, the board number, the
 * difficulty and a Hash string.
 */
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using System.Security.Cryptography;

namespace PinkyVsBlocks
{
    public struct BoardSaveData
    {
        public PlayerIndex Control;

        public Vector2 PinkyLocation;
        public double PinkySuperjumpCD;
        public double PinkyTeleportCD;
        public int PinkyLives;
        public float PinkyLinearVelocity;
        public Vector2 PieceLocation;

        public int NextPiece;
        public int CurrentPiece;

        public int CurrentBoard;

        public DifficultyLevel Difficulty;

        public string Hash;

    }
}

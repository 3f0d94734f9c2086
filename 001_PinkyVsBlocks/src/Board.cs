/*
 * Plain data for one board: its world origin, grid size, cell grid, special points, gate and
 * timing values, read by the player's collision code.
 */
using Microsoft.Xna.Framework;

namespace PinkyVsBlocks {
    public class Board {
        public int ID;
        public int BaseX;
        public int BaseY;
        public int Width;
        public int Height;
        public int Speed;
        public int DesplY;
        public string Description;
        public int[] PermittedBlocks;
        /// <summary>
        /// Indexed [column, row]: Pinky.SkipCollisions reads Data[j, i] with j below Width and i
        /// below Height.
        /// </summary>
        public int[,] Data;
        public Point Spawn;
        public Point Pass;
        public Point IncomingPass;
        public Point Drop;
        public bool Teleported;
        public Gate Gate;
        public int LinesToOpen;
        public int TotalLinesToOpen;
        public bool IsTimeAttack;
        public int Time;
    }
}

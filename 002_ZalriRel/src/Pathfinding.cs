using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using System.IO;
using Microsoft.Xna.Framework.Input;

namespace ZalriRel
{
    /// <summary>
    /// Straight-line path checks against a set of polyline obstacles.
    /// </summary>
    public class PathFinding
    {
        List<PolyLine> _obstacles;
        PolyLine[] _adjMatrix;

        public PathFinding()
        {
            this._obstacles = new List<PolyLine>();
        }

        public void AddObstacle(PolyLine poly)
        {
            this._obstacles.Add(poly);
            // Any new obstacle invalidates the matrix, so Path throws until BuildAdjMatrix runs
            // again.
            this._adjMatrix = null;
        }

        public void BuildAdjMatrix()
        {
            
        }

        /// <summary>
        /// Returns the direct segment from a to b only when no obstacle crosses it; otherwise
        /// returns null.
        /// </summary>
        public PolyLine Path(Vector2 a, Vector2 b)
        {
            if (this._adjMatrix == null)
                throw new InvalidOperationException("You need to build the adjacency matrix in orde to find paths.");

            Line r = new Line(a, b);
            List<PolyLine> PolysIntersected = new List<PolyLine>();
            foreach (PolyLine p in this._obstacles)
                if (p.Intersect(r))
                    PolysIntersected.Add(p);
            if (PolysIntersected.Count == 0)
                return new PolyLine(r);
            else return null;
        }
    }
}

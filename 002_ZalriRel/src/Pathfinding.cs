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

        /// <summary>
        /// Links every pair of obstacle vertices that see each other: entry i * n + j holds the
        /// segment from vertex i to vertex j, or null when an obstacle is in the way.
        /// </summary>
        public void BuildAdjMatrix()
        {
            List<Vector2> nodes = Nodes();
            this._adjMatrix = new PolyLine[nodes.Count * nodes.Count];
            for (int i = 0; i < nodes.Count; i++)
                for (int j = 0; j < nodes.Count; j++)
                    if (i != j && !Blocked(new Line(nodes[i], nodes[j])))
                        this._adjMatrix[i * nodes.Count + j] = new PolyLine(new Line(nodes[i], nodes[j]));
        }

        private List<Vector2> Nodes()
        {
            return this._obstacles.SelectMany(p => p.Points).Distinct().ToList();
        }

        /// <summary>
        /// An obstacle blocks a segment when it crosses it anywhere but at the segment's own ends;
        /// a closed one (its end on its start) also blocks a segment that runs inside it, between
        /// its ends or the vertices it passes through.
        /// </summary>
        private bool Blocked(Line l)
        {
            foreach (PolyLine p in this._obstacles)
            {
                foreach (Vector2 v in p.IntersectionPoints(l))
                    if (Vector2.Distance(v, l.A) > 0.001f && Vector2.Distance(v, l.B) > 0.001f)
                        return true;
                if (p.Start == p.End)
                {
                    List<Vector2> cuts = p.Points.Where(v => OnSegment(v, l)).Append(l.A).Append(l.B)
                        .OrderBy(v => Vector2.Distance(l.A, v)).ToList();
                    for (int i = 1; i < cuts.Count; i++)
                        if (Inside(p, (cuts[i - 1] + cuts[i]) / 2))
                            return true;
                }
            }
            return false;
        }

        private static bool OnSegment(Vector2 v, Line l)
        {
            Vector2 d = l.B - l.A;
            float t = MathHelper.Clamp(Vector2.Dot(v - l.A, d) / d.LengthSquared(), 0, 1);
            return Vector2.Distance(v, l.A + t * d) < 0.001f;
        }

        /// <summary>
        /// Strictly inside a closed polyline: not on its outline, and an odd count of its sides
        /// to the right of the point.
        /// </summary>
        private static bool Inside(PolyLine p, Vector2 v)
        {
            bool inside = false;
            foreach (Line e in p.Lines)
            {
                if (OnSegment(v, e))
                    return false;
                if ((e.A.Y > v.Y) != (e.B.Y > v.Y) && v.X < e.A.X + (v.Y - e.A.Y) * (e.B.X - e.A.X) / (e.B.Y - e.A.Y))
                    inside = !inside;
            }
            return inside;
        }

        /// <summary>
        /// Returns the direct segment from a to b when no obstacle crosses it; otherwise the
        /// shortest way round the obstacles' vertices, or null when there is none.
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
            else return ShortestPath(a, b);
        }

        /// <summary>
        /// Dijkstra over the obstacle vertices, with a as the first node and b as the last.
        /// </summary>
        private PolyLine ShortestPath(Vector2 a, Vector2 b)
        {
            List<Vector2> inner = Nodes();
            List<Vector2> nodes = new List<Vector2>(inner);
            nodes.Insert(0, a);
            nodes.Add(b);
            int n = nodes.Count, m = inner.Count;
            double[] dist = Enumerable.Repeat(double.MaxValue, n).ToArray();
            int[] prev = Enumerable.Repeat(-1, n).ToArray();
            bool[] done = new bool[n];
            dist[0] = 0;
            for (int k = 0; k < n; k++)
            {
                int u = -1;
                for (int i = 0; i < n; i++)
                    if (!done[i] && dist[i] < double.MaxValue && (u < 0 || dist[i] < dist[u]))
                        u = i;
                if (u < 0 || u == n - 1)
                    break;
                done[u] = true;
                for (int v = 1; v < n; v++)
                {
                    bool linked = (u == 0 || v == n - 1)
                        ? !Blocked(new Line(nodes[u], nodes[v]))
                        : this._adjMatrix[(u - 1) * m + (v - 1)] != null;
                    double d = dist[u] + Vector2.Distance(nodes[u], nodes[v]);
                    if (!done[v] && linked && d < dist[v])
                    {
                        dist[v] = d;
                        prev[v] = u;
                    }
                }
            }
            if (prev[n - 1] < 0)
                return null;
            List<int> order = new List<int>();
            for (int v = n - 1; v > 0; v = prev[v])
                order.Insert(0, v);
            PolyLine path = new PolyLine(new Line(a, nodes[order[0]]));
            for (int i = 1; i < order.Count; i++)
                path.AddEndPoint(nodes[order[i]]);
            return path;
        }
    }
}

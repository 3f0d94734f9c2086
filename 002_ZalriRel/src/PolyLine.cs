/*
 * An ordered chain of points with one Line between each neighbouring pair and a running total of
 * their lengths. It starts from a single Line and its own methods grow it only at the end, so
 * Points keeps one more entry than Lines. Both lists are returned directly, and changing them from
 * outside bypasses the length total.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace ZalriRel
{
    public class PolyLine
    {
        List<Vector2> _points;
        public List<Vector2> Points
        {
            get { return this._points; }
        }

        List<Line> _lines; 
        public List<Line> Lines
        {
            get { return this._lines; }
        }
        public Vector2 Start
        {
            get
            {
                return this._points[0];
            }
        }

        public Vector2 End
        {
            get
            {
                return this._points[this._points.Count - 1];
            }
        }

        double _length;
        public double Length
        {
            get
            {
                return this._length;
            }
        }

        public PolyLine(Line i)
        {
            this._points = new List<Vector2>();
            this._lines = new List<Line>();
            this._lines.Add(i);
            this._points.Add(i.A);
            this._points.Add(i.B);
            this._length = i.Length;
        }

        public void AddEndPoint(Vector2 p)
        {
            Line l = new Line(this.End, p);
            this._lines.Add(l);
            this._points.Add(p);
            this._length += l.Length;
        }

        /// <summary>
        /// Appends the other chain's points after its first only when it starts exactly where this
        /// one ends; otherwise nothing changes.
        /// </summary>
        public void Join(PolyLine other)
        {
            if (this.End == other.Start)
                for (int a = 1; a < other.Points.Count; a++)
                    this.AddEndPoint(other.Points[a]);
        }
        
        /// <summary>
        /// One entry per segment that Line.IntersectionPoint reports a point for, so a crossing at
        /// a shared vertex can appear twice.
        /// </summary>
        public List<Vector2> IntersectionPoints(Line other)
        {
            List<Vector2> l = new List<Vector2>();
            foreach (Line r in this._lines)
            {
                Vector2? v = r.IntersectionPoint(other);
                if (v.HasValue) 
                    l.Add(v.Value);
            }
            return l;
        }

        public bool Intersect(Line other)
        {
            return this.IntersectionPoints(other).Count > 0;
        }
        
        /// <summary>
        /// Looks at vertices only, not at points along segments, and keeps the earliest on ties.
        /// From (3,3), points (0,0) and (3,4) are about 4.24 and 1 away, giving (3,4).
        /// </summary>
        public Vector2 NearestPoint(Vector2 p)
        {
            Vector2 Nearest = this.Start;
            double Distance = p.Distance(this.Start), tDistance;
            foreach (Vector2 v in this._points)
            {
                tDistance = p.Distance(v);
                if (tDistance < Distance)
                {
                    Distance = tDistance;
                    Nearest = v;
                }
            }
            return Nearest;
        }

        
    }
}

using Microsoft.Xna.Framework;

namespace ZalriRel
{
    /// <summary>
    /// Objeto que representa una trayectoria 2D
    /// </summary>
    public class Path2D
    {
        /// <summary>
        /// Eje X de la trayectoria
        /// </summary>
        private Curve _xpath;

        /// <summary>
        /// Eje Y de la trayectoria
        /// </summary>
        private Curve _ypath;

        /// <summary>
        /// Cuenta de puntos de control
        /// </summary>
        public int Count
        {
            // The X and Y curves always receive and lose keys together, so either curve's count
            // gives the number of control points.
            get { return _xpath.Keys.Count; }
        }

        /// <summary>
        /// Constructor de la trayectoria
        /// </summary>
        public Path2D()
        {
            _xpath = new Curve();
            _ypath = new Curve();
        }

        /// <summary>
        /// Añade un punto de control
        /// </summary>
        /// <param name="point">Punto de control</param>
        /// <param name="time">Tiempo ala llegada al punto</param>
        public void AddControlPoint(Vector2 point, float time)
        {
            // CurveKeyCollection sorts keys by position, so points can be added in any time order.
            // Indexes then follow time, not insertion order.
            _xpath.Keys.Add(new CurveKey(time, point.X));
            _ypath.Keys.Add(new CurveKey(time, point.Y));
        }

        /// <summary>
        /// Reemplaza el punto final
        /// </summary>
        /// <param name="point">Punto</param>
        public void ReplaceFinishPoint(Vector2 point)
        {
            // The point is replaced at the same time as the old last key. This throws on an empty
            // path.
            float time = _xpath.Keys[Count - 1].Position;
            ReplaceFinishPoint(point, time);
        }

        /// <summary>
        /// Reemplaza el punto final
        /// </summary>
        /// <param name="point">Punto</param>
        /// <param name="time">Tiempo</param>
        public void ReplaceFinishPoint(Vector2 point, float time)
        {
            // The Y key is removed first, while Count still counts the X key.
            _ypath.Keys.RemoveAt(Count - 1);
            _xpath.Keys.RemoveAt(Count - 1);
            AddControlPoint(point, time);
        }

        /// <summary>
        /// Obtiene el punto final
        /// </summary>
        /// <returns>Punto final</returns>
        public Vector2 GetFinishPoint()
        {
            return GetControlPoint(Count - 1);
        }

        /// <summary>
        /// Obtiene el tiempo del punto final
        /// </summary>
        /// <returns>Tiempo final</returns>
        public float GetFinishTime()
        {
            return _xpath.Keys[Count - 1].Position;
        }

        /// <summary>
        /// Obtiene un punto determinado
        /// </summary>
        /// <param name="index">Índice del punto</param>
        /// <returns>Punto buscado</returns>
        public Vector2 GetControlPoint(int index)
        {
            return new Vector2(_xpath.Keys[index].Value, _ypath.Keys[index].Value);
        }

        /// <summary>
        /// Evalua la trayectoria y obtiene el punto actual
        /// </summary>
        /// <param name="time">Tiempo actual</param>
        /// <returns>Posición actual</returns>
        public Vector2 Evaluate(float time)
        {
            // Outside the key range, the result follows each Curve's pre-loop and post-loop
            // settings, which are left at their defaults.
            return new Vector2(_xpath.Evaluate(time), _ypath.Evaluate(time));
        }
    }
}

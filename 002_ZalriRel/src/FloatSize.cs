using System;
using Microsoft.Xna.Framework;

namespace ZalriRel
{
    /// <summary>
    /// Estructura de tamaño en números flotantes
    /// </summary>
    public struct FloatSize : IEquatable<FloatSize>
    {
        /// <summary>
        /// Ancho
        /// </summary>
        public float Width;

        /// <summary>
        /// Largo
        /// </summary>
        public float Height;

        /// <summary>
        /// Constructor de la estructura
        /// </summary>
        /// <param name="width">Ancho</param>
        /// <param name="height">Largo</param>
        public FloatSize(float width, float height)
        {
            Width = width;
            Height = height;
        }

        /// <summary>
        /// Compara dos estructuras
        /// </summary>
        /// <param name="other">Estructura</param>
        /// <returns>True si son iguales</returns>
        public bool Equals(FloatSize other)
        {
            // This is exact float comparison, so sizes that differ only by rounding are not equal.
            return Width == other.Width && Height == other.Height;
        }

        /// <summary>
        /// The division is done per component, for example 800x600 / 400x300 = (2, 2). Dividing by
        /// a zero width or height gives infinity or NaN.
        /// </summary>
        public static Vector2 operator /(FloatSize value1, FloatSize value2)
        {
            return new Vector2(value1.Width / value2.Width, value1.Height / value2.Height);
        }
    }
}

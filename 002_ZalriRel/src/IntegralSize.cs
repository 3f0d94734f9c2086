using System;
using Microsoft.Xna.Framework;

namespace ZalriRel
{
    /// <summary>
    /// Estructura de tamaño en números enteros
    /// </summary>
    public struct IntegralSize : IEquatable<IntegralSize>
    {
        /// <summary>
        /// Ancho
        /// </summary>
        public int Width;

        /// <summary>
        /// Largo
        /// </summary>
        public int Height;

        /// <summary>
        /// Constructor de la estructura
        /// </summary>
        /// <param name="width">Ancho</param>
        /// <param name="height">Largo</param>
        public IntegralSize(int width, int height)
        {
            Width = width;
            Height = height;
        }

        /// <summary>
        /// Compara dos estructuras
        /// </summary>
        /// <param name="other">Estructura</param>
        /// <returns>True si son iguales</returns>
        public bool Equals(IntegralSize other)
        {
            return Width == other.Width && Height == other.Height;
        }

        /// <summary>
        /// The casts force float division, so 3/2 gives 1.5 rather than 1. A zero divisor gives
        /// infinity or NaN instead of throwing.
        /// </summary>
        public static Vector2 operator /(IntegralSize value1, IntegralSize value2)
        {
            return new Vector2((float)value1.Width / value2.Width, (float)value1.Height / value2.Height);
        }
    }
}

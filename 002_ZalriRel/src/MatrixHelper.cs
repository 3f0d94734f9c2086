/*
 * Extracts rotation angles from matrices. Roll, pitch and yaw come from arctangents of matrix
 * elements, and a 2D position, rotation and scale come from a full decomposition.
 */
using System;
using Microsoft.Xna.Framework;

namespace ZalriRel
{
	public static class MatrixHelper
	{
		public static float GetRoll(Matrix m)
		{
			return (float)Math.Atan(m.M21 / m.M11);
		}

		public static float GetPitch(Matrix m)
		{
			return (float)Math.Atan(m.M31 / Math.Sqrt((m.M32 * m.M32) + (m.M33 * m.M33)));
		}

		public static float GetYaw(Matrix m)
		{
			return (float)Math.Atan(m.M32 / m.M33);
		}

    public static void DecomposeMatrix(ref Matrix matrix, out Vector2 position, out float rotation, out Vector2 scale)
    {
      Vector3 pos3, scale3;
      Quaternion rot;
      matrix.Decompose(out scale3, out rot, out pos3);

      // quaternion to rotation around a 2D axis
      Vector2 v = Vector2.Transform(Vector2.UnitX, rot);
      // The angle comes from the rotated X axis. For example, a 90° turn about Z maps UnitX to (0,
      // 1), and Atan2(1, 0) is π/2.
      rotation = (float)Math.Atan2(v.Y, v.X);

      position = new Vector2(pos3.X, pos3.Y);
      scale = new Vector2(scale3.X, scale3.Y);
    }
	}
}

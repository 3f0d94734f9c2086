/*
 * Lays out one vertex for multitextured drawing as a position, normal, texture coordinate and four
 * weights. The element table gives each field's byte offset in declaration order, and it passes
 * the weights as a second texture-coordinate channel.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace ZalriRel
{
    /// <summary>
    /// Custom vertex structure used to draw multitextured gameworlds
    /// </summary>
    public struct VertexMultitextured
    {
        public Vector3 Position;
        public Vector3 Normal;
        public Vector2 TextureCoordinate;
        public Vector4 TexWeights;

        /// <summary>
        /// Twelve floats of four bytes each make 48 bytes, and the offsets 0, 12, 24 and 32 follow
        /// from the same sizes.
        /// </summary>
        public static int SizeInBytes = (3 + 3 + 2 + 4) * 4;

        // Describe the layout of this vertex structure.
        public static VertexElement[] VertexElements = new VertexElement[]
	        {
		        new VertexElement(0,  VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
		        new VertexElement(12, VertexElementFormat.Vector3, VertexElementUsage.Normal, 0),
		        new VertexElement(24, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0),
		        new VertexElement(32, VertexElementFormat.Vector4, VertexElementUsage.TextureCoordinate, 1)
	        };
    }
}

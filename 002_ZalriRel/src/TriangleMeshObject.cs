using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using JigLibX.Geometry;

namespace ZalriRel
{
    /// <summary>
    /// class for triangle mesh objects in level editor only
    /// </summary>
    public class TriangleMeshObject : Physical3DEntity
    {
       

        /// <summary>
        /// Holds every triangle of the model, added to the skin as its single primitive.
        /// </summary>
        TriangleMesh triangleMesh; // for triangle mesh

        /// <summary>
        /// constructor to initialize public member variables
        /// </summary>
        public TriangleMeshObject(Engine game, Model3D model, Matrix orientation, Vector3 position)
            : base(game, model)
        {
            // Body and skin must reference each other before primitives are added.
            p_body = new JigLibX.Physics.Body();
            p_skin = new JigLibX.Collision.CollisionSkin(p_body);
            p_body.CollisionSkin = p_skin;

            // init triangle mesh here
            triangleMesh = new TriangleMesh();
            List<Vector3> meshVertices = new List<Vector3>();
            List<TriangleVertexIndices> meshIndices = new List<TriangleVertexIndices>();
            // Vertices are gathered in model space with bone transforms applied. The world
            // placement comes only from MoveTo below.
            ExtractData(ref meshVertices, ref meshIndices, Model.Model);
            triangleMesh.CreateMesh(meshVertices, meshIndices, 4, 1.0f);

            // add triangle mesh to collision skin of the body
            p_skin.AddPrimitive(triangleMesh,
                new JigLibX.Collision.MaterialProperties(0.8f, 0.7f, 0.6f));

            // add collision skin to collision system
            JigLibX.Physics.PhysicsSystem.CurrentPhysicsSystem.CollisionSystem.
                AddCollisionSkin(p_skin);

            // init position and orientation
            p_body.MoveTo(position, orientation);

            // set to static
            Static = true;
        }

        protected override void ContentLoader()
        {
            base.ContentLoader();
        }

        /// <summary>
        /// modified from the original code from AppHub
        /// for use on Xbox
        /// </summary>
        public void ExtractData(ref List<Vector3> vertices,
            ref List<TriangleVertexIndices> indices, Microsoft.Xna.Framework.Graphics.Model model)
        {
            // Look up the absolute bone transforms for this model.
            Matrix[] boneTransforms = new Matrix[model.Bones.Count];
            // Absolute transforms include each parent bone's transform, so nested meshes land in
            // model space.
            model.CopyAbsoluteBoneTransformsTo(boneTransforms);

            // Loop over all meshes in the model.
            foreach (ModelMesh mesh in model.Meshes)
            {
                Matrix boneTransform = boneTransforms[mesh.ParentBone.Index];

                // Loop over everypart of the mesh.
                foreach (ModelMeshPart part in mesh.MeshParts)
                {
                    // This will keep track of the number of vertices we add during this loop (e.g. keep count for next vertexOffset)
                    int partVertexCount = vertices.Count;

                    // Pull the vertices out of the mesh.
                    // (isnt worried about vertex declaration since we know it is just regular positions)
                    Vector3[] meshVertices = new Vector3[part.NumVertices];
                    // The offset is in bytes. Reading Vector3s with the vertex stride takes only
                    // the first 12 bytes of each vertex, so the position must be the first
                    // element.
                    part.VertexBuffer.GetData(part.VertexOffset * part.VertexBuffer.VertexDeclaration.VertexStride,
                                              meshVertices, 0, part.NumVertices,
                                              part.VertexBuffer.VertexDeclaration.VertexStride);

                    // Transform all the vertices by the current bone transform.
                    for (int i = 0; i < meshVertices.Length; i++)
                    {
                        Vector3.Transform(ref meshVertices[i],
                                          ref boneTransform,
                                          out meshVertices[i]);
                    }
                    // We've now got all the information we need.

                    // Add these vertices to the array.
                    vertices.AddRange(meshVertices);

                    // Pull the indices out of the mesh.

                    // (Ignore the 32bit stuff.....)
                    if (part.IndexBuffer.IndexElementSize == IndexElementSize.SixteenBits)
                    {
                        // Three indices per primitive, so parts must be triangle lists.
                        short[] meshIndices = new short[part.PrimitiveCount * 3];
                        // StartIndex counts indices, and each 16-bit index is 2 bytes. StartIndex
                        // 30 starts at byte 60.
                        part.IndexBuffer.GetData(part.StartIndex * 2, meshIndices,
                            0, part.PrimitiveCount * 3);

                        // filling it all into our new trianglevertexindices arrays
                        TriangleVertexIndices[] populator = new TriangleVertexIndices[part.PrimitiveCount];
                        // Part indices count from BaseVertex, where the vertex read began. Adding
                        // the number of vertices already gathered moves them into the combined
                        // list: with 120 earlier vertices, index 5 becomes 125.
                        for (int i = 0; i != populator.Length; ++i)
                        {
                            // Swapping the i0 and i2 because of the change in winding order
                            // between spacewar and jiglib triangle meshes.
                            populator[i].I0 = meshIndices[i * 3 + 2] + partVertexCount;
                            populator[i].I1 = meshIndices[i * 3 + 1] + partVertexCount;
                            populator[i].I2 = meshIndices[i * 3] + partVertexCount;
                        }
                        // adding our new indices to the index array
                        indices.AddRange(populator);
                    }
                    else
                    {
                        // A single 32-bit index buffer stops construction of the whole object.
                        throw new Exception(string.Format("Model uses 32-bit indices, which are not supported."));
                    }
                }
            }
        }
    }
}

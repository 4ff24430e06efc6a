using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Quasar;
using Quasar.Global;
using Quasar.Global.Vertex;
using Quasar.Shaders;
using Quasar.Meshes.Generic;
using Quasar.Textures;

using FiringRange2.Logic.Stage;

namespace FiringRange2.Items.Game
{
    class BulletTrailItem : RenderItem
    {
        /// <summary>
        /// A box of 8 vertices: 0 to 3 frame the source end and 4 to 7 frame the far end.
        /// </summary>
        private class BulletTrailMesh : UserIndexVertexMesh<VertexPositionUV>
        {
            /// <summary>
            /// Half of the size of the trail source (aka, the beginning).
            /// </summary>
            private const float H_SIZE_SOURCE = 0.0025f;
            /// <summary>
            /// Half of the size of the trail end (aka, the end).
            /// </summary>
            private const float H_SIZE_END = 0.005f;
            
            public BulletTrailMesh()
            {
                materials.Add(new Material());
                FirstMaterial.FloatParameters.Add(0);
                FirstMaterial.AlphaTest = 0.1f;
                FirstMaterial.SetForcedAlpha(true);
                FirstMaterial.RenderPriority = Material.Priority.AfterParticles;
                
                // 8 vertices and 24 indices form 4 side faces of 2 triangles each; the two end
                // caps are left open.
                initMesh(8, 24, false);

                for (int a = 0; a < 2; a++)
                {
                    // The first face starts at z 0 with u 0; the second sits at z 10 with u -1, so
                    // the texture stretches along the length.
                    bool firstFace = a == 0;
                    
                    verticesBuffer[a * 4    ] = new VertexPositionUV(new Vector3(-H_SIZE_SOURCE, -H_SIZE_SOURCE, firstFace ? 0 : 10), new Vector2(firstFace ? 0 : -1, .5f));
                    verticesBuffer[a * 4 + 1] = new VertexPositionUV(new Vector3(-H_SIZE_SOURCE,  H_SIZE_SOURCE, firstFace ? 0 : 10), new Vector2(firstFace ? 0 : -1, .5f));
                    verticesBuffer[a * 4 + 2] = new VertexPositionUV(new Vector3( H_SIZE_SOURCE,  H_SIZE_SOURCE, firstFace ? 0 : 10), new Vector2(firstFace ? 0 : -1, .5f));
                    verticesBuffer[a * 4 + 3] = new VertexPositionUV(new Vector3( H_SIZE_SOURCE, -H_SIZE_SOURCE, firstFace ? 0 : 10), new Vector2(firstFace ? 0 : -1, .5f));
                }
                              
                // Each block of six indices joins one source edge to the matching end edge, for
                // example 0-4-5 and 5-1-0.
                indicesBuffer[0] = 0;
                indicesBuffer[1] = 4;
                indicesBuffer[2] = 5;
                indicesBuffer[3] = 5;
                indicesBuffer[4] = 1;
                indicesBuffer[5] = 0;

                indicesBuffer[6] = 1;
                indicesBuffer[7] = 5;
                indicesBuffer[8] = 6;
                indicesBuffer[9] = 6;
                indicesBuffer[10] = 2;
                indicesBuffer[11] = 1;

                indicesBuffer[12] = 2;
                indicesBuffer[13] = 6;
                indicesBuffer[14] = 7;
                indicesBuffer[15] = 7;
                indicesBuffer[16] = 3;
                indicesBuffer[17] = 2;

                indicesBuffer[18] = 3;
                indicesBuffer[19] = 7;
                indicesBuffer[20] = 4;
                indicesBuffer[21] = 4;
                indicesBuffer[22] = 0;
                indicesBuffer[23] = 3;

                hasSimpleLayout = false;
                // 24 indices divided by 3 per triangle gives 8 triangles.
                PrimitiveCount = 8;
            }
            
            /// <summary>Sets the trail endpoints position.</summary>
            /// <param name="source">Where the trail will begin.</param>
            /// <param name="end">Where the trail will end</param>
            public void SetPoints(Vector3 source, Vector3 end)
            {
                // Each square is offset only in X and Y around its point, so the squares face
                // along Z whatever the trail's direction.
                verticesBuffer[0].Position = source + new Vector3(-H_SIZE_SOURCE, -H_SIZE_SOURCE, 0);
                verticesBuffer[1].Position = source + new Vector3(-H_SIZE_SOURCE,  H_SIZE_SOURCE, 0);
                verticesBuffer[2].Position = source + new Vector3( H_SIZE_SOURCE,  H_SIZE_SOURCE, 0);
                verticesBuffer[3].Position = source + new Vector3( H_SIZE_SOURCE, -H_SIZE_SOURCE, 0);
                
                // The far square is twice as wide as the source, 0.01 against 0.005, so the trail
                // widens away from the shooter.
                verticesBuffer[4].Position = end + new Vector3(-H_SIZE_END, -H_SIZE_END, 0);
                verticesBuffer[5].Position = end + new Vector3(-H_SIZE_END,  H_SIZE_END, 0);
                verticesBuffer[6].Position = end + new Vector3( H_SIZE_END,  H_SIZE_END, 0);
                verticesBuffer[7].Position = end + new Vector3( H_SIZE_END, -H_SIZE_END, 0);

                // Stores the time the trail was set so the shader can measure its age from it.
                FirstMaterial.FloatParameters[0] = Timer.DefaultTimer.TotalTimeSeconds;
            }
        }

        /// <summary>
        /// How many trail bullets are allocated. Please note that the maximum number of
        /// bullets you can see on the screen will not match with this number, it will be 
        /// normally lower.
        /// 
        /// Bullets die before, the dead ones are automatically recycled to save memory.
        /// This number is the maximum size of the concurrent trail bullets you can see 
        /// at any given moment.
        /// </summary>
        private const int MAX_BULLETS = 4;
        
        /// <summary>
        /// A ring buffer of meshes; nextMesh is the one the next shot will overwrite.
        /// </summary>
        private BulletTrailMesh[] trailMeshes;
        private int nextMesh;
        
        public BulletTrailItem(FiringRange2.Logic.Stage.Stage stage)
        {
            trailMeshes = new BulletTrailMesh[MAX_BULLETS];
                        
            for (int a = 0; a < MAX_BULLETS; a++)
            {
                trailMeshes[a] = new BulletTrailMesh();
                trailMeshes[a].Shader = ShaderManager.Shaders["BulletTrail"];
                trailMeshes[a].Texture = TextureManager.Textures["BulletTrail"];

                addMesh(trailMeshes[a]);
            }
        }
        
        /// <summary>
        /// With 4 meshes, the fifth call overwrites the trail from the first, so at most 4 trails
        /// show at once.
        /// </summary>
        public void SetPoints(Vector3 source, Vector3 end)
        {
            trailMeshes[nextMesh].SetPoints(source, end);
            nextMesh = (nextMesh + 1) % trailMeshes.Length;
        }
    }
}

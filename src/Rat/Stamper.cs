/*
 * Collects stamp vertices in three double arrays (positions, UVs and colors, with 3, 2 and 4
 * values per vertex) and copies them into one of two vertex buffers in turn. Initialize must run
 * before anything else. Each frame calls Reset, then AddVertex once per vertex, then SetToVBuffer;
 * CurrentBuffer then names the buffer just filled.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace Rat
{
    public class Stamper : IDisposable
    {
        /// <summary>
        /// Capacity in stamps. Each stamp takes 6 vertices, which sizes every buffer and array.
        /// </summary>
        public readonly int   MaxStampCount;        
        public VertexBuffer[] VertexBuffers;        
        public int            CurrentBuffer;    
        /// <summary>
        /// Counts the vertices added since the last Reset, and so is also the next free slot.
        /// </summary>
        public int            VCount;           
        public double[]       Pos;              
        public double[]       UV;               
        public double[]       Color;

        public Stamper(int maxStampCount)
        {
            this.MaxStampCount = maxStampCount;
        }

        ~Stamper()
        {
            this.Dispose();            
        }

        public void Initialize()
        {
            VertexBuffers      = new VertexBuffer[2];
            // Both buffers share one layout; the three formats line up with streams 0, 1 and 2
            // written in SetToVBuffer.
            VertexBuffers[0]   = new VertexBuffer( 6 * MaxStampCount, VertexFormat.Float3, VertexFormat.Float2, VertexFormat.Float4);
            VertexBuffers[1]   = new VertexBuffer( 6 * MaxStampCount, VertexFormat.Float3, VertexFormat.Float2, VertexFormat.Float4);
            CurrentBuffer      = 0;
            VCount             = 0;
            // With MaxStampCount 100 the arrays hold 1800, 1200 and 2400 values.
            Pos                = new double[6 * MaxStampCount * 3];
            UV                 = new double[6 * MaxStampCount * 2];
            Color              = new double[6 * MaxStampCount * 4];
        } 

        public void Dispose()
        {
            if(VertexBuffers == null) { return; }

            if(VertexBuffers[0] != null)
            {
                VertexBuffers[0].Dispose();
                VertexBuffers[0] = null;
            }

            if(VertexBuffers[1] != null)
            {
                VertexBuffers[1].Dispose();
                VertexBuffers[1] = null;
            }
        }

        /// <summary>
        /// Only the count resets; old values stay in the arrays until later AddVertex calls
        /// overwrite them.
        /// </summary>
        public void Reset()
        {
            VCount = 0;
        }

        public void AddVertex(Vector3 pos, Vector2 uV, Vector4 color)
        {
            // Each stamp takes 6 vertices, so with MaxStampCount 100 vertices past the 600th are
            // dropped.
            if(VCount >= 6 * MaxStampCount) { return; }
            // Vertex n occupies Pos[3n..3n+2], UV[2n..2n+1] and Color[4n..4n+3], e.g. n = 2 uses
            // Pos 6 to 8, UV 4 and 5, and Color 8 to 11.
            Pos[VCount * 3    ]   = pos.X;
            Pos[VCount * 3 + 1]   = pos.Y;
            Pos[VCount * 3 + 2]   = pos.Z;

            UV[VCount * 2]        = uV.X;
            UV[VCount * 2 + 1]    = uV.Y;

            Color[VCount * 4    ] = color.X;
            Color[VCount * 4 + 1] = color.Y;
            Color[VCount * 4 + 2] = color.Z;
            Color[VCount * 4 + 3] = color.W;
            VCount++;
        }

        public void AddStamp(string texPath, int uvX, int uvY, int uvW, int uvH, Vector2 pos, float depth)
        {
        }

        public void SetToVBuffer()
        {
            // The index alternates 0, 1, 0, so the first call after Initialize fills buffer 1 and
            // leaves the other buffer untouched.
            CurrentBuffer++;
            if(CurrentBuffer > 1){CurrentBuffer = 0;}

            VertexBuffers[CurrentBuffer].SetVertices(0, Pos,   0, 0, VCount * 3);
            VertexBuffers[CurrentBuffer].SetVertices(1, UV,    0, 0, VCount * 2);
            VertexBuffers[CurrentBuffer].SetVertices(2, Color, 0, 0, VCount * 4);
        }       
    }
}

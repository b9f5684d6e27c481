/*
 * Bundles one offscreen render target: its registry name, pixel size, the color target, the
 * framebuffer and its depth buffer. Dispose releases the framebuffer and depth buffer and nulls
 * them, so a second call does nothing.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace Rat.Gra
{
    public class FrameBufferInfo : IDisposable
    {
        public string      Name;
        public int         Width;
        public int         Height;
        public RenderTarget Target;
        public FrameBuffer Buffer;
        public DepthBuffer Depth;

        public void Dispose()
        {
            if(Buffer != null)
            {
                Buffer.Dispose();
                Buffer = null;
            }

            if(Depth != null)
            {
                Depth.Dispose();
                Depth = null;
            }
        }
    }
}

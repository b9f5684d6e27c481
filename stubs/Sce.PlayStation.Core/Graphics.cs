// Stand-in for the handheld platform's graphics API, written from this project's callers.
// The renderer is a device we do not have: the context reports the handheld's 960x544 screen,
// keeps no GPU state and draws nothing. Textures and shaders only check that their files exist.
using System;
using System.IO;

namespace Sce.PlayStation.Core.Graphics
{
    public enum PixelFormat { Rgba, Depth24Stencil8 }
    public enum PixelBufferOption { None, Renderable }
    public enum EnableMode { DepthTest, CullFace, Blend }
    public enum DepthFuncMode { Never, LEqual }
    public enum ClearMask { Color = 1, Depth = 2 }
    public enum CullFaceMode { None }
    public enum CullFaceDirection { Ccw }
    public enum BlendFuncMode { Add }
    public enum BlendFuncFactor { One, SrcAlpha, OneMinusSrcAlpha }
    public enum DrawMode { Triangles }
    public enum VertexFormat { Float2, Float3, Float4 }
    public enum ShaderAttributeType { Float3 }
    public enum ShaderUniformType { Float, Float2, Float3, Float4, Float4x4 }

    /// <summary>A colour value; the project only names the type.</summary>
    public struct Color
    {
    }

    public class ScreenSize
    {
        public int Width = 960;
        public int Height = 544;
        public float AspectRatio { get { return (float)Width / Height; } }
    }

    public class GraphicsContext : IDisposable
    {
        public ScreenSize Screen = new ScreenSize();

        public void SetViewport(int x, int y, int w, int h) {}
        public void SetClearColor(float r, float g, float b, float a) {}
        public void SetClearColor(Vector4 color) {}
        public void SetClearDepth(float depth) {}
        public void Clear() {}
        public void Clear(ClearMask mask) {}
        public void Enable(EnableMode mode) {}
        public void Disable(EnableMode mode) {}
        public void SetDepthFunc(DepthFuncMode mode, bool write) {}
        public void SetCullFace(CullFaceMode mode, CullFaceDirection direction) {}
        public void SetBlendFunc(BlendFuncMode mode, BlendFuncFactor src, BlendFuncFactor dst) {}
        public void SetFrameBuffer(FrameBuffer buffer) {}
        public void SetShaderProgram(ShaderProgram program) {}
        public void SetVertexBuffer(int index, VertexBuffer buffer) {}
        public void SetTexture(int index, Texture2D texture) {}
        public void DrawArrays(DrawMode mode, int first, int count) {}
        public void SwapBuffers() {}
        public void Dispose() {}
    }

    public class Texture2D : IDisposable
    {
        int width;
        int height;
        public int LevelCount = 1;

        public Texture2D(int width, int height, bool mipmap, PixelFormat format, PixelBufferOption option)
        {
            this.width = width;
            this.height = height;
            if (mipmap)
            {
                for (int size = Math.Max(width, height); size > 1; size /= 2) { LevelCount++; }
            }
        }

        /// <summary>
        /// This stub keeps width and height at 0 for a texture read from a file, so GetMipmapWidth
        /// and GetMipmapHeight give 1 at every level, and LevelCount stays 1 even with mipmap set.
        /// The platform's class takes the size from the image.
        /// </summary>
        public Texture2D(string fileName, bool mipmap)
        {
            if (!File.Exists(fileName)) { throw new FileNotFoundException("texture not found", fileName); }
        }

        public int GetMipmapWidth(int level) { return Math.Max(1, width >> level); }
        public int GetMipmapHeight(int level) { return Math.Max(1, height >> level); }
        public void SetPixels(int level, byte[] pixels) {}
        public void Dispose() {}
    }

    public class RenderTarget
    {
        public RenderTarget(Texture2D texture, int level) {}
    }

    public class DepthBuffer : IDisposable
    {
        public DepthBuffer(int width, int height, PixelFormat format) {}
        public void Dispose() {}
    }

    public class FrameBuffer : IDisposable
    {
        public void SetColorTarget(RenderTarget target) {}
        public void SetDepthTarget(DepthBuffer target) {}
        public void Dispose() {}
    }

    public class VertexBuffer : IDisposable
    {
        public VertexBuffer(int vertexCount, params VertexFormat[] formats) {}
        public void SetVertices(int stream, Array vertices) {}
        public void SetVertices(int stream, Array vertices, int to, int from, int count) {}
        public void Dispose() {}
    }

    /// <summary>
    /// The shader files are blank placeholders, so a program reports no attributes and no
    /// uniforms; a missing file throws as on the device.
    /// </summary>
    public class ShaderProgram : IDisposable
    {
        public int AttributeCount = 0;
        public int UniformCount = 0;

        public ShaderProgram(string fileName)
        {
            if (!File.Exists(fileName)) { throw new FileNotFoundException("shader not found", fileName); }
        }

        public string GetAttributeName(int index) { throw new ArgumentOutOfRangeException("index"); }
        public ShaderAttributeType GetAttributeType(int index) { throw new ArgumentOutOfRangeException("index"); }
        public string GetUniformName(int index) { throw new ArgumentOutOfRangeException("index"); }
        public ShaderUniformType GetUniformType(int index) { throw new ArgumentOutOfRangeException("index"); }
        public int GetUniformTexture(int index) { throw new ArgumentOutOfRangeException("index"); }
        public void SetAttributeBinding(int index, string name) {}
        public void SetUniformValue(int index, ref Matrix4 value) {}
        public void SetUniformValue(int index, ref Vector4 value) {}
        public void SetUniformValue(int index, ref Vector3 value) {}
        public void SetUniformValue(int index, ref Vector2 value) {}
        public void SetUniformValue(int index, float value) {}
        public void Dispose() {}
    }
}

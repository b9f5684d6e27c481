/*
 * Pairs a texture with the path it loads from. Textures can be registered first, created later by
 * Load, and released by Dispose.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using System.IO;

namespace Rat.Gra
{
    public class TexInfo : IDisposable
    {
        public Texture2D Tex      { get; set; }
        public string    FilePath { get; set; }

        public TexInfo()
        {
            Tex  = null;
            FilePath = null;
        }

        public void Dispose()
        {
            if(Tex != null)
            {
                Tex.Dispose();
                Tex = null;
            }
        }

        /// <summary>
        /// Load does nothing if a texture already exists, if there is no path, or if the path is
        /// empty. The renderer uses an empty path to mark textures it builds in code, such as its
        /// black fallback.
        /// </summary>
        public void Load()
        {
            if(Tex == null && FilePath != null)
            {
                if(FilePath != "")
                {
                    string fp = Path.Combine("/Application/Data/", FilePath);
                    Tex = new Texture2D(fp, false);
                }
            }
        }

    }
}

using System.Collections.Generic;
using System.IO;
using Xunit;
using Sce.PlayStation.Core;
using Rat;
using Rat.Gra;

namespace Mivirel.Tests
{
    public class EngineTests
    {
        [Fact]
        public void MqoFileLoadsIntoOneBufferWithAPartPerMaterialAndMirrorSide()
        {
            // Two materials; the object is mirrored, so each material gets a part on each side. A line
            // face draws nothing, and decimals read the same under a culture with a decimal comma.
            System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
            System.Globalization.CultureInfo comma = (System.Globalization.CultureInfo)System.Globalization.CultureInfo.InvariantCulture.Clone();
            comma.NumberFormat.NumberDecimalSeparator = ",";
            comma.NumberFormat.NumberGroupSeparator = ".";
            // A decimal-comma culture is set for the load, so reading "5.5" with the current
            // culture would show up as a wrong MaxPos. It is put back before the asserts.
            System.Globalization.CultureInfo.CurrentCulture = comma;
            string path = Path.Combine(Path.GetTempPath(), "mivirel_test.mqo");
            File.WriteAllText(path,
                "Metasequoia Document\nMaterial 2 {\n\"red\" col(1 0 0 1)\n\"blue\" col(0 0 1 1)\n}\n" +
                "Object \"box\" {\n visible 15\n mirror 1\n vertex 4 {\n 10 0 0\n 20 0 0\n 20 10 0\n 10 10 5.5\n }\n" +
                " face 3 {\n  3 V(0 1 2) M(0) UV(0 0 1 0 1 1)\n  2 V(1 3) M(0)\n  3 V(0 2 3) M(1) UV(0 0 1 1 0 1) COL(4278190335 4278190335 4278190335)\n }\n}\nEof\n");
            ModelInfo info = new ModelInfo();
            info.SourceType = ModelSourceType.MqoFilePath;
            info.MqoParam = new MqoLoadParam();
            info.MqoParam.FilePath = path;

            Play play = new Play();
            int before = Rndr.Ref.GetModelLoadCountMax();
            Rndr.Ref.AddModelEntryToLoadByInfo("TestBox", info);
            Assert.Equal(before + 1, Rndr.Ref.GetModelLoadCountMax());
            // The loader works through the queued entry over these frames. Afterwards every entry
            // counted in the maximum has loaded.
            play.Frames(100);
            Assert.Equal(Rndr.Ref.GetModelLoadCountMax(), Rndr.Ref.GetModelLoadCount());

            ModelEntry entry = new ModelEntry();
            entry.SourceType = info.SourceType;
            entry.MqoParam = info.MqoParam;
            entry.Load();
            System.Globalization.CultureInfo.CurrentCulture = culture;
            File.Delete(path);
            Assert.Equal(4, entry.Model.Part.Count);
            // The line face is dropped, leaving two triangles. Mirroring doubles them to four, so
            // 4 parts of 3 vertices start at 0, 3, 6 and 9.
            Assert.Equal(12, entry.Model.VCount);
            Assert.Equal(new int[] { 0, 3, 6, 9 }, entry.Model.Part.ConvertAll(p => p.Start).ToArray());
            Assert.Equal(new Vector3(20, 10, 5.5f), entry.MaxPos);
            // The mirror flips x across 0, so the largest x, 20, gives the smallest, -20. The 5.5
            // in MaxPos comes from the fourth vertex.
            Assert.Equal(new Vector3(-20, 0, 0), entry.MinPos);
        }

        [Fact]
        public void FontRegistersAGlyphSpritePerCharacterAndTextLaysThemOut()
        {
            Play play = new Play();
            Font font = new Font();
            font.Name = "F";
            Font border = new Font();
            border.Name = "Border";
            FontMapping mapping = new FontMapping();
            mapping.TexPath = "";
            mapping.TexSize = 64;
            mapping.CharUVSize = 32;
            // 'A' is listed twice but registers once, leaving two glyphs.
            mapping.Characters = new char[] { 'A', 'B', 'A' };
            font.Initialize(new List<FontMapping> { mapping });
            border.Initialize(new List<FontMapping> { mapping });
            Assert.Equal(2, font.Chars.Count);

            int before = Rndr.Ref.GetModelLoadCountMax();
            // Only this font's load request is made, so only its two glyphs are added.
            font.GetLoadRequest(Rndr.Ref);
            Assert.Equal(before + 2, Rndr.Ref.GetModelLoadCountMax());

            Text text = new Text(font, Rndr.Screen);
            text.Data = "AxB";
            text.Pos = new Vector3(100, 50, 0);
            text.Scale = new Vector3(10, 10, 1);
            text.AlignH = AlignH.Center;
            text.AlignV = AlignV.Top;
            text.HasBorder = true;
            text.BorderFont = border;
            RequestGroup group = new RequestGroup();
            text.AddModelRequest(group);

            // 'x' is not in the font; the border glyph goes first, one unit up.
            Assert.Equal(new string[] { "Border_A", "F_A", "Border_B", "F_B" },
                group.ModelRequest.ConvertAll(r => r.ModelName).ToArray());
            float[] xs = { 92, 92, 100, 100 };
            float[] ys = { 51, 50, 51, 50 };
            for (int i = 0; i < 4; i++)
            {
                Matrix4 wvp = (Matrix4)group.ModelRequest[i].Uniforms[UniformName.WVP];
                // This maps each glyph's origin through its WVP and back through the inverse
                // screen projection, giving screen pixels.
                Vector3 onScreen = Rndr.Screen.ScreenProjectMatrixInv.TransformPoint(wvp.TransformPoint(new Vector3(0, 0, 0)));
                Assert.Equal(xs[i], onScreen.X, 3);
                Assert.Equal(ys[i], onScreen.Y, 3);
            }
        }
    }
}

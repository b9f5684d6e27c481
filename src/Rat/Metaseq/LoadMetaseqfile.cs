// r02
//e01


using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Globalization;
using Sce.PlayStation.Core;

namespace Rat.Metaseq
{
    /// <summary>
    /// One named material from the Material block. TexPath and BumpTexPath stay empty unless tex or
    /// bump gives them. UsedObjIndex collects the positions in Document.Objects of objects whose
    /// faces use this material.
    /// </summary>
    public class Material
    {
        public string Name
        {
            get; set;
        }
        public string TexPath
        {
            get; set;
        }

        public string BumpTexPath
        {
            get; set;
        }

        public HashSet<int> UsedObjIndex
        {
            get; set;
        }

        public Material()
        {
            Name = "";
            TexPath = "";
            BumpTexPath = "";
            UsedObjIndex = new HashSet<int>();
        }
    }

    /// <summary>
    /// A polygon with VCount corners. VIndex, UV and Color each hold one entry per corner. Color
    /// starts as opaque white and MaterialIndex as NoMaterial until an M entry sets it.
    /// </summary>
    public class Face
    {
        public const int NoMaterial = -1;

        public int VCount
        {
            get; set;
        }
        public int[] VIndex
        {
            get; set;
        }
        public int MaterialIndex
        {
            get; set;
        }
        /// <summary>
        /// 頂点数分の配列
        /// </summary>
        public Vector2[] UV
        {
            get; set;
        }
        /// <summary>
        /// 頂点数分の配列
        /// </summary>
        public Vector4[] Color
        {
            get; set;
        }

        public Face(int vcount)
        {
            VCount = vcount;
            VIndex = new int[vcount];
            MaterialIndex = NoMaterial;
            UV = new Vector2[vcount];
            Color = new Vector4[vcount];
            for (int i = 0; i < Color.Length; ++i)
            {
                Color[i] = new Vector4(1f, 1f, 1f, 1f);
            }
        }
    }

    /// <summary>
    /// One object from an Object block. MinPos and MaxPos form its bounding box and grow only from
    /// vertices that V entries reference. They start at the opposite float extremes so the first
    /// such vertex replaces them; an object with no V entries keeps those extremes.
    /// </summary>
    public class MqObj
    {
        public Vector3 MaxPos;
        public Vector3 MinPos;

        public string Name
        {
            get; set;
        }
        public int Mirror
        {
            get; set;
        }
        public int Visible
        {
            get; set;
        }
        public Vector3[] Vertices
        {
            get; set;
        }
        public Face[] Faces
        {
            get; set;
        }
        public HashSet<int> UsedMaterialIndex
        {
            get; set;
        }

        public MqObj()
        {
            Name = "";
            Mirror = 0;
            Visible = 0;
            Vertices = null;
            Faces = null;
            UsedMaterialIndex = new HashSet<int>();
            MaxPos = new Vector3(
                float.MinValue,
                float.MinValue,
                float.MinValue
            );
            MinPos = new Vector3(
                float.MaxValue,
                float.MaxValue,
                float.MaxValue
            );
        }
    }

    /// <summary>
    /// A parsed model: Materials and Objects are both kept in file order, so a face's MaterialIndex
    /// indexes Materials directly.
    /// </summary>
    public class Document
    {
        public List<Material> Materials
        {
            get; set;
        }
        public List<MqObj> Objects
        {
            get; set;
        }

        public Document()
        {
            Materials = new List<Material>();
            Objects = new List<MqObj>();
        }

        /// <summary>
        /// Reads the whole file as ASCII, splits it into tokens, then walks them. On Material and
        /// Object it passes the shared index to a reader that moves it past the block; every other
        /// token is skipped one at a time. A missing file or a malformed number ends the load with
        /// the exception thrown by StreamReader or Parse.
        /// </summary>
        public static Document LoadFromMqoFile(string filePath)
        {
            Document doc = new Document();
            string text;
            using (StreamReader sr = new StreamReader(filePath, Encoding.GetEncoding("us-ascii")))
            {
                text = sr.ReadToEnd();
            }
            var splitText = separateMqoDoc(text);
            for (int index = 0; index < splitText.Count;)
            {
                switch (splitText[index])
                {
                    case "":
                        ++index;
                        break;
                    case "Material":
                        doc.readMaterials(
                            splitText,
                            ref index
                        );
                        break;
                    case "Object":
                        doc.readObject(
                            splitText,
                            ref index
                        );
                        break;
                    default:
                        {
                            ++index;
                        }
                        break;
                }
            }
            return doc;
        }

        /// <summary>
        /// Splits text into tokens. Whitespace separates tokens and is dropped. Each of ( ) { }
        /// becomes a token of its own. A double-quoted string, spaces included, stays one token
        /// with its quotes kept. For example, tex("a b") gives the tokens tex, (, "a b", ).
        /// Characters still in buf when the input ends are not added.
        /// </summary>
        private static List<string> separateMqoDoc(string src)
        {
            List<string> result = new List<string>();
            int readIndex = 0;

            string buf = "";
            bool inQuote = false;
            while (readIndex < src.Length)
            {
                bool tokenEnds = false;
                // Inside quotes every character is kept, brackets and spaces included, until the
                // closing quote ends the token.
                if (inQuote)
                {
                    buf += src[readIndex].ToString();
                    if (src[readIndex] == '"')
                    {
                        inQuote = false;
                        tokenEnds = true;
                    }
                }
                else
                {
                    if (
                        (src[readIndex] == ' ') ||
                        (src[readIndex] == '\n') ||
                        (src[readIndex] == '\r') ||
                        (src[readIndex] == '\t')
                    )
                    {
                        tokenEnds = true;
                    }
                    else
                    {
                        buf += src[readIndex].ToString();
                        if (
                            (src[readIndex] == '(') ||
                            (src[readIndex] == ')') ||
                            (src[readIndex] == '}') ||
                            (src[readIndex] == '{')
                        )
                        {
                            tokenEnds = true;
                        }
                        // Looking one character ahead ends the current token before a bracket or
                        // quote, so abc( or name"x" splits without whitespace.
                        if ((readIndex + 1) < src.Length)
                        {
                            if (
                                (src[readIndex + 1] == '(') ||
                                (src[readIndex + 1] == ')') ||
                                (src[readIndex + 1] == '}') ||
                                (src[readIndex + 1] == '{') ||
                                (src[readIndex + 1] == '"')
                            )
                            {
                                tokenEnds = true;
                            }
                        }
                        // A quote seen outside quoted mode opens one; the look-ahead has already
                        // closed any token before it.
                        if (src[readIndex] == '"')
                        {
                            inQuote = true;
                        }
                    }
                }

                // Empty buffers, such as those from runs of whitespace, add nothing.
                if (tokenEnds && (buf.Length > 0))
                {
                    result.Add(buf);
                    buf = "";
                    tokenEnds = false;
                }

                readIndex++;
            }
            return result;
        }

        /// <summary>
        /// Reads a Material block from its keyword: it skips the count and the opening brace and
        /// starts a new Material at each quoted name. tex and bump paths, with quotes trimmed, go
        /// to the most recently added material. aplane is skipped with its bracketed value, and
        /// other tokens are skipped singly, so unknown attributes pass through token by token.
        /// Reading ends after the closing brace.
        /// </summary>
        private void readMaterials(List<string> text, ref int index)
        {
            index += 1; // "Material "をスキップ
            int materialCount = int.Parse(text[index]);
            index += 1; // マテリアル数分スキップ
            index += 1; // "{"スキップ
            bool end = false;
            while (!end && index < text.Count)
            {
                if (text[index] == "}")
                {
                    end = true;
                    index += 1;
                    break;
                }
                else if (text[index][0] == '"')
                {
                    var material = new Material();
                    material.Name = text[index].Trim(new char[] { '"' });
                    Materials.Add(material);
                    index += 1;
                }
                else if (text[index] == "tex")
                {
                    index += 1; // "tex"をスキップ
                    index += 1; // "("スキップ
                    Materials[Materials.Count - 1].TexPath = text[index].Trim(new char[] { '"' });
                    index += 1; // テキスト文字列スキップ
                    index += 1; // ")"スキップ
                }
                else if (text[index] == "aplane")
                {
                    index += 1; // aplaneをスキップ
                    index += 1; // "("スキップ
                    index += 1; // "aplane値"スキップ
                    index += 1; // ")"スキップ
                }
                else if (text[index] == "bump")
                {
                    index += 1; // "bump"をスキップ
                    index += 1; // "("スキップ
                    Materials[Materials.Count - 1].BumpTexPath = text[index].Trim(new char[] { '"' }); // bump文字列を読む
                    index += 1; // パス文字列スキップ
                    index += 1; // ")"スキップ
                }
                else
                {
                    index += 1;
                }
            }
        }

        /// <summary>
        /// Parses one Object block into an MqObj and appends it to Objects after the closing brace.
        /// mirror and visible take the next token as an int. vertex reads a count and then three
        /// floats per vertex. face fills a Face array of the stated size. Other tokens are skipped
        /// singly.
        /// </summary>
        private void readObject(List<string> text, ref int index)
        {
            MqObj obj = new MqObj();
            index += 1; // "Object"をスキップ
            obj.Name = text[index].Trim(new char[] { '"' });
            index += 1; // name文字列分スキップ
            index += 1; // "{"スキップ
            bool end = false;
            while (!end && index < text.Count)
            {
                if (text[index] == "}")
                {
                    end = true;
                    index += 1; // "}"スキップ
                    break;
                }
                else if (text[index] == "mirror")
                {
                    index += 1; //  "mirror"スキップ
                    obj.Mirror = int.Parse(text[index]);
                    index += 1; // 値スキップ
                }
                else if (text[index] == "visible")
                {
                    index += 1; //  "visible"スキップ
                    obj.Visible = int.Parse(text[index]);
                    index += 1; // 値スキップ
                }
                else if (text[index] == "vertex")
                {
                    index += 1; //  "vertex"スキップ
                    // Vertices are read by count, not up to a closing brace, so the count must
                    // match the data that follows.
                    int vertexCount = int.Parse(text[index]);
                    obj.Vertices = new Vector3[vertexCount];
                    index += 1; // 値スキップ
                    index += 1; // "{"スキップ
                    for (int i = 0; i < vertexCount; ++i)
                    {
                        obj.Vertices[i] = new Vector3();

                        // InvariantCulture keeps '.' as the decimal separator whatever the device
                        // locale.
                        obj.Vertices[i].X = float.Parse(text[index], CultureInfo.InvariantCulture);
                        index += 1;
                        obj.Vertices[i].Y = float.Parse(text[index], CultureInfo.InvariantCulture);
                        index += 1;
                        obj.Vertices[i].Z = float.Parse(text[index], CultureInfo.InvariantCulture);
                        index += 1;
                    }
                    index += 1; // "}"スキップ
                }
                else if (text[index] == "face")
                {
                    index += 1; //  "face"スキップ
                    int faceCount = int.Parse(text[index]);
                    obj.Faces = new Face[faceCount];
                    index += 1; // 値スキップ
                    index += 1; // "{"スキップ
                    // Starts at -1 because every face line begins with its vertex count (2 for a
                    // line, 3, 4 or more), which moves this index to the new face before V, M, UV
                    // or COL fill it in.
                    int currentFaceIndex = -1;
                    bool faceEnd = false;
                    while (!faceEnd && index < text.Count)
                    {
                        if (text[index] == "}")
                        {
                            faceEnd = true;
                            index += 1; // "}"スキップ
                            break;
                        }
                        else if (text[index] == "3")
                        {
                            // A 3 or 4 token starts a face wherever it stands. Numbers inside
                            // V(...), UV(...) or COL(...) are consumed by their own loops and
                            // never reach these checks.
                            ++currentFaceIndex;
                            obj.Faces[currentFaceIndex] = new Face(3);
                            index += 1;
                        }
                        else if (text[index] == "4")
                        {
                            ++currentFaceIndex;
                            obj.Faces[currentFaceIndex] = new Face(4);
                            index += 1;
                        }
                        else if (char.IsDigit(text[index][0]) && (text[index - 1] == "{" || text[index - 1] == ")"))
                        {
                            // Other corner counts start a face only right after the opening brace
                            // or a closing parenthesis, that is, at the start of a face line. A 2
                            // there gives a two-corner face.
                            ++currentFaceIndex;
                            obj.Faces[currentFaceIndex] = new Face(int.Parse(text[index]));
                            index += 1;
                        }
                        else if (text[index] == "V")
                        {
                            index += 1; // "V"を飛ばす
                            index += 1; // "("を飛ばす
                            for (int i = 0; i < obj.Faces[currentFaceIndex].VCount; ++i)
                            {
                                obj.Faces[currentFaceIndex].VIndex[i] = int.Parse(text[index]);

                                // The vertex block must already be read when V appears, since each
                                // index is looked up in Vertices to grow the bounding box.
                                obj.MinPos.X = Math.Min(obj.Vertices[obj.Faces[currentFaceIndex].VIndex[i]].X, obj.MinPos.X);
                                obj.MinPos.Y = Math.Min(obj.Vertices[obj.Faces[currentFaceIndex].VIndex[i]].Y, obj.MinPos.Y);
                                obj.MinPos.Z = Math.Min(obj.Vertices[obj.Faces[currentFaceIndex].VIndex[i]].Z, obj.MinPos.Z);

                                obj.MaxPos.X = Math.Max(obj.Vertices[obj.Faces[currentFaceIndex].VIndex[i]].X, obj.MaxPos.X);
                                obj.MaxPos.Y = Math.Max(obj.Vertices[obj.Faces[currentFaceIndex].VIndex[i]].Y, obj.MaxPos.Y);
                                obj.MaxPos.Z = Math.Max(obj.Vertices[obj.Faces[currentFaceIndex].VIndex[i]].Z, obj.MaxPos.Z);

                                index += 1;
                            }
                            index += 1; // ")"を飛ばす
                        }
                        else if (text[index] == "M")
                        {
                            index += 1; // "M"を飛ばす
                            index += 1; // "("を飛ばす
                            int idx = int.Parse(text[index]);
                            obj.Faces[currentFaceIndex].MaterialIndex = idx;
                            obj.UsedMaterialIndex.Add(idx);
                            // Objects.Count is the index this object gets when Objects.Add runs at
                            // the end of readObject, so the material records it before the object
                            // is in the list. The Material block must come first for
                            // Materials[idx] to exist.
                            Materials[idx].UsedObjIndex.Add(Objects.Count);
                            index += 1;
                            index += 1; // ")"を飛ばす
                        }
                        else if (text[index] == "UV")
                        {
                            index += 1; // "UV"を飛ばす
                            index += 1; // "("を飛ばす
                            for (int i = 0; i < obj.Faces[currentFaceIndex].VCount; ++i)
                            {
                                obj.Faces[currentFaceIndex].UV[i].X = float.Parse(text[index], CultureInfo.InvariantCulture);
                                index += 1;
                                obj.Faces[currentFaceIndex].UV[i].Y = float.Parse(text[index], CultureInfo.InvariantCulture);
                                index += 1;
                            }
                            index += 1; // ")"を飛ばす
                        }
                        else if (text[index] == "COL")
                        {
                            index += 1; // "COL"を飛ばす
                            index += 1; // "("を飛ばす
                            for (int i = 0; i < obj.Faces[currentFaceIndex].VCount; ++i)
                            {
                                uint colorDat = uint.Parse(text[index]);
                                // The 32-bit value's bytes go from low to high into X, Y, Z and W,
                                // each divided by 255. For example, 4278190335 (0xFF0000FF) gives
                                // X 1, Y 0, Z 0, W 1.
                                obj.Faces[currentFaceIndex].Color[i].X = (float)(colorDat & 0xff) / 255f;
                                obj.Faces[currentFaceIndex].Color[i].Y = (float)((colorDat & 0xff00) >> 8) / 255f;
                                obj.Faces[currentFaceIndex].Color[i].Z = (float)((colorDat & 0xff0000) >> 16) / 255f;
                                obj.Faces[currentFaceIndex].Color[i].W = (float)((colorDat & 0xff000000) >> 24) / 255f;
                                index += 1;
                            }
                            index += 1; // ")"を飛ばす
                        }
                        else
                        {
                            index += 1;
                        }
                    }
                }
                else
                {
                    index += 1;
                }
            }
            Objects.Add(obj);
        }
    }

    /// <summary>
    /// Process-wide cache of parsed files keyed by the exact path string. Get loads and stores a
    /// path the first time and afterwards returns the same Document instance, so a change made
    /// through one caller is seen by all.
    /// </summary>
    public class MqoStock
    {
        public static Dictionary<string, Document> Storage = new
            Dictionary<string, Document>();

        public static Document Get(string filePath)
        {
            if (Storage.ContainsKey(filePath))
            {
                return Storage[filePath];
            }    
            else
            {
                Document result = Document.LoadFromMqoFile(filePath);
                Storage.Add(filePath, result);
                return result;
            }
        }

        /// <summary>
        /// Drops every cached Document, so the next Get for any path parses the file again.
        /// </summary>
        public static void Clear()
        {
            Storage.Clear();
        }
    }

}// namespace

/*
 * Holds the fixed shader variable names and two small definition records. AttName gives vertex
 * attribute names. UniformName gives uniform names, which also serve as keys in each model
 * request's uniform table. AttributeDef and UniformDef pair a variable name with its type.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace Rat.Gra
{
    public static class AttName
    {
        public static string a_Position = "a_Position";
        public static string a_TexCoord = "a_TexCoord";
        public static string a_Color    = "a_Color";
        public static string a_Normal   = "a_Normal";
    }

    /// <summary>
    /// Renderer looks up WVP as a key in each model request's uniforms to find the matrix it uses
    /// for bounding-box culling.
    /// </summary>
    public static class UniformName
    {
        public static string WVP         = "WorldViewProj";
        public static string Filter      = "ColorFilter";
        public static string LDirection  = "LightDirection";
        public static string EDirection  = "EyeDirection";
        public static string ELocalPos   = "EyeLocalPos";
        public static string Shininess   = "Shininess";
        public static string ColorTex    = "Texture0";
        public static string SpecMap     = "SpecMap";
        public static string UVOffset    = "UVOffset";
        public static string UVScale     = "UVScale";
    }

    public class AttributeDef
    {
        public string                VarName;
        public ShaderAttributeType   SAType;
        public VertexFormat          VFormat;
        public AttributeDef(){}
    }

    public class UniformDef
    {
        public string              VarName;
        public ShaderUniformType   SUType;
        public UniformDef(){}
    }
}

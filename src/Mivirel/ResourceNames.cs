/*
 * Holds the string names of the main frame buffer, its texture and two shaders as static fields
 * that other code can refer to.
 */
namespace Mivirel
{
  public static class FrameBuffName
  {
    public static string MainBuff = "MainBuff";
  }
  //------------------------------------------------------
  public static class FrameBuffTexName
  {
    public static string MainBuffTex = "MainBuffTex";
  }
  //------------------------------------------------------
  public static class ShaderName
  {
    public static string SimpleColor = "SimpleColor";
    public static string Simple      = "Simple";
  }
 }

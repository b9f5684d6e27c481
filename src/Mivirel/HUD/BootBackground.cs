/*
 * Draws a full-screen 960 by 544 loading backdrop with a small animated figure laid over it. The
 * constructor mounts two Image children on this HUD: a static background and a frame image. Each
 * ProcStrider call moves a counter through 0 to 5, and the next updateImpl turns that counter into
 * a model name. AddModelLoadEntry registers the background and six frame sprites on the renderer,
 * under the same names the images ask for, all cut from one 1024-pixel texture.
 */
using Rat;
using Rat.Gra;

namespace Mivirel.HUD
{
  public class BootBackground : Rat.HUD
  {
    private static string modelNameBootBackground = "BootBackgroundModel";
    /// <summary>
    /// Frame model names are this prefix plus a digit from 0 to 5. updateImpl and AddModelLoadEntry
    /// build them the same way, so both must keep the same range.
    /// </summary>
    private static string modelNameBootStrider = "BootStrider_";
    private Image backGround;
    private Image striderShape;
    public    bool FadeOut = false;
    private   int  striderCount = 0;

    public BootBackground(Screen screen) : base(screen)
    {
      Pos.X    = 0;
      Pos.Y    = 0;
      Pos.Z    = 0.5f;
      Size.X   = 960;
      Size.Y   = 544;
      Size.Z   = 1;
      Center.X = 480;
      Center.Y = 272;
      Center.Z = 0;
      AlignH = AlignH.Left;
      AlignV = AlignV.Top;

      backGround = new Image(screen);
      backGround.ModelName = modelNameBootBackground;
      backGround.Pos    = new Sce.PlayStation.Core.Vector3(0,0,0);
      backGround.Size   = new Sce.PlayStation.Core.Vector3(960, 544, 1);
      backGround.Center = new Sce.PlayStation.Core.Vector3(480, 272, 1);
      backGround.AlignH = AlignH.Left;
      backGround.AlignV = AlignV.Top;
      backGround.Scale = new Sce.PlayStation.Core.Vector3(1, 1, 0.1f);
      backGround.Color = new Sce.PlayStation.Core.Vector4(1, 1, 1, 1);
      backGround.Mount = this;
      SubItem.Add(backGround);

      striderShape = new Image(screen);
      striderShape.ModelName = modelNameBootStrider + "0";
      // Z 0.1 against the background's 0 keeps the frame image at a separate depth from the
      // background it covers.
      striderShape.Pos    = new Sce.PlayStation.Core.Vector3(0,0, 0.1f);
      striderShape.Size   = new Sce.PlayStation.Core.Vector3(960, 544, 1);
      striderShape.Center = new Sce.PlayStation.Core.Vector3(480, 272, 1);
      striderShape.AlignH = AlignH.Left;
      striderShape.AlignV = AlignV.Top;
      striderShape.Scale = new Sce.PlayStation.Core.Vector3(1, 1, 0.1f);
      striderShape.Color = new Sce.PlayStation.Core.Vector4(1, 1, 1, 1);
      striderShape.Mount = this;
      SubItem.Add(striderShape);
    }

    //======================================================================
    protected override void updateImpl()
    {
      // Rebuilt on every update from the counter, so the shown frame only changes after
      // ProcStrider has moved it; a count of 4 selects BootStrider_4.
      striderShape.ModelName = modelNameBootStrider + striderCount.ToString();
    }
    //----------------------------------------------------------------------
    public void ProcStrider()
    {
      // Wraps from 5 back to 0, giving six frames in the order 0,1,2,3,4,5,0. The caller sets the
      // pace by how often it calls this.
      striderCount++;
      if(striderCount > 5) striderCount = 0;
    }


    //======================================================================
    //マスターデータに、モデルを登録するメソッド
    public static void AddModelLoadEntry(Renderer renderer)
    {
      // The background takes texture rows 0 to 544 across 960 columns. Its top-left is given at y
      // 544 with a height of -544, the same negative-height form that every sprite here uses.
      ModelInfo modelinfo = new ModelInfo();
      modelinfo.SourceType = ModelSourceType.SpriteParam;
      modelinfo.SprParam   = new SpriteLoadParam();
      modelinfo.SprParam.Name    = modelNameBootBackground;
      modelinfo.SprParam.TexName = "Image/nowloading2.png";
      modelinfo.SprParam.TexPath = "Image/nowloading2.png";
      modelinfo.SprParam.UVSize  = 1024;
      modelinfo.SprParam.Rect.Add(new SpriteRect());
      modelinfo.SprParam.Rect[0].UVTopLeft = new Sce.PlayStation.Core.Vector2(0.0f,544);
      modelinfo.SprParam.Rect[0].UVWH      = new Sce.PlayStation.Core.Vector2(960, -544);
      modelinfo.SprParam.Rect[0].Pos0      = new Sce.PlayStation.Core.Vector2(0, 0);
      modelinfo.SprParam.Rect[0].PosWH     = new Sce.PlayStation.Core.Vector2(960, 544);
      modelinfo.SprParam.Rect[0].Depth     = 0.0f;
      renderer.AddModelEntryToLoadByInfo(modelNameBootBackground, modelinfo);

      for(int i = 0; i < 6; i++)
      {
        string name = modelNameBootStrider + i.ToString();
        modelinfo = new ModelInfo();
        modelinfo.SourceType = ModelSourceType.SpriteParam;
        modelinfo.SprParam   = new SpriteLoadParam();
        modelinfo.SprParam.Name    = name;
        modelinfo.SprParam.TexName = "Image/nowloading2.png";
        modelinfo.SprParam.TexPath = "Image/nowloading2.png";
        modelinfo.SprParam.UVSize  = 1024;
        modelinfo.SprParam.Rect.Add(new SpriteRect());
        // Frames sit side by side as 128-pixel cells at row 672, so frame i starts at x = 128*i;
        // frame 5 spans 640 to 768, inside the 1024 texture. Every frame is drawn at the same 128
        // by 128 spot, 584,86.
        modelinfo.SprParam.Rect[0].UVTopLeft = new Sce.PlayStation.Core.Vector2(128*i,672);
        modelinfo.SprParam.Rect[0].UVWH      = new Sce.PlayStation.Core.Vector2(128, -128);
        modelinfo.SprParam.Rect[0].Pos0      = new Sce.PlayStation.Core.Vector2(584, 86);
        modelinfo.SprParam.Rect[0].PosWH     = new Sce.PlayStation.Core.Vector2(128, 128);
        modelinfo.SprParam.Rect[0].Depth     = 0.0f;
        renderer.AddModelEntryToLoadByInfo(name, modelinfo);
      }
      return;
    }
  }
}

/*
 * Slides a 170 by 40 banner across the lower part of the screen for a fixed number of updates.
 * Show parks the banner off the left edge and loads a 180-update counter. updateImpl eases it
 * toward the screen centre for the first half, then toward a point past the right edge, and
 * returns it to -200 once the counter runs out. AddModelLoadEntry registers its sprite from a
 * shared texture.
 */
using Sce.PlayStation.Core;

using Rat;
using Rat.Gra;

namespace Mivirel.HUD
{
  public class LevelUpView : Rat.HUD
  {
    private static string  modelNameLevelUpBack = "LevelUpBack";
    private Image          backGround;
    /// <summary>
    /// Counts the updates left in the current showing, and any value above 0 keeps the banner
    /// moving. It is public, so callers can shorten or extend a showing by writing to it directly.
    /// </summary>
    public  float          showCount = 0;

    public LevelUpView(Screen screen) : base(screen)
    {
      Pos.X    = screen.ScreenW * 0.5f;
      Pos.Y    = screen.ScreenH * 0.8f;
      Pos.Z    = 0.5f;
      Size.X   = 170;
      Size.Y   = 40;
      Size.Z   = 1;
      Center.X = 170;
      Center.Y = 40;
      Center.Z = 0;
      AlignH = AlignH.Left;
      AlignV = AlignV.Top;

      backGround = new Image(screen);
      backGround.ModelName = modelNameLevelUpBack;
      backGround.Pos    = new Sce.PlayStation.Core.Vector3(0,0,0);
      backGround.Size   = new Sce.PlayStation.Core.Vector3(170,40,1);
      backGround.Center = new Sce.PlayStation.Core.Vector3(85,20,1);
      backGround.AlignH = AlignH.Center;
      backGround.AlignV = AlignV.Center;
      backGround.Scale  = new Sce.PlayStation.Core.Vector3(1,1,0.1f);
      backGround.Color  = new Sce.PlayStation.Core.Vector4(1,1,1,1);
      backGround.Mount  = this;
      SubItem.Add(backGround);
    }
    //======================================================================
    protected override void updateImpl()
    {
      if(showCount > 0)
      {
        float pointX = screen.ScreenW * 0.5f;
        // While the counter is 90 or more, the target is the centre; below 90 it switches to
        // ScreenW + 200. That gives 91 updates of sliding in and 89 of sliding out.
        if(showCount < 90)
          pointX = screen.ScreenW + 200;
        // The banner only ever moves right, and each step covers a tenth of the remaining gap. On
        // a 960-wide screen, the first step from -200 toward 480 moves it to -132.
        if(pointX > Pos.X)
        {
          Pos.X = Pos.X + (pointX - Pos.X) * 0.1f;
        }
        showCount--;
      }
      else
      {
        // With no showing active, the banner is kept off screen, which also overrides the centred
        // position the constructor gave it.
        Pos.X = -200;
      }
    }

    //--------------------------------------
    public void Show()
    {
      // Calling Show during a showing restarts it from the left edge.
      Pos.X = -200;
      showCount = 180;
    }

    //======================================================================
    //マスターデータに、モデルを登録するメソッド
    public static void AddModelLoadEntry(Renderer renderer)
    {
      ModelInfo modelinfo = new ModelInfo();
      modelinfo.SourceType = ModelSourceType.SpriteParam;
      modelinfo.SprParam   = new SpriteLoadParam();
      modelinfo.SprParam.Name    = modelNameLevelUpBack;
      modelinfo.SprParam.TexName = "Image/ScoreView.png";
      modelinfo.SprParam.TexPath = "Image/ScoreView.png";
      modelinfo.SprParam.UVSize  = 512;
      modelinfo.SprParam.Rect.Add(new SpriteRect());
      modelinfo.SprParam.Rect[0].UVTopLeft = new Sce.PlayStation.Core.Vector2(204, 448);
      modelinfo.SprParam.Rect[0].UVWH      = new Sce.PlayStation.Core.Vector2(170, -40);
      modelinfo.SprParam.Rect[0].Pos0      = new Sce.PlayStation.Core.Vector2(0, 0);
      modelinfo.SprParam.Rect[0].PosWH     = new Sce.PlayStation.Core.Vector2(170, 40);
      modelinfo.SprParam.Rect[0].Depth     = 0.0f;
      renderer.AddModelEntryToLoadByInfo(modelNameLevelUpBack, modelinfo);
    }
  }
}

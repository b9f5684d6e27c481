/*
 * Shows a 48-pixel dial, made of a back image and a hand image, at half the screen width and 40%
 * of its height, and fades it in and out. Both images start fully transparent. SetRatio turns a
 * fraction into the hand's rotation. SetMode chooses between fading and full visibility, and
 * updateImpl applies that choice on each update by stepping both images' alpha. AddModelLoadEntry
 * registers the two sprites from a shared 512-pixel texture, under the names the images use.
 */
using Sce.PlayStation.Core;

using Rat;
using Rat.Gra;

namespace Mivirel.HUD
{
  public class DashView : Rat.HUD
  {
    private static string  modelNameDashBack = "DashBack";
    private static string  modelNameDashHand = "DashHand";
    private Image          backGround;
    private Image          clockHand;
    /// <summary>
    /// True makes updateImpl fade the dial out and false holds it opaque. It starts true, and since
    /// both alphas start at 0, the dial stays hidden until SetMode(false) is called.
    /// </summary>
    public  bool           FadeOut = true;

    public DashView(Screen screen) : base(screen)
    {
      Pos.X    = screen.ScreenW * 0.5f;
      Pos.Y    = screen.ScreenH * 0.4f;
      Pos.Z    = 0.5f;
      Size.X   = 48;
      Size.Y   = 48;
      Size.Z   = 1;
      Center.X = 24;
      Center.Y = 24;
      Center.Z = 0;
      AlignH = AlignH.Left;
      AlignV = AlignV.Top;

      backGround = new Image(screen);
      backGround.ModelName = modelNameDashBack;
      backGround.Pos    = new Sce.PlayStation.Core.Vector3(0,0,0);
      backGround.Size   = new Sce.PlayStation.Core.Vector3(48,48,1);
      backGround.Center = new Sce.PlayStation.Core.Vector3(24,24,1);
      backGround.AlignH = AlignH.Center;
      backGround.AlignV = AlignV.Center;
      backGround.Scale  = new Sce.PlayStation.Core.Vector3(1,1,0.1f);
      // Alpha 0 keeps the dial invisible until updateImpl sees FadeOut turned off.
      backGround.Color  = new Sce.PlayStation.Core.Vector4(1,1,1,0);
      backGround.Mount  = this;
      SubItem.Add(backGround);
      
      clockHand = new Image(screen);
      clockHand.ModelName = modelNameDashHand;
      clockHand.Pos    = new Sce.PlayStation.Core.Vector3(0,0,0.1f);
      clockHand.Size   = new Sce.PlayStation.Core.Vector3(48,48,1);
      clockHand.Center = new Sce.PlayStation.Core.Vector3(24,24,1);
      clockHand.Rotation = 1.53f;
      clockHand.AlignH = AlignH.Center;
      clockHand.AlignV = AlignV.Center;
      clockHand.Scale  = new Sce.PlayStation.Core.Vector3(1,1,0.1f);
      clockHand.Color  = new Sce.PlayStation.Core.Vector4(1,1,1,0);
      clockHand.Mount  = this;
      SubItem.Add(clockHand);
    }
    //======================================================================
    protected override void updateImpl()
    {
      // Fading removes 0.01 alpha per update, so a fully opaque dial disappears after 100 updates.
      // The clamps stop alpha at 0 while FadeOut stays set.
      if(FadeOut)
      {
        backGround.Color.A -= 0.01f;
        if(backGround.Color.A < 0) backGround.Color.A = 0;
        clockHand.Color.A -= 0.01f;
        if(clockHand.Color.A < 0) clockHand.Color.A = 0;
      }
      else
      {
        // Turning FadeOut off snaps both images to opaque at once; there is no fade-in.
        backGround.Color.A = 1.0f;
        clockHand.Color.A = 1.0f;
      }
    }

    //--------------------------------------
    public void SetMode(bool src)
    {
      FadeOut = src;
    }

    //--------------------------------------
    public void SetRatio(float src)
    {
      // Maps the fraction onto one full negative turn of 2π: 0.25 gives about -1.571, 0.5 about
      // -3.142 and 1.0 a whole turn. The result replaces the constructor's starting rotation, and
      // values outside 0 to 1 simply turn further.
      clockHand.Rotation = -6.2831855f * src;
    }

    //======================================================================
    //マスターデータに、モデルを登録するメソッド
    public static void AddModelLoadEntry(Renderer renderer)
    {
      ModelInfo modelinfo = new ModelInfo();
      modelinfo.SourceType = ModelSourceType.SpriteParam;
      modelinfo.SprParam   = new SpriteLoadParam();
      modelinfo.SprParam.Name    = modelNameDashBack;
      modelinfo.SprParam.TexName = "Image/ScoreView.png";
      modelinfo.SprParam.TexPath = "Image/ScoreView.png";
      modelinfo.SprParam.UVSize  = 512;
      modelinfo.SprParam.Rect.Add(new SpriteRect());
      // Back and hand are neighbouring 48-pixel cells spanning y 460 to 508, at x 404 and 460,
      // with the same negative height as the other sprites.
      modelinfo.SprParam.Rect[0].UVTopLeft = new Sce.PlayStation.Core.Vector2(404, 508);
      modelinfo.SprParam.Rect[0].UVWH      = new Sce.PlayStation.Core.Vector2(48, -48);
      modelinfo.SprParam.Rect[0].Pos0      = new Sce.PlayStation.Core.Vector2(0, 0);
      modelinfo.SprParam.Rect[0].PosWH     = new Sce.PlayStation.Core.Vector2(48, 48);
      modelinfo.SprParam.Rect[0].Depth     = 0.0f;
      renderer.AddModelEntryToLoadByInfo(modelNameDashBack, modelinfo);

      modelinfo = new ModelInfo();
      modelinfo.SourceType = ModelSourceType.SpriteParam;
      modelinfo.SprParam   = new SpriteLoadParam();
      modelinfo.SprParam.Name    = modelNameDashHand;
      modelinfo.SprParam.TexName = "Image/ScoreView.png";
      modelinfo.SprParam.TexPath = "Image/ScoreView.png";
      modelinfo.SprParam.UVSize  = 512;
      modelinfo.SprParam.Rect.Add(new SpriteRect());
      modelinfo.SprParam.Rect[0].UVTopLeft = new Sce.PlayStation.Core.Vector2(460, 508);
      modelinfo.SprParam.Rect[0].UVWH      = new Sce.PlayStation.Core.Vector2(48, -48);
      modelinfo.SprParam.Rect[0].Pos0      = new Sce.PlayStation.Core.Vector2(0, 0);
      modelinfo.SprParam.Rect[0].PosWH     = new Sce.PlayStation.Core.Vector2(48, 48);
      modelinfo.SprParam.Rect[0].Depth     = 0.0f;
      renderer.AddModelEntryToLoadByInfo(modelNameDashHand, modelinfo);
    }
  }
}

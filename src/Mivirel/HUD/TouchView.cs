/*
 * Shows an icon for the current touch command that pops up from zero size and then, if fading is
 * on, fades away. SetCommand picks one of four sprites and resets the scale, and updateImpl grows
 * the icon and handles its alpha. SetMode chooses whether the icon fades once it reaches full
 * size. AddModelLoadEntry registers the four sprites from a row of cells in one 1024-pixel
 * texture.
 */
using Sce.PlayStation.Core;

using Rat;
using Rat.Gra;

namespace Mivirel.HUD
{
  public class TouchView : Rat.HUD
  {
    private static string  modelNameTouchLeft = "TouchLeft";
    private static string  modelNameTouchRight = "TouchRight";
    private static string  modelNameTouchJump = "TouchJump";
    private static string  modelNameTouchDown = "TouchDown";
    private Image          backGround;
    public  bool           FadeOut = true;

    public TouchView(Screen screen) : base(screen)
    {
      Pos.X    = screen.ScreenW * 0.5f;
      Pos.Y    = screen.ScreenH * 0.4f;
      Pos.Z    = 0.5f;
      Size.X   = 142;
      Size.Y   = 172;
      Size.Z   = 1;
      Center.X = 71;
      Center.Y = 86;
      Center.Z = 0;
      AlignH = AlignH.Left;
      AlignV = AlignV.Top;

      backGround = new Image(screen);
      backGround.ModelName = modelNameTouchLeft;
      backGround.Pos    = new Sce.PlayStation.Core.Vector3(0,0,0);
      backGround.Size   = new Sce.PlayStation.Core.Vector3(142,172,1);
      backGround.Center = new Sce.PlayStation.Core.Vector3(71,150,1);
      backGround.AlignH = AlignH.Center;
      backGround.AlignV = AlignV.Center;
      backGround.Scale  = new Sce.PlayStation.Core.Vector3(1,1,0.1f);
      // Starts transparent, and because FadeOut is set and the scale is already 1, it stays
      // transparent until SetCommand resets the scale.
      backGround.Color  = new Sce.PlayStation.Core.Vector4(1,1,1,0);
      backGround.Mount  = this;
      SubItem.Add(backGround);
    }
    //======================================================================
    protected override void updateImpl()
    {
      // Scale grows 0.1 per update and is clamped at 1, so a newly set icon reaches full size in
      // about 10 updates.
      backGround.Scale.X += 0.1f;
      backGround.Scale.Y += 0.1f;
      if(backGround.Scale.X > 1.0f) backGround.Scale.X = 1.0f;
      if(backGround.Scale.Y > 1.0f) backGround.Scale.Y = 1.0f;
      // While the icon is still growing, or whenever FadeOut is off, alpha is forced to 1. Only a
      // full-size icon with FadeOut on loses 0.03 per update, reaching 0 after about 34 updates.
      if(FadeOut && backGround.Scale.X >= 1.0f)
      {
        backGround.Color.A -= 0.03f;
        if(backGround.Color.A < 0) backGround.Color.A = 0;
      }
      else
      {
        backGround.Color.A = 1.0f;
      }
    }

    //--------------------------------------
    public void SetMode(bool src)
    {
      FadeOut = src;
    }

    //--------------------------------------
    public void SetCommand(Strider.CommandType src)
    {
      // None clears the model name and leaves scale and alpha as they are, so no pop-up restarts.
      if(src == Strider.CommandType.None) backGround.ModelName = "";
      else
      {
        if(src == Strider.CommandType.Left) backGround.ModelName = modelNameTouchLeft;
        if(src == Strider.CommandType.Right) backGround.ModelName = modelNameTouchRight;
        if(src == Strider.CommandType.Jump) backGround.ModelName = modelNameTouchJump;
        if(src == Strider.CommandType.Down) backGround.ModelName = modelNameTouchDown;
        // Zeroing the scale restarts the pop-up, and it also makes the next updateImpl force alpha
        // back to 1.
        backGround.Scale.X = 0;
        backGround.Scale.Y = 0;
      }
    }

    //======================================================================
    //マスターデータに、モデルを登録するメソッド
    public static void AddModelLoadEntry(Renderer renderer)
    {
      for(int i = 0; i < 4; i++)
      {
        ModelInfo modelinfo = new ModelInfo();
        modelinfo.SourceType = ModelSourceType.SpriteParam;
        modelinfo.SprParam   = new SpriteLoadParam();
        if(i == 0) modelinfo.SprParam.Name = modelNameTouchLeft;
        if(i == 1) modelinfo.SprParam.Name = modelNameTouchRight;
        if(i == 2) modelinfo.SprParam.Name = modelNameTouchJump;
        if(i == 3) modelinfo.SprParam.Name = modelNameTouchDown;
        modelinfo.SprParam.TexName = "Image/object1.png";
        modelinfo.SprParam.TexPath = "Image/object1.png";
        modelinfo.SprParam.UVSize  = 1024;
        modelinfo.SprParam.Rect.Add(new SpriteRect());
        // Cells are 142 wide starting at x 26, so Left, Right, Jump and Down begin at 26, 168, 310
        // and 452, all at y 614 with a height of -172.
        modelinfo.SprParam.Rect[0].UVTopLeft = new Sce.PlayStation.Core.Vector2(26 + (i * 142), 614);
        modelinfo.SprParam.Rect[0].UVWH      = new Sce.PlayStation.Core.Vector2(142, -172);
        modelinfo.SprParam.Rect[0].Pos0      = new Sce.PlayStation.Core.Vector2(0, 0);
        modelinfo.SprParam.Rect[0].PosWH     = new Sce.PlayStation.Core.Vector2(142, 172);
        modelinfo.SprParam.Rect[0].Depth     = 0.0f;
        renderer.AddModelEntryToLoadByInfo(modelinfo.SprParam.Name, modelinfo);
      }
      return;
    }
  }
}

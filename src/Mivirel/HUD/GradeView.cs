/*
 * Shows a grade badge that zooms in from a large size, fades in, then settles with a shrinking
 * vertical wobble. SetScore picks one of four badge sprites by comparing the score against
 * thresholds held on Strider, and SetMode turns display on or off. updateImpl drives the animation
 * from the image's scale, its alpha and a countdown. The constructor leaves the badge hidden at 50
 * times size with the countdown at 30, so the first showing plays the full entry.
 * AddModelLoadEntry registers the four badges from a 2 by 2 grid in one texture.
 */
using System;
using Sce.PlayStation.Core;

using Rat;
using Rat.Gra;

namespace Mivirel.HUD
{
  public class GradeView : Rat.HUD
  {
    private static string modelNameGradeBackA = "GradeBackA";
    private static string modelNameGradeBackB = "GradeBackB";
    private static string modelNameGradeBackC = "GradeBackC";
    private static string modelNameGradeBackD = "GradeBackD";
    private Image backGround;
    protected bool show = true;
    /// <summary>
    /// Countdown for the wobble: it drops by one on each settled update and also sets the wobble's
    /// amplitude.
    /// </summary>
    private float tremolo = 0;

    public GradeView(Screen screen) : base(screen)
    {
      Pos.X    = screen.ScreenW * 0.2f;
      Pos.Y    = screen.ScreenH * 0.3f;
      Pos.Z    = 0.5f;
      Size.X   = 256;
      Size.Y   = 256;
      Size.Z   = 1;
      Center.X = 128;
      Center.Y = 128;
      Center.Z = 0;
      AlignH = AlignH.Left;
      AlignV = AlignV.Top;

      backGround = new Image(screen);
      backGround.ModelName = modelNameGradeBackA;
      backGround.Pos    = new Sce.PlayStation.Core.Vector3(0,0,0);
      backGround.Size   = new Sce.PlayStation.Core.Vector3(256,256,1);
      backGround.Center = new Sce.PlayStation.Core.Vector3(128,128,1);
      backGround.AlignH = AlignH.Center;
      backGround.AlignV = AlignV.Center;
      backGround.Scale  = new Sce.PlayStation.Core.Vector3(50,50,0.1f);
      backGround.Color  = new Sce.PlayStation.Core.Vector4(1,1,1,0);
      backGround.Mount  = this;
      SubItem.Add(backGround);
      
      show = false;
      tremolo = 30;
    }

    public void SetMode(bool showMode)
    {
      show = showMode;
    }

    //--------------------------------------
    public void SetScore(int src)
    {
      // Checked from A downward, so the first threshold the score reaches wins and a score below
      // all three gets D. Changing the sprite does not restart the zoom or the wobble.
      if(src >= Strider.ScoreForGradeA)
        backGround.ModelName = modelNameGradeBackA;
      else if(src >= Strider.ScoreForGradeB)
        backGround.ModelName = modelNameGradeBackB;
      else if(src >= Strider.ScoreForGradeC)
        backGround.ModelName = modelNameGradeBackC;
      else
        backGround.ModelName = modelNameGradeBackD;
    }

    //======================================================================
    protected override void updateImpl()
    {
      if(show)
      {
        // Scale falls by 2 per update and is clamped to 1.4 on the step that passes it. From 50 it
        // goes 48, 46 … 2, 0, then back up to 1.4, which takes about 25 updates.
        if(backGround.Scale.X > 1.4f) backGround.Scale.X -= 2;
        if(backGround.Scale.X < 1.4f) backGround.Scale.X = 1.4f;
        if(backGround.Scale.Y > 1.4f) backGround.Scale.Y -= 2;
        if(backGround.Scale.Y < 1.4f) backGround.Scale.Y = 1.4f;
        // Alpha rises 0.02 per update and reaches 1 after about 50 updates, so the fade-in is
        // still running when the zoom ends.
        if(backGround.Color.A < 1.0f) backGround.Color.A += 0.02f;
        if(backGround.Color.A > 1.0f) backGround.Color.A = 1;
        
        // The wobble starts once the zoom-in has settled at 1.4.
        if(backGround.Scale.X <= 1.4f)
        {
          if(tremolo > 0) tremolo--;
          // The height offset is sin(tremolo) × tremolo × 0.5, so the swing starts at most 15
          // units and shrinks to 0; with tremolo at 10 it is about -2.7.
          backGround.Pos.Y = (float)System.Math.Sin(tremolo) * tremolo * 0.5f;
        }
      }
      else
      {
        // Hiding only clears alpha. Scale and tremolo keep their values, so showing again returns
        // at 1.4 without replaying the zoom or a spent wobble.
        backGround.Color.A = 0;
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
        modelinfo.SprParam.Name    = modelNameGradeBackA;
        if(i == 0) modelinfo.SprParam.Name = modelNameGradeBackA;
        if(i == 1) modelinfo.SprParam.Name = modelNameGradeBackB;
        if(i == 2) modelinfo.SprParam.Name = modelNameGradeBackC;
        if(i == 3) modelinfo.SprParam.Name = modelNameGradeBackD;
        modelinfo.SprParam.TexName = "Image/Grade.png";
        modelinfo.SprParam.TexPath = "Image/Grade.png";
        modelinfo.SprParam.UVSize  = 512;
        modelinfo.SprParam.Rect.Add(new SpriteRect());
        // Cell i takes column i % 2 and row i / 2: A at 0,256, B at 256,256, C at 0,512 and D at
        // 256,512, each 256 square with a negative height.
        modelinfo.SprParam.Rect[0].UVTopLeft = new Sce.PlayStation.Core.Vector2(0 + (i % 2) * 256, 256 + (i / 2) * 256);
        modelinfo.SprParam.Rect[0].UVWH      = new Sce.PlayStation.Core.Vector2(256, -256);
        modelinfo.SprParam.Rect[0].Pos0      = new Sce.PlayStation.Core.Vector2(0, 0);
        modelinfo.SprParam.Rect[0].PosWH     = new Sce.PlayStation.Core.Vector2(256, 256);
        modelinfo.SprParam.Rect[0].Depth     = 0.0f;
        renderer.AddModelEntryToLoadByInfo(modelinfo.SprParam.Name, modelinfo);
      }
      return;
    }
  }
}

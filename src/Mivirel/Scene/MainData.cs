/*
 * Holds the state shared by the main scene's subscenes: the next subscene, the cameras, save data,
 * background and Strider, lists of world objects, HUD views and the build timer. The constructor
 * needs a GameData whose BackGroundDefList has an "Aozora" entry, and which supplies the
 * animations, the Strider definition and the main screen. From these it creates the background,
 * the Strider and each HUD view.
 */
using System.Collections.Generic;


namespace Mivirel.Scene
{
    public class MainData
    {
        public enum SubsceneType { Title, Start, Run }



        // 各シーンで共通に使うもの
        public bool BackToParent = false;
        public SubsceneType NextSubscene = SubsceneType.Title;



        GameData _gameData = null;

        public GameData GameData
        {
            get
            {
                return _gameData;
            }
            set
            {
                _gameData = value;
            }
        }
        /// <summary>
        /// The field initializers create both cameras, the save data and the empty object lists
        /// before the constructor body runs.
        /// </summary>
        public MainCamera MainCamera = new MainCamera();
        public SaveData SaveData = new SaveData();

        //ゲーム全体右端が一番 0
        public BackGround BackGround = null;
        public Strider Strider = null;

        public BGCamera BGCamera = new BGCamera();

        public List<Building> Buildings = new List<Building>();
        public List<Obstacle> Obstacles = new List<Obstacle>();
        public List<Sanma> Sanmas = new List<Sanma>();
        public List<Effect> Effects = new List<Effect>();

        public HUD.TitleView TitleView = null;
        public HUD.ScoreView ScoreView = null;
        public HUD.LevelView LevelView = null;
        public HUD.DashView DashView = null;
        public HUD.TouchView TouchView = null;
        public HUD.BestScoreView BestScoreView = null;
        public HUD.StomachView StomachView = null;
        public HUD.LevelUpView LevelUpView = null;


        public HUD.FPSView GameFPSView = null;
        public HUD.FPSView RenderFPSView = null;

        /// <summary>
        /// 次の Build を開始する.
        /// </summary>
        public float NextBuilt = 0.0f;
        /// <summary>
        /// The fixed seed of 1000 means each MainData yields the same random sequence for the same
        /// sequence of calls.
        /// </summary>
        public System.Random RandomToBuild = new System.Random(1000);





        public MainData(GameData parentData)
        {
            // Assigned first because every following line reads GameData through this property.
            GameData = parentData;


            this.BackGround = new BackGround(GameData.BackGroundDefList.Defs["Aozora"]);
            this.BackGround.Initialize();

            this.Strider = new Strider(GameData.Animations, GameData.StriderDef);
            this.Strider.Initialize();


            TitleView = new HUD.TitleView(this.GameData.MainScreen);
            ScoreView = new HUD.ScoreView(this.GameData.MainScreen);
            LevelView = new HUD.LevelView(this.GameData.MainScreen);
            DashView = new HUD.DashView(this.GameData.MainScreen);
            TouchView = new HUD.TouchView(this.GameData.MainScreen);
            LevelUpView = new HUD.LevelUpView(this.GameData.MainScreen);
            BestScoreView = new HUD.BestScoreView(this.GameData.MainScreen);
            StomachView = new HUD.StomachView(this.GameData.MainScreen);

            GameFPSView = new HUD.FPSView(this.GameData.MainScreen);
            RenderFPSView = new HUD.FPSView(this.GameData.MainScreen);
            // Both FPS views are built the same way, and this one is shifted so the two sit 160
            // apart in X.
            RenderFPSView.Pos.X += 160;

        }


    }
}

/*
 * Runs the short lead-in between the title and the run. For 120 update steps it shows the
 * GetReadyView, slides the runner into place and keeps scenery, music and HUDs moving. Then it
 * sets NextSubscene to Run and returns true. MainStartData holds the shared MainData and GameData,
 * the countdown and this phase's GetReadyView.
 */
using System;
using Rat;
using Rat.Snd;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;


using Mivirel.HUD;

namespace Mivirel.Scene
{
    // メインのうち、スタート中のジョブ
    public class MainStartData
    {
        private GameData parentGameData;
        private MainData parentMainData;

        /// ゲームデータ
        public GameData GameData { get { return parentGameData; } set { parentGameData = value; } }

        /// メインデータ
        public MainData MainData { get { return parentMainData; } set { parentMainData = value; } }

        /// <summary>
        /// Update steps left before switching to Run. initializeImpl sets it to 120 again.
        /// </summary>
        public float TimeToNext = 120.0f;

        // 表示物
        public GetReadyView GetReadyView = null;

        public MainStartData(MainData parentData)
        {
            MainData = parentData;
            GameData = MainData.GameData;

            // A new view is made on each start of this phase, so the banner's zoom and bob begin
            // from the start.
            GetReadyView = new GetReadyView(GameData.MainScreen);
        }
    }

    
    public class MainStart : Main
    {
        #region 初期化

        protected MainStartData mainStartData = null;

        public MainStart()
        {
            
        }

        /// <summary>
        /// 初期化処理を実装します。
        /// </summary>
        protected override void initializeImpl(Object parentData)
        {
            mainStartData = new MainStartData(parentData as MainData);
            mainData = mainStartData.MainData;
            gameData = mainData.GameData;
            appData = gameData.AppData;

            appData.LoadMode = false;

            // A fixed seed gives RandomToBuild the same sequence of values on every start.
            mainData.RandomToBuild = new Random(1000);



            // 使用するHUDを登録
            hUDToDraw.Add(mainData.TitleView);
            hUDToDraw.Add(mainData.ScoreView);
            hUDToDraw.Add(mainData.LevelView);
            hUDToDraw.Add(mainData.BestScoreView);
            hUDToDraw.Add(mainData.StomachView);

            if (gameData.ShowFPS) hUDToDraw.Add(mainData.GameFPSView);
            if (gameData.ShowFPS) hUDToDraw.Add(mainData.RenderFPSView);

            hUDToDraw.Add(mainStartData.GetReadyView);

            mainStartData.TimeToNext = 120.0f;

            mainData.TitleView.FadeOut = true;
            // As the phase begins, the title view is set to fade out and the runner gets a
            // vertical velocity of 35.
            mainData.Strider.Veloc.Y = 35.0f;
               
        }
      #endregion ロード 初期化

        #region 更新

        /// <summary>
        /// 更新します。
        /// </summary>
        protected override bool updateImpl()
        {

            // The decrement comes before the check, so calls 1 to 120 bring it down to 0. Call 121
            // takes it to -1, sets NextSubscene and returns before any other work.
            mainStartData.TimeToNext--;
            if (mainStartData.TimeToNext < 0)
            {
                mainData.NextSubscene = MainData.SubsceneType.Run;
                return true;
            }


            // ストライダーの姿勢
            solveAnimation();
            // While airborne, the runner moves 30 to the left per call. Once on the ground it
            // moves 5 to the right per call until X reaches 360.
            if (!mainData.Strider.OnGround)
            {
                mainData.Strider.Pos += new Vector3(-30, 0.0f, 0.0f);
            }
            else
            {
                if (mainData.Strider.Pos.X < 360)
                {
                    mainData.Strider.Pos += new Vector3(5, 0.0f, 0.0f);
                }
            }

            // 築物と進行状況と障害物
            progressRunning(false);


            // 地面、お空、雨とか
            solveEffects(mainData.Strider.GetActualSpeed());
            solveBuildings(mainData.Strider.GetActualSpeed(), true);

            // BGMヴォリューム計算
            gameData.BGMVolume = 1;
            if (gameData.PlayingBGM == 2) gameData.BGMVolume = 0.7f;

            updateBGM();

            // 表示HUD設定

            mainData.ScoreView.SetMode(true);
            mainData.LevelView.SetMode(true);
            mainData.BestScoreView.SetMode(true);
            mainData.StomachView.SetMode(true);

            updateMainSceneView();

            mainStartData.GetReadyView.Update();
            return false;
        }
     
        #endregion 更新

    }

}

/*
 * Runs the title phase of the main scene. It keeps the runner's animation, the scenery and the
 * music going and waits for the Cross button or a touch. It then plays a short transition and
 * hands over to Start by setting NextSubscene and returning true. MainTitleData holds the shared
 * data and the transition's flag and counter.
 */
using System;
using Rat;
using Rat.Snd;
using Rat.Gra;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;

namespace Mivirel.Scene
{
    // メインのうち、タイトル中のジョブ
    public class MainTitleData
    {
        private GameData parentGameData;
        private MainData parentMainData;

        /// <summary>
        /// ゲームデータを取得、設定します。
        /// </summary>
        public GameData GameData { get { return parentGameData; } set { parentGameData = value; } }

        /// <summary>
        /// メインデータを取得、設定します。
        /// </summary>
        public MainData MainData { get { return parentMainData; } set { parentMainData = value; } }


        /// <summary>
        /// Set by the first Cross press or touch and never cleared here. SceneChangeCount counts
        /// the transition's steps.
        /// </summary>
        public bool SceneChanging = false;
        public float SceneChangeCount = 0.0f;

        public MainTitleData(MainData parentData)
        {
            MainData = parentData;
            GameData = MainData.GameData;
        }

    }


    public class MainTitle : Main
    {        
        #region 初期化

        protected MainTitleData mainTitleData = null;

        public MainTitle()
        {
            
        }

        protected override void initializeImpl(Object parentData)
        {
            mainTitleData = new MainTitleData(parentData as MainData);
            mainData = mainTitleData.MainData;
            gameData = mainData.GameData;
            
            appData = gameData.AppData;

            appData.LoadMode = false;

            // HUDをリストに追加する
            hUDToDraw.Add(mainData.TitleView);
            hUDToDraw.Add(mainData.BestScoreView);

            if (gameData.ShowFPS) hUDToDraw.Add(mainData.GameFPSView);
            if (gameData.ShowFPS) hUDToDraw.Add(mainData.RenderFPSView);
        }
        #endregion ロード 初期化

        #region 更新

        /// <summary>
        /// 更新します。
        /// </summary>
        protected override bool updateImpl()
        {
            if (mainTitleData.SceneChanging)
            {
                // Trace after a press: the next 31 calls take the count from 30 to -1. The call
                // after that calls darkChange(1.0f), sets NextSubscene to Start and returns true,
                // skipping the rest of the update.
                if (mainTitleData.SceneChangeCount < 0)
                {
                    darkChange(1.0f);
                    mainData.NextSubscene = MainData.SubsceneType.Start;
                    return true;
                }
                mainTitleData.SceneChangeCount--;
                darkChange(-0.05f);
            }





            // スペースか×ボタンでメインゲーム開始
            if ((Inpt.Ref.Trig & InputGamePadState.Cross) != 0)
            {
                Snd.Ref.PlaySound(SoundNameTouch);
                mainData.TitleView.FadeOut = true;
                mainTitleData.SceneChanging = true;
                mainTitleData.SceneChangeCount = 30;
            }

            // タッチでメインゲーム開始
            if (Inpt.Touch.LastData.Status == TouchStatus.Down)
            {
                Snd.Ref.PlaySound(SoundNameTouch);
                mainData.TitleView.FadeOut = true;
                mainTitleData.SceneChanging = true;
                mainTitleData.SceneChangeCount = 30;
            }

            // This runs on every call, including transition calls that have already called
            // darkChange with -0.05f.
            darkChange(0.05f);

            // ストライダーの姿勢
            solveAnimation();

            // 築物と進行状況
            solveEffects(mainData.Strider.GetActualSpeed());
            solveBuildings(mainData.Strider.GetActualSpeed(), false);

            // BGMヴォリューム計算
            gameData.BGMVolume = 1;
            if (gameData.PlayingBGM == 2) gameData.BGMVolume = 0.7f;

            updateBGM();

            // 表示HUD設定

            mainData.ScoreView.SetMode(false);
            mainData.LevelView.SetMode(false);
            mainData.BestScoreView.SetMode(true);
            mainData.StomachView.SetMode(false);


            updateMainSceneView();



            return false;
        }
        #endregion 更新

    }
}

/*
 * Runs the result screen after a run. It saves a new best score, registers the result panels and
 * reveals them one after another on a frame counter. On a touch or the Cross button it then
 * darkens the screen and routes back to the title. ResultData holds the panels and the data chain
 * reached through MainRunData. initializeImpl must run before updateImpl, which drives the sounds,
 * panel modes, background motion and transition on each update.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;
using Mivirel.HUD;
using Rat;

namespace Mivirel.Scene
{
    /// <summary>
    /// Owns the four result panels and the references taken from the parent run data.
    /// </summary>
    public class ResultData
    {
        public ResultTitleView ResultTitleView;
        public ResultScoreView ResultScoreView;
        public SanmaScoreView SanmaScoreView;
        public GradeView GradeView;

        public GameData GameData
        {
            get { return gameData; }
            set { gameData = value; }
        }
        private GameData gameData;

        public MainData MainData
        {
            get { return mainData; }
            set { mainData = value; }
        }
        private MainData mainData;

        public MainRunData MainRunData
        {
            get { return mainRunData; }
            set { mainRunData = value; }
        }
        private MainRunData mainRunData;


        /// <summary>
        /// Frame counter for the reveal sequence; it starts at -90 and stops growing at 150.
        /// </summary>
        public float arrangementCount = 0;

        public bool SceneChanging = false;
        public float SceneChangeCount = 0;

        /// <summary>
        /// MainData and GameData are read through parentData, so a null argument fails here.
        /// </summary>
        public ResultData(MainRunData parentData)
        {
            this.MainRunData = parentData;
            MainData = MainRunData.MainData;
            GameData = MainData.GameData;


            ResultTitleView = new ResultTitleView(GameData.MainScreen);
            ResultScoreView = new ResultScoreView(GameData.MainScreen);
            SanmaScoreView = new SanmaScoreView(GameData.MainScreen);
            GradeView = new GradeView(GameData.MainScreen);
        }
    }

    public class Result : MainRun
    {
        protected ResultData resultData;
        private bool stampPlayed = false;

        #region Constr/Destr
        #endregion

        #region Initialization
        protected override void initializeImpl(object parentData)
        {
            resultData = new ResultData(parentData as MainRunData);

            mainRunData = resultData.MainRunData;
            mainData = mainRunData.MainData;
            gameData = mainData.GameData;
            appData = gameData.AppData;

            appData.LoadMode = false;

            //Save
            if (mainData.Strider.Score > mainData.SaveData.BestScore)
            {
                // The best score is written and saved only when it is strictly beaten, so a tie
                // causes no save.
                mainData.SaveData.BestScore = mainData.Strider.Score;
                mainData.SaveData.Save();
            }

            
            hUDToDraw.Add(resultData.ResultTitleView);
            hUDToDraw.Add(resultData.ResultScoreView);
            hUDToDraw.Add(resultData.SanmaScoreView);
            hUDToDraw.Add(resultData.GradeView);
            hUDToDraw.Add(mainData.ScoreView);
            hUDToDraw.Add(mainData.LevelView);
            hUDToDraw.Add(mainData.BestScoreView);
            hUDToDraw.Add(mainData.StomachView);
            if (gameData.ShowFPS) hUDToDraw.Add(mainData.GameFPSView);
            if (gameData.ShowFPS) hUDToDraw.Add(mainData.RenderFPSView);


            // Starting at -90 gives 90 updates with every panel hidden before the title appears.
            resultData.arrangementCount = -90;
        }
        #endregion

        #region Update
        protected override bool updateImpl()
        {
            #region Scene Change
            // Once the transition starts, it replaces input handling. SceneChangeCount is tested
            // before it is decremented, so starting from 30 there are 31 darkening updates before
            // the call that sets the return targets and reports completion with true.
            if (resultData.SceneChanging)
            {
                if (resultData.SceneChangeCount < 0)
                {
                    mainRunData.BackToParent = true;
                    mainData.NextSubscene = Scene.MainData.SubsceneType.Title;
                    mainData.BackToParent = true;
                    gameData.NextSubscene = Scene.GameData.SubsceneType.Main;
                    
                    return true;
                }
                resultData.SceneChangeCount--;
                darkChange(-0.05f);
            }
            else
            {

                #region Touch
                // Input is ignored until the reveal sequence reaches 150.
                if (resultData.arrangementCount >= 150)
                {
                    if (Inpt.Touch.LastData.Status == TouchStatus.Down)
                    {
                        Snd.Ref.PlaySound(Main.SoundNameTouch);
                        resultData.SceneChanging = true;
                        resultData.SceneChangeCount = 30;
                    }
                    if ((Inpt.Ref.Scan & InputGamePadState.Cross) != 0)
                    {
                        Snd.Ref.PlaySound(Main.SoundNameTouch);
                        resultData.SceneChanging = true;
                        resultData.SceneChangeCount = 30;
                    }
                }
                #endregion
            }
            #endregion

            // The background keeps moving at the strider's speed behind the panels.
            solveAnimation();
            solveEffects(mainData.Strider.GetActualSpeed());
            solveBuildings(mainData.Strider.GetActualSpeed(),false);

            #region Arrange UI
            gameData.BGMVolume = 0;//Ending
            updateBGM();


            // Stages by counter: below 0 all panels are hidden; 0 to 29 shows the title; 30 to 59
            // adds the score; 60 to 89 adds the level panel; 90 to 149 adds the grade. From 150
            // every panel stays shown and the counter stops.
            if (resultData.arrangementCount < 0)
            {
                resultData.ResultTitleView.SetMode(false);
                resultData.ResultScoreView.SetMode(false);
                resultData.SanmaScoreView.SetMode(false);
                resultData.GradeView.SetMode(false);
                resultData.arrangementCount++;
            }
            else if (resultData.arrangementCount < 30)
            {
                resultData.ResultTitleView.SetMode(true);
                resultData.ResultScoreView.SetMode(false);
                resultData.SanmaScoreView.SetMode(false);
                resultData.GradeView.SetMode(false);
                resultData.arrangementCount++;
            }
            else if (resultData.arrangementCount < 60)
            {
                resultData.ResultTitleView.SetMode(true);
                resultData.ResultScoreView.SetMode(true);
                resultData.SanmaScoreView.SetMode(false);
                resultData.GradeView.SetMode(false);
                resultData.arrangementCount++;
            }
            else if (resultData.arrangementCount < 90)
            {
                resultData.ResultTitleView.SetMode(true);
                resultData.ResultScoreView.SetMode(true);
                resultData.SanmaScoreView.SetMode(true);
                resultData.GradeView.SetMode(false);
                resultData.arrangementCount++;
            }
            else if (resultData.arrangementCount < 150)
            {
                resultData.ResultTitleView.SetMode(true);
                resultData.ResultScoreView.SetMode(true);
                resultData.SanmaScoreView.SetMode(true);
                resultData.GradeView.SetMode(true);
                resultData.arrangementCount++;
            }
            else
            {
                resultData.ResultTitleView.SetMode(true);
                resultData.ResultScoreView.SetMode(true);
                resultData.SanmaScoreView.SetMode(true);
                resultData.GradeView.SetMode(true);
            }
            // The counter starts at -90 and moves by 1, so it only holds whole values and each
            // window of width 1 matches exactly one of them. It is incremented before these
            // checks, so the first whistle plays at -88, on the second update, and the second at
            // -68. The result sound plays at 21, 51 and 81, nine updates before the score, level
            // and grade stages begin.
            if (resultData.arrangementCount > -90 + 1.5f && resultData.arrangementCount < -90 + 2.5f) {
                Snd.Ref.PlaySound(Main.SoundNameWhistle1);
            }
            if (resultData.arrangementCount > -70 + 1.5f && resultData.arrangementCount < -70 + 2.5f) {
                Snd.Ref.PlaySound(Main.SoundNameWhistle2);
            }
            if (resultData.arrangementCount > 30 - 9.5f && resultData.arrangementCount < 30 - 8.5f) {
                Snd.Ref.PlaySound(Main.SoundNameResult);
            }
            if (resultData.arrangementCount > 60 - 9.5f && resultData.arrangementCount < 60 - 8.5f) {
                Snd.Ref.PlaySound(Main.SoundNameResult);
            }
            if (resultData.arrangementCount > 90 - 9.5f && resultData.arrangementCount < 90 - 8.5f) {
                Snd.Ref.PlaySound(Main.SoundNameResult);
            }
            // This has no upper bound, so the stampPlayed flag is what keeps the sound to a single
            // play.
            if (resultData.arrangementCount > 150 - 30f && !stampPlayed) {
                // The first value past 120 is 121, which falls in the grade stage, thirty updates
                // before input unlocks.
                Snd.Ref.PlaySound(Main.SoundNameStamp);
                stampPlayed = true;
            }
            
            resultData.ResultTitleView.Update();
            // The level panel shows the strider's Level through the same digit display used for
            // scores. Each SetScore comes before its Update so the value appears in the same
            // update.
            resultData.SanmaScoreView.SetScore(mainData.Strider.Level);
            resultData.SanmaScoreView.Update();
            resultData.ResultScoreView.SetScore(mainData.Strider.Score);
            resultData.ResultScoreView.Update();
            resultData.GradeView.SetScore(mainData.Strider.Score);
            resultData.GradeView.Update();


            // Among the main-scene readouts, score, level and stomach are hidden and best score is
            // shown, so the best-score readout rises from the bottom edge.
            mainData.ScoreView.SetMode(false);
            mainData.LevelView.SetMode(false);
            mainData.BestScoreView.SetMode(true);
			mainData.StomachView.SetMode (false);
            updateMainSceneView();
            #endregion
            
            return false;
        }
        #endregion
    }
}

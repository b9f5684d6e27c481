/*
 * Runs the pause subscene. PauseData collects the run, main and game data from the parent and
 * creates the pause menu. Pause keeps the main scene's HUD in its draw list under the menu while
 * reading touch and pad input. Resuming returns true at once, while returning to the title first
 * darkens over a countdown and then sets the parent and next-subscene flags. Each update also
 * lowers the music and refreshes the views and the menu.
 */
using Sce.PlayStation.Core;
using Rat;

namespace Mivirel.Scene
{
    public class PauseData
    {
        public HUD.PauseMenu PauseMenu;

        GameData gameData;
        public GameData GameData { get { return gameData; } set { gameData = value; } }
        
        MainData mainData;
        public MainData MainData { get { return mainData; } set { mainData = value; } }
        
        MainRunData mainRunData;
        public MainRunData MainRunData { get { return mainRunData; } set { mainRunData = value; } }

        public bool SelectingReturn = false;

        public bool SceneChanging = false;
        public float SceneChangeCount = 0.0f;
        /// <summary>
        /// The constructor walks from MainRunData to MainData to GameData, so each of these must be
        /// set on the parent. The menu is built on the game's main screen.
        /// </summary>
        public PauseData(MainRunData parentData)
        {
            MainRunData = parentData;
            MainData = MainRunData.MainData;
            GameData = MainData.GameData;
            PauseMenu = new HUD.PauseMenu(GameData.MainScreen);
        }
    }

    public class Pause : MainRun
    {
        protected PauseData pauseData;

        public Pause()
        {
        }

        protected override void initializeImpl(object parentData)
        {
            // parentData must be a MainRunData. Any other type makes the as cast yield null, and
            // the PauseData constructor then fails when it reads MainData.
            pauseData = new PauseData(parentData as MainRunData);
            mainRunData = pauseData.MainRunData;
            mainData = mainRunData.MainData;
            gameData = mainData.GameData;
            appData = gameData.AppData;
            appData.LoadMode = false;

            // The draw list keeps the main scene's views, adds the FPS views only when ShowFPS is
            // on, and adds the pause menu last.
            hUDToDraw.Add(mainData.ScoreView);
            hUDToDraw.Add(mainData.LevelView);
            hUDToDraw.Add(mainData.DashView);
            hUDToDraw.Add(mainData.BestScoreView);
            hUDToDraw.Add(mainData.LevelUpView);
            hUDToDraw.Add(mainData.StomachView);
            if (gameData.ShowFPS) hUDToDraw.Add(mainData.GameFPSView);
            if (gameData.ShowFPS) hUDToDraw.Add(mainData.RenderFPSView);
            hUDToDraw.Add(pauseData.PauseMenu);
        }

        protected override bool updateImpl()
        {
            // Input is ignored during the return countdown. The count starts at 30 and drops by 1
            // per update, with darkChange(-0.05) called each time. After 31 such updates it reads
            // -1, and the next update sets the flags.
            if (pauseData.SceneChanging)
            {
                if (pauseData.SceneChangeCount < 0.0f)
                {
                    mainRunData.BackToParent = true;
                    mainData.NextSubscene = MainData.SubsceneType.Title;
                    mainData.BackToParent = true;
                    gameData.NextSubscene = GameData.SubsceneType.Main;
                    return true;
                }

                pauseData.SceneChangeCount--;
                this.darkChange(-0.05f);
            }
            else
            {
                // These touch zones repeat PauseMenu's layout: 230-wide squares centred 160 left
                // of the screen centre for resume and 160 right of it for return. The bounds are
                // strict, so a touch exactly on an edge misses.
                if (touchedX() > gameData.MainScreen.ScreenW * 0.5f - 160.0f - 115.0f && touchedX() < gameData.MainScreen.ScreenW * 0.5f - 160.0f + 115.0f
                    && touchedY() > gameData.MainScreen.ScreenH * 0.5f - 115.0f && touchedY() < gameData.MainScreen.ScreenH * 0.5f + 115.0f)
                {
                    Snd.Ref.PlaySound(Main.SoundNameTouch);

                    // Resuming ends the update here, so the music, view and menu refresh below is
                    // skipped for this update.
                    mainRunData.ButtonTouched = 14;
                    return true;
                }
                else if (touchedX() > gameData.MainScreen.ScreenW * 0.5f + 160.0f - 115.0f && touchedX() < gameData.MainScreen.ScreenW * 0.5f + 160.0f + 115.0f
                    && touchedY() > gameData.MainScreen.ScreenH * 0.5f - 115.0f && touchedY() < gameData.MainScreen.ScreenH * 0.5f + 115.0f)
                {
                    Snd.Ref.PlaySound(Main.SoundNameTouch);

                    pauseData.SceneChanging = true;
                    pauseData.SceneChangeCount = 30.0f;
                }
                // Cross confirms whichever option is highlighted. This check still runs in an
                // update where the return zone was just touched.
                if ((Inpt.Ref.Scan & InputGamePadState.Cross) != 0)
                {
                    if (!pauseData.SelectingReturn)
                    {
                        Snd.Ref.PlaySound(Main.SoundNameTouch);

                        return true;
                    }
                    else
                    {
                        Snd.Ref.PlaySound(Main.SoundNameTouch);

                        pauseData.SceneChanging = true;
                        pauseData.SceneChangeCount = 30.0f;
                    }
                }
                if ((Inpt.Ref.Trig & InputGamePadState.Left) != 0)
                {
                    Snd.Ref.PlaySound(Main.SoundNameTouch);
                    pauseData.SelectingReturn = false;
                }
                if ((Inpt.Ref.Trig & InputGamePadState.Right) != 0)
                {
                    Snd.Ref.PlaySound(Main.SoundNameTouch);
                    pauseData.SelectingReturn = true;
                }
            }

            // The music is set to 0.2 on every pause update.
            gameData.BGMVolume = 0.2f;
            updateBGM();
            
            
            // Calling SetMode(true) every update keeps these views in their shown mode while
            // paused; for StomachView that means sliding up.
            mainData.ScoreView.SetMode(true);
            mainData.LevelView.SetMode(true);
            mainData.BestScoreView.SetMode(true);
            mainData.StomachView.SetMode(true);
            updateMainSceneView();

            // SetSelection comes before Update, so a change of choice resets the wobble before the
            // menu is drawn.
            pauseData.PauseMenu.SetSelection(pauseData.SelectingReturn);
            pauseData.PauseMenu.Update();

            // Returning false keeps the pause subscene running.
            return false;
        }
    }
}

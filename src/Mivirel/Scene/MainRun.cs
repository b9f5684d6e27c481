/*
 * Runs the playing phase of the main scene. Each updateImpl call handles pause input, then
 * animation, camera, the runner's moves, speed and dash, obstacles, progress, score, scenery,
 * music and HUDs, in that order. MainRunData carries the shared MainData and GameData, plus this
 * phase's own StartView, PauseButton and touch-block counter, and it is the object passed to the
 * Pause and Result subscenes. solvePlayerAction turns a released touch or gamepad buttons into
 * moves of mainData.Strider. solveSpeed updates its run speed and dash gauge and opens Result once
 * an exhausted runner has drifted off to the right.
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
    // メインのうち、走っているジョブ
    public class MainRunData
    {
        private GameData parentGameData;
        private MainData parentMainData;

        /// ゲームデータ
        public GameData GameData { get { return parentGameData; } set { parentGameData = value; } }

        /// メインシーティングデータ
        public MainData MainData { get { return parentMainData; } set { parentMainData = value; } }

        /// <summary>
        /// Created here rather than taken from MainData, so each start of the run phase gets a new
        /// StartView at full opacity.
        /// </summary>
        public StartView StartView = null;

        // ポーズボタン
        public PauseButton PauseButton = null;

        /// <summary>
        /// Update steps left during which solvePlayerAction is skipped. The on-screen pause button
        /// sets it to 4.
        /// </summary>
        public float ButtonTouched = 0;

        /// <summary>
        /// When true, updateImpl returns true at once and does no other work.
        /// </summary>
        public bool BackToParent = false;

        public MainRunData(MainData parentData)
        {
            MainData = parentData;
            GameData = MainData.GameData;

            StartView = new StartView(GameData.MainScreen);

            PauseButton = new PauseButton(GameData.MainScreen);
        }
    }



    public class MainRun : Main
    {
        #region 初期化

        protected MainRunData mainRunData = null;

        public MainRun()
        {
            
        }

        protected override void initializeImpl(Object parentData)
        {
            // The as cast gives null for anything that is not a MainData, and then the MainRunData
            // constructor throws when it reads MainData.GameData.
            mainRunData = new MainRunData(parentData as MainData);
            mainData = mainRunData.MainData;
            gameData = mainData.GameData;
            appData = gameData.AppData;

            appData.LoadMode = false;

            

            // 表示HUDを登録
            hUDToDraw.Add(mainData.ScoreView);
            hUDToDraw.Add(mainData.LevelView);
            hUDToDraw.Add(mainData.DashView);
            hUDToDraw.Add(mainData.TouchView);
            hUDToDraw.Add(mainData.BestScoreView);
            hUDToDraw.Add(mainData.LevelUpView);
            hUDToDraw.Add(mainData.StomachView);

            if (gameData.ShowFPS) hUDToDraw.Add(mainData.GameFPSView);
            if (gameData.ShowFPS) hUDToDraw.Add(mainData.RenderFPSView);

            hUDToDraw.Add(mainRunData.PauseButton);


            hUDToDraw.Add(mainRunData.StartView);

        }
        #endregion 初期化

        #region 更新

        /// <summary>
        /// 更新します。
        /// </summary>
        protected override bool updateImpl()
        {
            if (mainRunData.BackToParent)
            {
                return true;
            }

            // ポーズボタン
            if (touchedX() > 0 && touchedX() < 60 && touchedY() > 0 && touchedY() < 60)
            {
                // Reached when a touch falls inside the 60 by 60 square at the top-left corner,
                // with both coordinates strictly between 0 and 60.
                Snd.Ref.PlaySound(SoundNameTouch);
                SubScene = new Pause();
                SubScene.Initialize(mainRunData);
                // Together with the decrement below in the same call, the counter reads 3, 2, 1
                // and then 0 over four calls. So solvePlayerAction is skipped for this call and
                // the next three.
                mainRunData.ButtonTouched = 4;
            }

            // スタートボタンか十字ボタンの上ボタンでもポーズ
            if ((Inpt.Ref.Scan & InputGamePadState.Start) != 0)
            {
                // The Start button also opens Pause, but it leaves ButtonTouched as it is, so
                // player actions are not blocked.
                Snd.Ref.PlaySound(SoundNameTouch);
                SubScene = new Pause();
                SubScene.Initialize(mainRunData);
            }

            bool touchPauseBlock = false;

            if (mainRunData.ButtonTouched > 0)
            {
                mainRunData.ButtonTouched--;
                touchPauseBlock = true;
            }

            solveAnimation();


            // カメラ操作
            solveCamera();


            // プレイヤー操作（タッチフローｎは）
            if (!touchPauseBlock)
            {
                solvePlayerAction();
            }


            // ダッシュとスピード上昇の操作
            solveSpeed();

             
            // 築物と進行状況と障害物
            checkObstacles();
            progressRunning(true);


            // スコア算出
            solveScore();


            // 地面、お空、雨とか
            solveEffects(mainData.Strider.GetActualSpeed());
            solveBuildings(mainData.Strider.GetActualSpeed(), true);

            // BGMヴォリューム計算
            gameData.BGMVolume = 1;
            // The volume is reset to 1 on every call before this check, so 0.7 applies only while
            // PlayingBGM equals 2.
            if (gameData.PlayingBGM == 2) gameData.BGMVolume = 0.7f;

            updateBGM();

            // 表示HUD設定
            
            mainData.ScoreView.SetMode(true);
            mainData.LevelView.SetMode(true);
            mainData.BestScoreView.SetMode(true);
            mainData.StomachView.SetMode(true);

            updateMainSceneView();

            // StartView advances once per call here, and its fade-out takes about 20 calls from
            // the start of the phase.
            mainRunData.StartView.Update();
            mainRunData.PauseButton.Update();


            // False on every call except the BackToParent case at the top.
            return false;
        }
        #endregion 更新

        #region 状態方程式
        protected void solvePlayerAction()
        {
            float tX, tY;
            // Only a release position is read, so a touch command is made when the finger lifts,
            // and only if the release lies strictly inside the screen.
            bool touchReleased = touchReleasedPos(out tX, out tY);

            if (touchReleased && tX > 0 && tX < gameData.MainScreen.ScreenW && tY > 0 && tY < gameData.MainScreen.ScreenH)
            {
                float ddx, ddy;
                mainScreenToWorld(out ddx, out ddy, (int)tX, (int)tY);

                mainData.Strider.commandPosX = ddx;
                mainData.Strider.commandPosY = ddy;

                {
                    // Whichever world distance from the runner is larger, horizontal or vertical,
                    // picks the axis; a tie goes horizontal. Example with the runner at (100, 50):
                    // a release mapped to (120, 200) is vertical (20 < 150) and higher than 40, so
                    // it is a Jump. One mapped to (300, 60) is horizontal (200 > 10) and to the
                    // right, so it is Right.
                    if (Math.Abs(ddx - mainData.Strider.Pos.X) < Math.Abs(ddy - mainData.Strider.Pos.Y))
                    {
                        //前後においてる
                        if (ddy > mainData.Strider.Pos.Y - 10)
                        {
                            // ジャンプコマンド
                            mainData.Strider.Command = Strider.CommandType.Jump;
                            mainData.TouchView.SetCommand(mainData.Strider.Command);
                        }
                        else
                        {
                            // 下降コマンド
                            mainData.Strider.Command = Strider.CommandType.Down;
                            mainData.TouchView.SetCommand(mainData.Strider.Command);
                        }
                    }
                    else
                    {
                        // 左右においてる
                        if (ddx > mainData.Strider.Pos.X)
                        {
                            //move　fron
                            mainData.Strider.Command = Strider.CommandType.Right;
                            mainData.TouchView.SetCommand(mainData.Strider.Command);
                        }
                        else
                        {
                            //move back
                            mainData.Strider.Command = Strider.CommandType.Left;
                            mainData.TouchView.SetCommand(mainData.Strider.Command);
                        }
                    }
                }
            }

            bool left = false;
            bool right = false;
            bool jump = false;
            bool down = false;

            // A command carries over between calls. Left and Right last until the runner is within
            // 10 units of commandPosX, and Down is used up below. Jump waits until the runner is
            // on the ground, so a Jump tapped in mid-air fires on landing.
            if (mainData.Strider.Command != Strider.CommandType.None)
            {
                mainData.TouchView.SetMode(false);

                // TouchView is placed at the command point, converted back into screen
                // coordinates.
                worldToMainScreen(out mainData.TouchView.Pos.X, out mainData.TouchView.Pos.Y, mainData.Strider.commandPosX, mainData.Strider.commandPosY);

                if (mainData.Strider.Command == Strider.CommandType.Left)
                {
                    if (Math.Abs(mainData.Strider.Pos.X - mainData.Strider.commandPosX) < 10)
                    {
                        mainData.Strider.Command = Strider.CommandType.None;
                    }
                    else
                    {
                        left = true;
                    }
                }
                else if (mainData.Strider.Command == Strider.CommandType.Right)
                {
                    if (Math.Abs(mainData.Strider.Pos.X - mainData.Strider.commandPosX) < 10)
                    {
                        mainData.Strider.Command = Strider.CommandType.None;
                    }
                    else
                    {
                        right = true;
                    }
                }
                else if (mainData.Strider.Command == Strider.CommandType.Jump)
                {
                    jump = true;
                }
                else
                {
                    down = true;
                }
            }
            else
            {
                mainData.TouchView.SetMode(true);
            }

            // 左か
            if ((Inpt.Ref.Scan & InputGamePadState.Left) != 0)
            {
                mainData.Strider.Command = Strider.CommandType.None;
                left = true;
            }

            // 右か
            if ((Inpt.Ref.Scan & InputGamePadState.Right) != 0)
            {
                mainData.Strider.Command = Strider.CommandType.None;
                right = true;
            }

            // ジャンプか
            if ((Inpt.Ref.Trig & InputGamePadState.Cross) != 0)
            {
                mainData.Strider.Command = Strider.CommandType.None;
                jump = true;
            }

            // ダウンか
            if ((Inpt.Ref.Trig & InputGamePadState.Down) != 0)
            {
                mainData.Strider.Command = Strider.CommandType.None;
                down = true;
            }

            if (left)
            {
                // Moving left needs the runner to be right of the camera's Left edge and RunSpeed
                // above 0. At 0 or below, the command is dropped without moving.
                if (mainData.Strider.Pos.X > mainData.MainCamera.Left)
                {
                    if (mainData.Strider.RunSpeed > 0)
                    {
                        mainData.Strider.Pos += new Vector3(-1 * Strider.MoveSpeedForward, 0.0f, 0.0f);

                        if (Math.Abs(mainData.Strider.Pos.X - mainData.Strider.commandPosX) < 10)
                        {
                            mainData.Strider.Command = Strider.CommandType.None;
                        }
                    }
                    else
                    {
                        mainData.Strider.Command = Strider.CommandType.None;
                    }
                }
            }

            if (right)
            {
                // Moving right is allowed while the runner is left of the camera's Right edge.
                // Once RunSpeed is 0 or below, MoveSpeedBackExhausted is used in place of
                // MoveSpeedBack.
                if (mainData.Strider.Pos.X < mainData.MainCamera.Right)
                {
                    if (mainData.Strider.RunSpeed > 0)
                    {
                        mainData.Strider.Pos += new Vector3(Strider.MoveSpeedBack, 0.0f, 0.0f);
                    }
                    else
                    {
                        mainData.Strider.Pos += new Vector3(Strider.MoveSpeedBackExhausted, 0.0f, 0.0f);
                    }

                    if (Math.Abs(mainData.Strider.Pos.X - mainData.Strider.commandPosX) < 10)
                    {
                        mainData.Strider.Command = Strider.CommandType.None;
                    }
                }
            }

            if (jump)
            {
                if (mainData.Strider.OnGround)
                {
                    mainData.Strider.Veloc.Y = Strider.InitialVelocJump;
                    mainData.Strider.OnGround = false;
                    mainData.Strider.Command = Strider.CommandType.None;
                }
            }

            if (down)
            {
                // Down sets JumpOut to 10 whether or not the runner is on the ground.
                mainData.Strider.JumpOut = 10;
                mainData.Strider.Command = Strider.CommandType.None;
            }
        }

        protected void solveSpeed()
        {


            // ゲージの表示位置
            // The gauge point 30 right and 220 above the runner goes from world to clip space,
            // then to screen pixels.
            Vector3 p = mainData.Strider.Pos + new Vector3(30, 220, 0);
            Vector3 p1 = mainData.MainCamera.GetViewProjectionMatrix().TransformPoint(p);
            Vector3 answer = gameData.MainScreen.ScreenProjectMatrixInv.TransformPoint(p1);

            // Past ScreenW - 50 the gauge X is set to ScreenW - 20, and below a Y of 50 its Y is
            // set to 20. Otherwise the gauge follows the runner.
            if (answer.X > gameData.MainScreen.ScreenW - 50) answer.X = gameData.MainScreen.ScreenW - 20;
            if (answer.Y < 50) answer.Y = 20;
            mainData.DashView.Pos.X = answer.X;
            mainData.DashView.Pos.Y = answer.Y;

            if (mainData.Strider.DashTime > 0)
            {
                // During a dash, DashTime changes by GetDashTimeChangePerFrame on every call. The
                // call that brings it to 0 or below sets RunSpeed to SpeedOnDashEnds. This method
                // does not change RunSpeed in any other way during a dash.
                mainData.Strider.SetDashTime(mainData.Strider.DashTime + mainData.Strider.GetDashTimeChangePerFrame());

                mainData.DashView.SetRatio(mainData.Strider.DashTime / Strider.MaxDashCount);
                mainData.DashView.SetMode(false);
                if (mainData.Strider.DashTime <= 0)
                {   // 走破状態になった
                    mainData.Strider.SetRunSpeed(Strider.SpeedOnDashEnds);
                }
            }
            else
            {
                mainData.DashView.SetMode(true);
                if (mainData.Strider.RunSpeed >= Strider.MaxSpeed)
                {
                    // Reaching MaxSpeed starts a dash at MaxDashCount with its sound. The Boosted
                    // and speed step below still runs in that same call.
                    mainData.Strider.SetDashTime(Strider.MaxDashCount);
                    Snd.Ref.PlaySound(Strider.SoundNameDash);
                }
                
                // While Boosted is above 0 it only counts down and the speed stays where it is.
                // The per-frame speed change starts again once Boosted reaches 0.
                if (mainData.Strider.Boosted > 0)
                {
                    mainData.Strider.Boosted--;
                }
                else
                {
                    mainData.Strider.SetRunSpeed(mainData.Strider.RunSpeed + mainData.Strider.GetSpeedChangePerFrame());
                }
            }

            if (mainData.Strider.RunSpeed <= 0)
            {
                // At a RunSpeed of 0 or below, the runner drifts by ExhaustPosXChange on every
                // call. Once it passes RightLimit + 200, the Result subscene is opened with this
                // phase's data.
                mainData.Strider.Pos = mainData.Strider.Pos + new Vector3(Strider.ExhaustPosXChange, 0, 0);
                if (mainData.Strider.Pos.X > MainCamera.RightLimit + 200)
                {
                    SubScene = new Result();
                    SubScene.Initialize(mainRunData);
                }
            }


            if (mainData.Strider.Pos.X < mainData.MainCamera.Left + 100)
            {
                // A runner closer than 100 to the camera's Left edge is pushed 6 to the right on
                // each call.
                mainData.Strider.Pos += new Vector3(6, 0.0f, 0.0f);
            }

        }
        #endregion 状態方程式


    }
}

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Xunit;
using Mivirel;
using Mivirel.Scene;
using Sce.PlayStation.Core;

namespace Mivirel.Tests
{
    public class JobTests
    {
        [Fact]
        public void StartRunsUntilThePlayerClosesTheGame()
        {
            // The built game runs as its own process. One line goes to standard input, which is
            // then closed, and the game must exit with code 0 within 60 seconds.
            ProcessStartInfo start = new ProcessStartInfo("dotnet", typeof(AppMain).Assembly.Location);
            start.RedirectStandardInput = true;
            start.RedirectStandardOutput = true;
            Process game = Process.Start(start);
            game.StandardInput.WriteLine("90");
            game.StandardInput.Close();
            string printed = game.StandardOutput.ReadToEnd();
            Assert.True(game.WaitForExit(60000));
            Assert.Equal(0, game.ExitCode);
            // Sounds are printed as text lines, and the first line is the title music.
            Assert.StartsWith("bgm /Application/Data/Sound/harunopayapaya.mp3", printed);

            // When the game asks to end, the update loop returns and so does the render loop.
            new Play();
            // appData is a private static field and is reached by reflection. With EndApp set,
            // UpdateSceneMain returns instead of looping.
            AppData app = (AppData)typeof(AppMain).GetField("appData", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
            app.EndApp = true;
            AppMain.UpdateSceneMain();
            // The render thread is a background thread, so a loop that never ends cannot keep the
            // test process alive; Join allows 5 seconds.
            System.Threading.Thread render = new System.Threading.Thread(AppMain.RenderMain);
            render.IsBackground = true;
            render.Start();
            Assert.True(render.Join(5000));
        }

        /// <summary>
        /// This is the sound printed when a confirm or a touch is taken.
        /// </summary>
        const string Touch = "sound /Application/Data/Sound/cartoon_anime_cute_poke-004_16bit.wav";

        [Fact]
        public void LoadingReadsTheDefinitionsRegistersTheSpritesAndOpensTheTitle()
        {
            Play play = new Play();
            play.Frames(2, "Down");
            Assert.Contains("bgm /Application/Data/Sound/harunopayapaya.mp3", play.Printed());
            play.Frames(150, "Down");
            // More than 60 models are queued by then, and all of them have loaded.
            Assert.True(Rndr.Ref.GetModelLoadCountMax() > 60);
            Assert.Equal(Rndr.Ref.GetModelLoadCountMax(), Rndr.Ref.GetModelLoadCount());
            GameData data = play.Main.GameData;
            Assert.True(data.ShowFPS);
            Assert.NotEmpty(data.Animations.Animations);
            Assert.NotEmpty(data.ObstacleDefs.Defs);
            Assert.Contains("Sanma", data.ObjectDef.Defs.Keys);

            // Down let go while loading turns the counters off.
            play = new Play();
            play.Frames(150);
            Assert.False(play.Main.GameData.ShowFPS);
        }

        [Fact]
        public void TitleStartsTheGameOnCrossOrATouch()
        {
            // The touch at 480, 272 is the centre of the 960x544 screen.
            foreach (string start in new string[] { "Cross", "touch 480 272" })
            {
                Play play = new Play();
                // These frames get through loading to the title.
                play.Frames(200);
                play.Printed();
                play.Frames(1, start);
                Assert.Contains(Touch, play.Printed());
                play.Frames(40);
                Assert.Equal(MainData.SubsceneType.Start, play.Main.NextSubscene);
            }
        }

        [Fact]
        public void GetReadyJumpsTheRunnerInAndRunsAfter120Frames()
        {
            Play play = new Play();
            play.Frames(200);
            play.Frames(1, "Cross");
            play.Frames(34);
            // The two checks bracket the switch to Run: still Start 135 frames after Cross, and
            // Run by 165.
            Assert.Equal(MainData.SubsceneType.Start, play.Main.NextSubscene);
            Assert.True(play.Main.Strider.Veloc.Y > 0);
            play.Frames(100);
            Assert.Equal(MainData.SubsceneType.Start, play.Main.NextSubscene);
            play.Frames(30);
            Assert.Equal(MainData.SubsceneType.Run, play.Main.NextSubscene);
        }

        [Fact]
        public void PauseStopsTheRunAndResumesOrFadesBackToTheTitle()
        {
            // Both lists have four steps: pause, resume, a move or an empty frame, then quit. An
            // empty string is a frame with no input.
            foreach (string[] keys in new string[][] {
                new string[] { "Start", "Cross", "Right", "Cross" },
                new string[] { "touch 30 30", "touch 320 272", "", "touch 640 272" } })
            {
                Play play = new Play();
                play.ToRun();
                MainData run = play.Main;
                play.Printed();
                play.Frames(1, keys[0]);
                play.Frames(2);
                Assert.Contains(Touch, play.Printed());
                Vector3 pos = run.Strider.Pos;
                int score = run.Strider.Score;
                play.Frames(30);
                // The music is turned down to 0.2 while paused and goes back above 0.5 after
                // resuming.
                Assert.Equal(0.2f, run.GameData.BGMVolume);
                // Neither position nor score changes while paused.
                Assert.Equal(pos, run.Strider.Pos);
                Assert.Equal(score, run.Strider.Score);

                play.Frames(1, keys[1]);
                play.Frames(30);
                Assert.Contains(Touch, play.Printed());
                Assert.True(run.GameData.BGMVolume > 0.5f);
                Assert.True(run.Strider.Score > score);

                play.Frames(1, keys[0]);
                play.Frames(2);
                play.Frames(1, keys[2]);
                play.Frames(1, keys[3]);
                play.Frames(40);
                // Quitting hands back to the parent, and a new MainData comes up aimed at the
                // title.
                Assert.True(run.BackToParent);
                Assert.NotSame(run, play.Main);
                Assert.Equal(MainData.SubsceneType.Title, play.Main.NextSubscene);
            }
        }

        [Fact]
        public void RunnerMovesJumpsDropsAndFollowsTouchCommands()
        {
            Play play = new Play();
            play.ToRun();
            Strider runner = play.Main.Strider;
            // The runner must be on the ground before the sideways move is measured.
            Assert.True(play.Until(() => runner.OnGround, 100));
            float x = runner.Pos.X;
            play.Frames(4, "Right");
            // Left for the same 4 frames undoes Right exactly.
            Assert.Equal(x + 4 * Strider.MoveSpeedBack, runner.Pos.X, 3);
            play.Frames(4, "Left");
            Assert.Equal(x, runner.Pos.X, 3);

            play.Frames(1, "Cross");
            Assert.False(runner.OnGround);
            Assert.Equal(Strider.InitialVelocJump + Strider.GravityAcceleration, runner.Veloc.Y);
            play.Frames(1);
            play.Frames(1, "Cross");
            // The second Cross in the air does not jump again. Three frames of gravity after the
            // jump give InitialVelocJump + 3 * GravityAcceleration.
            Assert.Equal(Strider.InitialVelocJump + 3 * Strider.GravityAcceleration, runner.Veloc.Y);

            // A jump touched in the air waits for the landing.
            play.Frames(1, play.TouchAt(runner.Pos + new Vector3(0, 300, 0)));
            play.Frames(1);
            Assert.Equal(Strider.CommandType.Jump, runner.Command);
            Assert.True(play.Until(() => runner.OnGround, 100));
            Assert.Equal(Strider.CommandType.Jump, runner.Command);
            play.Frames(1);
            Assert.Equal(Strider.CommandType.None, runner.Command);
            Assert.True(runner.Veloc.Y > 0);
            Assert.True(play.Until(() => runner.OnGround, 100));

            play.Frames(1, play.TouchAt(runner.Pos + new Vector3(300, 0, 0)));
            play.Frames(1);
            Assert.Equal(Strider.CommandType.Right, runner.Command);
            // Down clears the pending Right command and sets JumpOut.
            play.Frames(1, "Down");
            Assert.Equal(Strider.CommandType.None, runner.Command);
            Assert.Equal(9, runner.JumpOut);

            // A release off the screen sets no command.
            play.Frames(1, "touch 0 300");
            play.Frames(1);
            Assert.Equal(Strider.CommandType.None, runner.Command);
        }

        [Fact]
        public void RunLaysRooftopsSpawnsFishAndObstaclesAndRaisesSpeedScoreAndLevel()
        {
            Play play = new Play();
            play.ToRun();
            MainData run = play.Main;
            bool onRoof = false, sparks = false, zoomedOut = false;
            float topSpeed = 0;
            // Obstacles come from a building's own list or from Obstacles.txt for its line.
            HashSet<bool> fromLine = new HashSet<bool>();
            // Indexed by SlotSize: 0 is S, 1 is M, 2 is L.
            float[] lengths = { 1000, 2000, 3000 };
            // This gives 60 rounds of one Cross and 39 idle frames, 2400 frames in all.
            for (int i = 0; i < 60; i++)
            {
                play.Frames(1, "Cross");
                for (int f = 0; f < 39; f++)
                {
                    play.Frames(1);
                    onRoof |= run.Strider.OnGround && run.Strider.Pos.Y > 250;
                    sparks |= run.Effects.Count > 0;
                    // The view counts as zoomed out only when it is over 100 taller than
                    // MainCamera.Height.
                    zoomedOut |= run.MainCamera.Top - run.MainCamera.Bottom > MainCamera.Height + 100;
                    topSpeed = Math.Max(topSpeed, run.Strider.RunSpeed);
                    // Each slot's rooftop ends where the one laid before it begins: S 1000, M 2000, L 3000.
                    for (int b = 1; b < run.Buildings.Count; b++)
                    {
                        Building laid = run.Buildings[b];
                        Assert.Equal(lengths[laid.BuildDefRef.SlotSize], run.Buildings[b - 1].Pos.X - laid.Pos.X, 0.5f);
                    }
                    foreach (Obstacle o in run.Obstacles) { fromLine.Add(run.GameData.ObstacleDefs.Defs.ContainsValue(o.ObstDefRef)); }
                }
            }
            string printed = play.Printed();
            Assert.True(onRoof);
            Assert.True(sparks);
            Assert.True(zoomedOut);
            // Two distinct values mean obstacles came from both sources.
            Assert.Equal(2, fromLine.Count);
            // Speed is clamped, so the peak equals MaxSpeed exactly.
            Assert.Equal(Strider.MaxSpeed, topSpeed);
            Assert.Contains("sound /Application/Data/Sound/push13_b_16bit.wav", printed);
            Assert.Contains("sound /Application/Data/Sound/voice015_16bit.wav", printed);
            Assert.Contains("sound /Application/Data/Sound/power27_16bit.wav", printed);
            Assert.Contains("sound /Application/Data/Sound/impact_ricochet_metal_tone-001_16bit.wav", printed);
            Assert.Contains("bgm /Application/Data/Sound/luck.mp3", printed);
            Assert.True(run.Strider.Level >= 4);
            Assert.True(run.Strider.Score > 500);
        }

        const string Save = "/Documents/SaveData.dat";

        [Fact]
        public void ExhaustedRunEndsInTheResultWhichSavesANewBestAndReturnsToTheTitle()
        {
            // With no save file, any score is a new best.
            File.Delete(Save);
            Play play = new Play();
            play.ToRun();
            MainData run = play.Main;
            play.Printed();
            // The whistle00 sound marks the end of the run; up to 6000 frames are allowed.
            Assert.True(play.Until(() => play.Out.ToString().Contains("whistle00"), 6000));
            Assert.Equal(0f, run.Strider.RunSpeed);
            // The best score is saved as UTF-16 digit text.
            Assert.Equal(run.Strider.Score.ToString(), System.Text.Encoding.Unicode.GetString(File.ReadAllBytes(Save)));

            // Cross is taken only once the panels are all out.
            play.Frames(200, "Cross");
            Assert.DoesNotContain(Touch, play.Out.ToString());
            play.Frames(40);
            play.Frames(1, "Cross");
            string printed = play.Printed();
            Assert.Contains("whistle02", printed);
            // The split gives one more piece than there are matches, so voice008 sounded three
            // times.
            Assert.Equal(3, printed.Split("voice008").Length - 1);
            Assert.Contains("hit29", printed);
            Assert.Contains(Touch, printed);
            play.Frames(40);
            Assert.NotSame(run, play.Main);
            Assert.Equal(run.Strider.Score, play.Main.SaveData.BestScore);
        }

        [Fact]
        public void GradeFollowsTheScoreThresholds()
        {
            Play play = new Play();
            // The thresholds are A from 10000, B from 6000 to 9999, C from 3000 to 5999, and D
            // below 3000.
            int[] scores = { 10000, 9999, 6000, 3000, 2999 };
            string[] grades = { "GradeBackA", "GradeBackB", "GradeBackB", "GradeBackC", "GradeBackD" };
            for (int i = 0; i < scores.Length; i++)
            {
                Mivirel.HUD.GradeView grade = new Mivirel.HUD.GradeView(Rndr.Screen);
                grade.SetMode(true);
                grade.SetScore(scores[i]);
                grade.Update();
                Rat.RequestGroup group = new Rat.RequestGroup();
                grade.AddModelRequest(group);
                Assert.Equal(grades[i], group.ModelRequest[0].ModelName);
            }
        }

        [Fact]
        public void TitleReadsTheBestScoreEachTimeTheGameReturnsToIt()
        {
            File.WriteAllBytes(Save, System.Text.Encoding.Unicode.GetBytes("4321"));
            Play play = new Play();
            play.ToRun();
            Assert.Equal(4321, play.Main.SaveData.BestScore);

            // Text that is not a number reads as 0 the next time the title loads the save.
            File.WriteAllText(Save, "not a score");
            play.Frames(1, "Start");
            play.Frames(1, "Right");
            play.Frames(1, "Cross");
            play.Frames(40);
            Assert.Equal(MainData.SubsceneType.Title, play.Main.NextSubscene);
            Assert.Equal(0, play.Main.SaveData.BestScore);
            File.Delete(Save);
        }
    }
}

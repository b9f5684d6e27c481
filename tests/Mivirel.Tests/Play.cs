using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Mivirel;
using Mivirel.Scene;
using Sce.PlayStation.Core;

// The game keeps its renderer, audio and input in statics, so the tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Mivirel.Tests
{
    /// <summary>
    /// Drives the game as AppMain joins it, one frame of stand-in pad and touch input at a time,
    /// and keeps what it prints.
    /// </summary>
    public class Play
    {
        public StringWriter Out = new StringWriter();

        public Play()
        {
            Console.SetOut(Out);
            AppMain.Initialize();
        }

        /// <summary>Runs one frame per line, each line read by the stand-in pad.</summary>
        public void Frames(int count, string line = "")
        {
            for (int i = 0; i < count; i++)
            {
                Console.SetIn(new StringReader(line + "\n"));
                AppMain.UpdateScene();
                AppMain.RequestToDraw();
                Rndr.Ref.UpdateLoad();
                bool rendered;
                Rndr.Ref.Render(out rendered);
            }
        }

        /// <summary>Sounds and music played since the last call.</summary>
        public string Printed()
        {
            string s = Out.ToString();
            Out.GetStringBuilder().Clear();
            return s;
        }

        /// <summary>Runs frames with the line until the condition holds, at most max frames.</summary>
        public bool Until(Func<bool> condition, int max, string line = "")
        {
            for (int i = 0; i < max && !condition(); i++) { Frames(1, line); }
            return condition();
        }

        /// <summary>The screen pixel, as touched, where a world point shows.</summary>
        public string TouchAt(Vector3 world)
        {
            Vector3 p = Main.MainCamera.GetViewProjectionMatrix().TransformPoint(world);
            p = Main.GameData.MainScreen.ScreenProjectMatrixInv.TransformPoint(p);
            return "touch " + (int)p.X + " " + (int)p.Y;
        }

        /// <summary>Loads, waits on the title and starts a run with Cross.</summary>
        public void ToRun()
        {
            Frames(400);
            Frames(1, "Cross");
            Frames(160);
        }

        /// <summary>The data the title, start and run scenes share, found under AppMain's game.</summary>
        public MainData Main
        {
            get
            {
                object scene = typeof(AppMain).GetField("game", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                FieldInfo sub = typeof(Rat.Scene).GetField("subScene", BindingFlags.NonPublic | BindingFlags.Instance);
                scene = sub.GetValue(scene);
                return (MainData)typeof(Main).GetField("mainData", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(scene);
            }
        }
    }
}

// Stand-in for the handheld platform's pad and touch screen, written from this project's callers.
// The devices are scripted on standard input: GamePad.GetData reads one line a frame. A line
// holds the names of the buttons held that frame, optionally "touch X Y" for a finger at screen
// pixel X,Y (960x544, origin top left), optionally led by a count that repeats the line for that
// many frames; an empty line is a frame with nothing held. Touch.GetData gives that frame's
// finger. At the end of input nothing is held any more, and SystemEvents.CheckEvents closes the
// program.
using System;
using System.Collections.Generic;

namespace Sce.PlayStation.Core.Input
{
    [Flags]
    public enum GamePadButtons
    {
        Left = 1, Up = 2, Right = 4, Down = 8, Square = 16, Triangle = 32, Circle = 64,
        Cross = 128, Start = 256, Select = 512, L = 1024, R = 2048,
    }

    public struct GamePadData
    {
        public GamePadButtons Buttons;
        public GamePadButtons ButtonsDown;
        public float AnalogLeftX, AnalogLeftY, AnalogRightX, AnalogRightY;
    }

    public static class GamePad
    {
        internal static bool InputEnded = false;
        static int repeat = 0;
        static GamePadButtons buttons = 0;
        static bool touching = false;
        static float x = 0, y = 0;
        static GamePadButtons held = 0;

        /// <summary>One frame: reads the next line of standard input.</summary>
        public static GamePadData GetData(int port)
        {
            if (repeat <= 0)
            {
                string line = Console.In.ReadLine();
                if (line == null) { InputEnded = true; }
                string[] tokens = (line ?? "").Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                int first = (tokens.Length > 0 && int.TryParse(tokens[0], out repeat)) ? 1 : 0;
                if (first == 0) { repeat = 1; }
                buttons = 0;
                touching = false;
                for (int i = first; i < tokens.Length; i++)
                {
                    if (tokens[i] == "touch" && i + 2 < tokens.Length)
                    {
                        touching = true;
                        x = float.Parse(tokens[i + 1], System.Globalization.CultureInfo.InvariantCulture);
                        y = float.Parse(tokens[i + 2], System.Globalization.CultureInfo.InvariantCulture);
                        i += 2;
                    }
                    else
                    {
                        buttons |= (GamePadButtons)Enum.Parse(typeof(GamePadButtons), tokens[i]);
                    }
                }
            }
            repeat--;

            Touch.NextFrame(touching, x / 960f - 0.5f, y / 544f - 0.5f);

            GamePadData data = new GamePadData();
            data.Buttons = buttons;
            data.ButtonsDown = buttons & ~held;
            held = buttons;
            return data;
        }
    }

    public enum TouchStatus { None, Down, Up, Move }

    public class TouchData
    {
        public TouchStatus Status;
        public float X;
        public float Y;
    }

    public static class Touch
    {
        static TouchData finger = null;

        internal static void NextFrame(bool touching, float x, float y)
        {
            if (touching)
            {
                TouchStatus status = (finger == null || finger.Status == TouchStatus.Up) ? TouchStatus.Down : TouchStatus.Move;
                finger = new TouchData();
                finger.Status = status;
                finger.X = x;
                finger.Y = y;
            }
            else if (finger != null && finger.Status != TouchStatus.Up)
            {
                TouchData up = new TouchData();
                up.Status = TouchStatus.Up;
                up.X = finger.X;
                up.Y = finger.Y;
                finger = up;
            }
            else
            {
                finger = null;
            }
        }

        /// <summary>The finger of the frame the pad read last, if any.</summary>
        public static List<TouchData> GetData(int deviceIndex)
        {
            List<TouchData> list = new List<TouchData>();
            if (finger != null) { list.Add(finger); }
            return list;
        }
    }
}

// Stand-in for the handheld platform's system events, written from this project's callers.
// The player closes the game by ending the input the stand-in pad reads.
namespace Sce.PlayStation.Core.Environment
{
    public static class SystemEvents
    {
        /// <summary>Ends the program with exit code 0 once the pad has read the end of input.</summary>
        public static void CheckEvents()
        {
            if (Sce.PlayStation.Core.Input.GamePad.InputEnded) { System.Environment.Exit(0); }
        }
    }
}

// Only imported by the project; nothing in it is called. A namespace exists only with a type in it.
namespace Sce.PlayStation.Core.Imaging
{
    static class Placeholder {}
}

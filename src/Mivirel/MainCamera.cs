/*
 * Sets up a YaneCamera for the main layer. LeftLimit −1440 is the fully zoomed-out left edge: 480
 * − 1088×960/544.
 */
namespace Mivirel
{
    public class MainCamera : YaneCamera
    {
        public static int RightLimit = 480;
        public static int LeftLimit = -1440;
        public static int TopLimit = 1088;
        public static int BottomLimit = 0;
        public static int Width = 960;
        public static int Height = 544;

    	public MainCamera() : 
			base(RightLimit, LeftLimit, TopLimit, BottomLimit, Width, Height) 
		{
        }
    }
}

/*
 * Sets up a YaneCamera for the background layer. LeftLimit −960 is the fully zoomed-out left edge:
 * 480 − 816×960/544.
 */
using Sce.PlayStation.Core;

namespace Mivirel
{
    public class BGCamera : YaneCamera
    {
        public static int RightLimit = 480;
        public static int LeftLimit = -960;
        public static int TopLimit = 816;
        public static int BottomLimit = 0;
        public static int Width = 960;
        public static int Height = 544;

    	public BGCamera() : 
			base(RightLimit, LeftLimit, TopLimit, BottomLimit, Width, Height) 
		{
        }
    }
}

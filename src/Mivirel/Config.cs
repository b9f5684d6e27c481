/*
 * Static settings read at startup and by the update loop: tick rate, renderer size, and whether
 * the main buffer takes the device size.
 */
using Sce.PlayStation.Core;

namespace Mivirel {
    public static class Config{
        public static     int     FPS = 60;
        public static    bool     UseDeviceSizeForMainBuff = false;
        public static     int     MainBuffSizeW  = 960;
        public static     int     MainBuffSizeH  = 544;
        public static    int     ScreenWidth = 1200;
        public static    int     ScreenHeight  = 900;
    }
}

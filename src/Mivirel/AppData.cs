/*
 * Holds app-wide state that Game receives as its parent data: frame timing samples, FPS figures
 * and flags such as LoadMode, which Game.initializeImpl sets to false when the game scene starts.
 */
using System.Collections.Generic;

namespace Mivirel
{
    public class AppData
    {
        public System.Collections.Generic.List<long> TimeList = new System.Collections.Generic.List<long>(); //新しい時間を左から順に入れて古い値が右にシフトするようにする。
        public bool   LoadMode = false;

        //FPS
        public long   Time0;
        public long   Time1;
        public bool   ValidFPS = true;
        public bool   WorstFPS = false;
        public bool   EndApp = false;
        public float  GameFPS = 0.0f;
        public float  RenderFPS = 0.0f;

        public AppData()
        {
            Time0 = 0;
            Time1 = 0;
        }
    }
}

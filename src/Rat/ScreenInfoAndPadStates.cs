/*
 * Screen size data and gamepad enums. InputGamePadState values are single bits, so a set of
 * buttons is their OR. ButtonState grades one button as free, held or just pressed.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Environment;


namespace Rat {
    /// <summary>
    /// 画面情報構造体
    /// </summary>
    public struct ScreenInfo {
        public int    Width;
        public int    Height;
        public float  AspectRatio;
    }

    /// <summary>ボタンの種類</summary>
    public enum InputGamePadState {
        /// <summary>
        /// Each power of two from 1 to 8192 is one bit; for example Left|Up is 3.
        /// </summary>
        Left      = 1,
        Up        = 2,
        Right     = 4,
        Down      = 8,
        Square    = 16,
        Triangle  = 32,
        Circle    = 64,
        Cross     = 128,
        Start     = 256,
        Select    = 512,
        L         = 1024,
        R         = 2048,
        AnalogLeft     = 4096,
        AnalogRight    = 8192,
    }
    /// <summary>ボタン状態</summary>
    public enum ButtonState {
        Free=0,      // 離れている
        Scan=1,      // 押されつづけている
        Trig=2       // ちょうど今押された
    }
}

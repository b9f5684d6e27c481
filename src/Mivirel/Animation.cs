using System.Collections.Generic;

namespace Mivirel
{
    /// <summary>
    /// 各ポーズ(アニメーションの1コマ)を定義
    /// </summary>
    public class KeyFrame
    {

        // アニメーションのキーとなるコマ。

        /// <summary>
        /// このポーズになるパーツ名。
        /// </summary>
        public string PartID;

        /// <summary>
        /// IntervalMsec 経過後に、次KeyFrame に移行開始する.
        /// </summary>
        public int Time;

    }

    /// <summary>
    /// アニメーションクラス
    /// </summary>
    public class Animation
    {
        /// <summary>
        /// アニメーションのIDとなるアニメーション名。
        /// </summary>
        public string Name;

        /// <summary>
        /// Index of the key frame to jump back to after the last one.
        /// </summary>
        public int RestartIndex = 0;

        /// <summary>
        /// 各ポーズ
        /// </summary>
        public List<KeyFrame> KeyFrames = new List<KeyFrame>();
    }
}

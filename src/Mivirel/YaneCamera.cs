/*
 * An orthographic camera whose view stays pinned to a right edge and changes only vertically,
 * within top and bottom limits. The constructor shows a width×height window with its right edge at
 * rightLimit and its bottom at bottomLimit. MoveVertical shifts the top and bottom edges, clamps
 * them, and widens or narrows the view leftward to keep the aspect. GetCloseTo and ZoomUpTo
 * compute edge changes toward a target and pass them to MoveVertical.
 */
using System;

using Sce.PlayStation.Core;

namespace Mivirel
{
    public class YaneCamera : Rat.Camera
    {
        private int rightLimit = 480;
        private int leftLimit = -1440;
        private int topLimit = 1088;
        private int bottomLimit = 0;
        private int width = 960;
        private int height = 544;

        public YaneCamera(int rightLimit, int leftLimit, int topLimit, int bottomLimit, int width, int height)
        {
            this.rightLimit = rightLimit;
            this.leftLimit = leftLimit;
            this.topLimit = topLimit;
            this.bottomLimit = bottomLimit;
            this.width = width;
            this.height = height;

            this.Aspect = (float)this.width / this.height;
            this.ProjectionMode = Rat.Camera.ProjectionType.Ortho;
            // For MainCamera, the initial view spans X −480 to 480 and Y 0 to 544.
            this.Left = this.rightLimit - this.width;
            this.Right = this.rightLimit;
            this.Top = this.bottomLimit + this.height;
            this.Bottom = this.bottomLimit;
            this.Near = -100.0f;
            this.Far = 100.0f;
            this.SetPosLookAtUp(new Vector3(0.0f, 0.0f, 10.0f), new Vector3(0.0f, 0.0f, 0.0f), new Vector3(0.0f, 1.0f, 0.0f));
        }

        public void MoveVertical(float topChange, float bottomChange)
        {
            //若干小さめに動かさせることでスムーズに
            float topChangeRatio = 1.0f;
            float topOvershoot = Top + topChange - topLimit;
            if (topOvershoot > 0)
            {
                // An edge that would pass its limit moves only by a fraction. For example, Top
                // 1000, limit 1088 and change 100 give an overshoot of 12, a ratio of 0.12 and a
                // move of 12.
                topChangeRatio = Math.Abs(topOvershoot / topChange);
            }

            float bottomChangeRatio = 1.0f;
            float bottomOvershoot = bottomLimit - (Bottom + bottomChange);
            if (bottomOvershoot > 0)
            {
                bottomChangeRatio = Math.Abs(bottomOvershoot / bottomChange);
            }

            this.Top += topChange * topChangeRatio;
            this.Bottom += bottomChange * bottomChangeRatio;
            if (this.Top > topLimit) Top = topLimit;
            if (this.Bottom < bottomLimit) Bottom = bottomLimit;

            // Width follows the new height at the fixed aspect. A span of 1088 gives 1920, so Left
            // = 480 − 1920 = −1440.
            float width = (this.Top - this.Bottom) * this.width / this.height;
            this.Left = rightLimit - width;
            this.Right = rightLimit;
            // Recomputes the camera matrix from the changed edges.
            this.UpdateMatrix();
        }

        public void GetCloseTo(Vector3 targetPos)
        {
            //カメラ中心に持っていく。
            float diff = targetPos.Y - (Top + Bottom) * 0.5f;
            // A diff within ±10 leaves the camera still. A larger diff moves both edges by half
            // the diff, closing half the gap per call.
            if (diff > 10)
            {
                MoveVertical(diff * 0.5f, diff * 0.5f);
            }
            if (diff < -10)
            {
                MoveVertical(diff * 0.5f, diff * 0.5f);
            }
        }
        public void ZoomUpTo(Vector3 targetPos, float targetRatio)
        {
            //中心を合わせる
            float diff = targetPos.Y - (Top + Bottom) * 0.5f;

            //幅を広げる。
            float extend = (height * targetRatio - (Top - Bottom)) * 0.1f;
            if (extend > 50) extend = 50;
            if (extend < -50) extend = -50;

            bool toTop = false;
            bool toBottom = false;
            // The limit checks run only when widening, so narrowing always takes the last branch.
            if (extend > 0)
            {
                if (Top + extend + diff * 0.03f > topLimit) toTop = true;
                if (Bottom - extend + diff * 0.03f < bottomLimit) toBottom = true;
            }
            //片方リミットに達しているなら
            if (toTop)
            {
                // When widening would push Top past its limit, only the bottom edge moves. This
                // branch also wins when both limits would be passed.
                MoveVertical(0, -extend);
            }
            else if (toBottom)
            {
                MoveVertical(extend, 0);
            }
            else
            {
                // Widens or narrows evenly about the centre while moving the centre by 3% of diff
                // per call.
                MoveVertical(extend + diff * 0.03f, -extend + diff * 0.03f);
            }


        }
    }
}

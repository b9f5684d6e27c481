/*
 * Describes a virtual screen of a given pixel size. It builds a matrix from its pixel coordinates
 * (origin top-left, y down) to normalized coordinates from -1 to 1 with y up, and the inverse for
 * converting back.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

using Rat.Gra;


/*
1.ScreenProjectMatrix
http://msdn.microsoft.com/ja-jp/library/cc372888.aspx
GDIベースで作成されているデバイスは座標系が違うし、
幅と高さも+と-が変わるので二回変換を行っている
*/
namespace Rat
{
    public class Screen
    {
        public int ScreenW;
        public int ScreenH;
        public Matrix4 ScreenProjectMatrix;
        public Matrix4 ScreenProjectMatrixInv;
        public Screen(int width, int height)
        {
            ScreenW = width;
            ScreenH = height;

            // Scaling by 2/W and -2/H and then translating by (-1, 1) sends pixel (0,0) to (-1,1)
            // and (W,H) to (1,-1). With W 960, x 480 becomes 480*2/960 - 1 = 0.
            Matrix4 project1 = Matrix4.Scale(2.0f / ScreenW, -2.0f / ScreenH, 1f);																//左上原点を中央原点に、かつy軸を反転させる
            Matrix4 project2 = Matrix4.Translation(-1f, 1f, 0f);																									//中央原点を原点に、かつy軸を反転させる
            ScreenProjectMatrix = project2 * project1;                                                                                            //左上原点を原点に、かつy軸を反転させる
            // The inverse maps normalized coordinates back to pixels, for example (0,0) to the
            // screen centre.
            ScreenProjectMatrixInv = Matrix4.Inverse(ScreenProjectMatrix);
        }
    }
}

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;

namespace Mivirel
{
    public class RandomValue
    {
        double valueX = 0x50000;
        public RandomValue()
        {
        }
        /// <summary>
        /// Each call advances the state by a fixed multiply-add modulo 0x1000000, so every new
        /// instance yields the same sequence, each value in 0..1.
        /// </summary>
        public double Get() {
            valueX = (valueX * 16598013 + 12820163) % 0x1000000;
            return valueX * (1d / 0x1000000);
        }
    }
}

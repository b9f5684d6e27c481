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
        /// Each call advances the state by a fixed multiply-add, so every new instance yields the
        /// same sequence.
        /// </summary>
        public double Get() {
            valueX = valueX * 16598013 + 12820163;
            return valueX * (1d / 0x1000000);
        }
    }
}

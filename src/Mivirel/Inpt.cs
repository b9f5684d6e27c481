/*
 * Static slots for the current input snapshot and touch state shared across the game.
 */
using Rat;
using Mivirel;

namespace   Mivirel {
    public class Inpt{
        public static InputState Ref;
        public static TouchState Touch;
    }
}

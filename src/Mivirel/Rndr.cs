/*
 * Static slots for the renderer and screen shared across the game.
 */
using Rat;
using Mivirel;

namespace   Mivirel {
    public class Rndr{
        public static Renderer Ref;
        public static Screen   Screen;
    }
}

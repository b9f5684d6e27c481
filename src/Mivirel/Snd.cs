/*
 * Static slot for the audio player, set at startup and updated each tick.
 */
using Rat;
using Rat.Snd;
using Mivirel;

namespace   Mivirel {
    public class Snd{
        public static AudioPlayer Ref;
    }
}

// Stand-in for the handheld platform's audio API, written from this project's callers.
// The speaker is a device we do not have: playing prints "sound <path>" or "bgm <path>" on
// standard output. The sound files are blank placeholders with no samples, so a player has
// stopped as soon as it has played.
using System;
using System.IO;

namespace Sce.PlayStation.Core.Audio
{
    public enum SoundStatus { Stopped }
    public enum BgmStatus { Stopped, Playing, Paused }

    public class Sound : IDisposable
    {
        string path;

        public Sound(string filename)
        {
            if (!File.Exists(filename)) { throw new FileNotFoundException("sound not found", filename); }
            path = filename;
        }

        public SoundPlayer CreatePlayer() { return new SoundPlayer(path); }
        public void Dispose() {}
    }

    public class SoundPlayer : IDisposable
    {
        string path;
        public SoundStatus Status = SoundStatus.Stopped;

        internal SoundPlayer(string path) { this.path = path; }

        public void Play() { Console.WriteLine("sound " + path); }
        public void Dispose() {}
    }

    public class Bgm : IDisposable
    {
        string path;

        public Bgm(string filename)
        {
            if (!File.Exists(filename)) { throw new FileNotFoundException("bgm not found", filename); }
            path = filename;
        }

        public BgmPlayer CreatePlayer() { return new BgmPlayer(path); }
        public void Dispose() {}
    }

    public class BgmPlayer : IDisposable
    {
        string path;
        public BgmStatus Status = BgmStatus.Stopped;
        public float Volume = 1.0f;
        public float PlaybackRate = 1.0f;

        internal BgmPlayer(string path) { this.path = path; }

        public void Play() { Console.WriteLine("bgm " + path); }
        public void Pause() { if (Status == BgmStatus.Playing) { Status = BgmStatus.Paused; } }
        public void Resume() { if (Status == BgmStatus.Paused) { Status = BgmStatus.Stopped; } }
        public void Dispose() {}
    }
}

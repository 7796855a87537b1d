// Stand-in for Microsoft XNA Framework 3.1: XACT audio; nothing is heard, a played cue stops at the next AudioEngine.Update().
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Audio
{
    /// <summary>
    /// A cue comes from SoundBank.GetCue, Play registers it with its AudioEngine, and the next
    /// AudioEngine.Update finishes every registered cue, setting IsStopped and clearing IsPlaying.
    /// Stop ends a playing cue at once, whatever the option.
    /// </summary>
    public enum AudioStopOptions
    {
        AsAuthored,
        Immediate
    }

    public class AudioListener
    {
        public AudioListener()
        {
            Forward = Vector3.Forward;
            Up = Vector3.Up;
        }

        public Vector3 Position { get; set; }
        public Vector3 Forward { get; set; }
        public Vector3 Up { get; set; }
        public Vector3 Velocity { get; set; }
    }

    public class AudioEmitter
    {
        public AudioEmitter()
        {
            Forward = Vector3.Forward;
            Up = Vector3.Up;
        }

        public Vector3 Position { get; set; }
        public Vector3 Forward { get; set; }
        public Vector3 Up { get; set; }
        public Vector3 Velocity { get; set; }
    }

    // The settings file is not read; it need not exist.
    public class AudioEngine : IDisposable
    {
        private readonly List<Cue> _playing = new List<Cue>();

        public AudioEngine(string settingsFile)
        {
            if (settingsFile == null)
            {
                throw new ArgumentNullException("settingsFile");
            }
        }

        internal void Started(Cue cue)
        {
            _playing.Add(cue);
        }

        public void Update()
        {
            Cue[] playing = _playing.ToArray();
            _playing.Clear();
            foreach (Cue cue in playing)
            {
                cue.Finish();
            }
        }

        public void Dispose()
        {
            _playing.Clear();
        }
    }

    public class WaveBank : IDisposable
    {
        /// <summary>
        /// This stub never reads the wave bank file, unlike XNA, which loads it here.
        /// </summary>
        public WaveBank(AudioEngine audioEngine, string nonStreamingWaveBankFilename)
        {
            if (audioEngine == null)
            {
                throw new ArgumentNullException("audioEngine");
            }
        }

        public void Dispose()
        {
        }
    }

    public class SoundBank : IDisposable
    {
        private readonly AudioEngine _engine;

        public SoundBank(AudioEngine audioEngine, string filename)
        {
            if (audioEngine == null)
            {
                throw new ArgumentNullException("audioEngine");
            }
            _engine = audioEngine;
        }

        public Cue GetCue(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            // Any name gives a cue in this stub, unlike XNA, which throws for a cue the sound bank
            // does not hold.
            return new Cue(_engine, name);
        }

        public void Dispose()
        {
        }
    }

    public class Cue : IDisposable
    {
        private readonly AudioEngine _engine;
        private readonly string _name;
        private readonly Dictionary<string, float> _variables = new Dictionary<string, float>();
        private bool _playing;
        private bool _stopped;

        internal Cue(AudioEngine engine, string name)
        {
            _engine = engine;
            _name = name;
        }

        public string Name { get { return _name; } }
        public bool IsPlaying { get { return _playing; } }
        public bool IsStopped { get { return _stopped; } }
        public void Play()
        {
            if (_playing || _stopped)
            {
                throw new InvalidOperationException("A cue can only be played once.");
            }
            _playing = true;
            _engine.Started(this);
        }

        internal void Finish()
        {
            _playing = false;
            _stopped = true;
        }

        public void Stop(AudioStopOptions options)
        {
            if (_playing)
            {
                Finish();
            }
        }

        public void Apply3D(AudioListener listener, AudioEmitter emitter)
        {
        }

        public float GetVariable(string name)
        {
            float value;
            return _variables.TryGetValue(name, out value) ? value : 0f;
        }

        public void SetVariable(string name, float value)
        {
            _variables[name] = value;
        }

        public void Dispose()
        {
        }
    }
}

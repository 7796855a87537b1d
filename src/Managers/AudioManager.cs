/*
 * Plays 3D-positioned sounds from a set of XACT content files and keeps them tracked until they
 * stop. Play3DCue takes a Cue3D wrapper from a pool or makes a new one, binds it to a sound-bank
 * cue and an emitter, positions it and starts it, and adds it to the shared active list. Each
 * Update then re-applies 3D positioning to the cues that are still playing. Stopped cues are
 * disposed, returned to the pool and announced through SoundComplete. All engine, bank and cue
 * state is static, so Initialize must run before any cue is played.
 */
#region using directives
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

using GlasshouseEngine.Audio;
#endregion

namespace GlasshouseEngine.Managers
{
    public class AudioManager : GameComponent
    {
        public const float DEFAULT_VOLUME_LEVEL = 100f;

        /// <summary>
        /// One listener and one scratch emitter are shared by every cue; Apply3D overwrites the
        /// emitter for each cue just before handing it to XACT.
        /// </summary>
        static AudioListener listener = new AudioListener();
        static AudioEmitter emitter = new AudioEmitter();

        static AudioEngine audioEngine;
        static WaveBank waveBank;
        static SoundBank soundBank;

        /// <summary>
        /// Pairs one XACT cue with the engine's own emitter object whose position and velocity
        /// drive its 3D placement; instances are recycled through CuePool, so fields from a
        /// previous use can still be set when one is popped.
        /// </summary>
        public class Cue3D
        {
			public EventHandler<EventArgs> SoundComplete;

            public Cue cue;
            public GlasshouseAudioEmitter Emitter;
            string name;

            public float Volume 
            { 
                // Reads and writes the cue's "Volume" variable directly, so it only works once cue
                // has been assigned by Play3DCue.
                get { return cue.GetVariable("Volume"); }
                set { cue.SetVariable("Volume",value); }
            }

            public string Name { get { return name; } set { name = value; } }
        }

        public static AudioListener Listener { get { return listener; } }
        /// <summary>
        /// Cues currently playing or paused; Update removes entries as their cues report IsStopped.
        /// </summary>
        static List<Cue3D> activeCues = new List<Cue3D>();
        public static List<Cue3D> ActiveCues { get { return activeCues; } set { activeCues = value; } }
        /// <summary>
        /// Wrappers whose cues have finished, kept for reuse by Play3DCue instead of allocating a
        /// new Cue3D each time.
        /// </summary>
        static Stack<Cue3D> cuePool = new Stack<Cue3D>();
        public static Stack<Cue3D> CuePool { get { return cuePool; } }

        public static GlasshouseAudioEmitter DefaultAudioEmitter;
       
        public AudioManager(Game game)
            : base(game)
        {

        }

        public override void Initialize()
        {
            // The wave and sound banks are built against the engine, so the engine has to be
            // created first.
            audioEngine = new AudioEngine("Content/GlasshouseAudio.xgs");
            waveBank = new WaveBank(audioEngine, "Content/Wave Bank.xwb");
            soundBank = new SoundBank(audioEngine, "Content/Sound Bank.xsb");
            DefaultAudioEmitter = new GlasshouseAudioEmitter(Vector3.Zero, Vector3.Forward, Vector3.Up, Vector3.Zero);

            base.Initialize();
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    // Banks are released before the engine that owns them; any exception is only
                    // logged, and base.Dispose still runs in the finally block.
                    soundBank.Dispose();
                    waveBank.Dispose();
                    audioEngine.Dispose();
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        public override void Update(GameTime gameTime)
        {
            // The index advances only when a cue is kept, because RemoveAt shifts the next cue
            // into slot i.
            for (int i = 0; i < ActiveCues.Count; )
            {
                Cue3D cue3d = ActiveCues[i];
                if (cue3d.cue.IsStopped)
                {
                    // The wrapper is pooled and unlisted before SoundComplete fires, so a handler
                    // that starts a new sound may receive this same Cue3D object back from the
                    // pool.
                    cue3d.cue.Dispose();
                    cuePool.Push(cue3d);
                    ActiveCues.RemoveAt(i);
					if ( cue3d.SoundComplete != null )
					{
						cue3d.SoundComplete(cue3d, new EventArgs());
					}
                }
                else
                {
                    Apply3D(cue3d);
                    i++;
                }
            }
            // The engine is updated after all 3D positions are applied so the changes take effect
            // this frame.
            audioEngine.Update();
            base.Update(gameTime);
        }

        public static AudioManager.Cue3D Play3DCue(string cueName, GlasshouseAudioEmitter emitter, float volume)
        {
            AudioManager.Cue3D newCue;
            if (cuePool.Count > 0) newCue = cuePool.Pop();
            else newCue = new AudioManager.Cue3D();
            // Any failure from GetCue is replaced by an exception naming the missing cue.
            try
            {
               newCue.cue = soundBank.GetCue(cueName);
               newCue.Name = cueName;
            }
            catch (Exception)
            { throw new System.Exception("That sound {" + cueName + "} is not in the XACT project."); }
            newCue.Emitter = emitter;
            // The cue is positioned before Play so it starts at the emitter's location instead of
            // being placed a frame late.
            Apply3D(newCue);
            newCue.cue.SetVariable("Volume", volume);
            newCue.cue.Play();
            AudioManager.ActiveCues.Add(newCue);
            return newCue;
        }

        private static void Apply3D(Cue3D cue3D)
        {
            emitter.Position = cue3D.Emitter.Position;
            // A zero velocity cannot be normalized, so a stationary emitter faces Vector3.Forward;
            // otherwise it faces along its direction of travel, e.g. velocity (0,0,-4) gives
            // forward (0,0,-1).
            emitter.Forward = cue3D.Emitter.Velocity == Vector3.Zero ? Vector3.Forward : Vector3.Normalize(cue3D.Emitter.Velocity);
            emitter.Up = Vector3.Up;
            emitter.Velocity = cue3D.Emitter.Velocity;
           
            // Device errors during positioning are logged and swallowed so one failing cue does
            // not stop the update loop.
            try
            {
                cue3D.cue.Apply3D(listener, emitter);
            }
            
            catch(Exception)
            {
                Console.WriteLine("WARNING: A sound device error occured");
            }
        }

        public static void FadeOutAndStopAllSounds()
        {
            // Cues are only stopped here; the next Update sees them as stopped and disposes, pools
            // and unlists them, raising SoundComplete for each.
            foreach (Cue3D cue3d in activeCues)
            {
                cue3d.cue.Stop(AudioStopOptions.Immediate);

                // use the Immediate flag to immediately stop without a fade-out
                // it is also possible to stop cues by playing a Stop transition.
                // you could trigger this by calling Stop(AudioStopOptions.AsAuthored)
            }
        }

    }
}

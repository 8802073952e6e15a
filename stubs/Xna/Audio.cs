// Stand-in for Microsoft XNA Framework 1.0: XACT audio. No file is read and nothing is heard: a
// cue that plays is marked playing until stopped and adds a "cue" record to the frame's trace.
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Audio
{
    public enum AudioStopOptions { AsAuthored }

    /// <summary>
    /// The audio engine; it knows the cues of its sound banks that are playing.
    /// </summary>
    public class AudioEngine
    {
        private List<Cue> m_playingCues = new List<Cue>();

        public AudioEngine(string settingsFile)
        {
        }

        internal List<Cue> PlayingCues { get { return m_playingCues; } }

        public void Update()
        {
        }

        public AudioCategory GetCategory(string name)
        {
            return new AudioCategory(this);
        }
    }

    /// <summary>
    /// A category of sounds. The stand-in knows no categories (it reads no project file), so
    /// every category stands for all the cues of its engine.
    /// </summary>
    public struct AudioCategory
    {
        private AudioEngine m_audioEngine;

        internal AudioCategory(AudioEngine pAudioEngine)
        {
            m_audioEngine = pAudioEngine;
        }

        /// <summary>
        /// Stops every playing cue of the engine.
        /// </summary>
        public void Stop(AudioStopOptions options)
        {
            foreach (Cue cue in m_audioEngine.PlayingCues)
                cue.Stopped();
            m_audioEngine.PlayingCues.Clear();
        }
    }

    /// <summary>
    /// Wave bank; holds no waves.
    /// </summary>
    public class WaveBank
    {
        public WaveBank(AudioEngine audioEngine, string nonStreamingWaveBankFilename)
        {
        }
    }

    /// <summary>
    /// Sound bank: makes cues by name, whatever the name.
    /// </summary>
    public class SoundBank
    {
        private AudioEngine m_audioEngine;

        public SoundBank(AudioEngine audioEngine, string filename)
        {
            m_audioEngine = audioEngine;
        }

        /// <summary>
        /// A new cue, not playing.
        /// </summary>
        public Cue GetCue(string name)
        {
            return new Cue(m_audioEngine, name);
        }

        /// <summary>
        /// Plays a new cue.
        /// </summary>
        public void PlayCue(string name)
        {
            GetCue(name).Play();
        }
    }

    /// <summary>
    /// A named sound; once played it stays playing until its category is stopped.
    /// </summary>
    public class Cue : System.IDisposable
    {
        private AudioEngine m_audioEngine;
        private string m_name;
        private bool m_bPlaying;

        internal Cue(AudioEngine pAudioEngine, string pName)
        {
            m_audioEngine = pAudioEngine;
            m_name = pName;
        }

        public bool IsPlaying { get { return m_bPlaying; } }

        public void Play()
        {
            m_bPlaying = true;
            m_audioEngine.PlayingCues.Add(this);
            Trace.Add("cue " + m_name);
        }

        internal void Stopped()
        {
            m_bPlaying = false;
        }

        public void Dispose()
        {
        }
    }
}

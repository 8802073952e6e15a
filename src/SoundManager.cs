using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Storage;
using System.IO;

namespace SkyBurner
{
    /// <summary>
    /// Wraps XACT playback; every Play call is a no-op until Initialize has created the engine, and
    /// while Enabled is false.
    /// </summary>
    public class SoundManager
    {
        // The instance of BaseGame
        protected BaseGame m_Game;

        // AudioEngine and SoundBank are core elements, required for playing audio
        protected AudioEngine m_audioEngine;
        protected WaveBank m_waveBank;
        protected SoundBank m_soundBank;

        // AudioCategory is used for biding music, so it could be stopped at any given moment
        protected AudioCategory m_musicCategory;

        // Enable/Disable Sound Manager
        protected bool m_bEnabled;
        /// <summary>
        /// Kept so Update can notice the cue has finished and start the same theme again, which
        /// makes the music loop.
        /// </summary>
        protected Cue m_cueBackgroundMusic;

        protected string m_backgroundMusic;

        // Properties
        public bool Enabled
        {
            get { return m_bEnabled; }
            set { m_bEnabled = value; }
        }

        // Constructor
        public SoundManager(BaseGame pGame)
        {
            m_bEnabled = true;
            m_Game = pGame;
        }

        // Load the "bank" files
        public void Initialize(string pSoundPath, string pSoundFile)
        {
            // Create the audio engine
            m_audioEngine = new AudioEngine(Path.Combine(pSoundPath, pSoundFile));

            // Create wave bank object
            m_waveBank = new WaveBank(m_audioEngine, Path.Combine(pSoundPath, "Wave Bank.xwb"));

            // Create sound bank
            if (m_waveBank != null)
            {
                // The sound bank is created only after the wave bank; if it stays null, the GetCue
                // calls in the Play methods would throw.
                m_soundBank = new SoundBank(m_audioEngine, Path.Combine(pSoundPath, "Sound Bank.xsb"));
            }

            // Requires a category named "Music" in the XACT project; StopBackgroundMusic depends
            // on it.
            m_musicCategory = m_audioEngine.GetCategory("Music");
        }

        /// <summary>
        /// Updates the audio engine and restarts the background music when it has stopped.
        /// </summary>
        public void Update()
        {
            if (m_bEnabled)
            {
                if (m_audioEngine != null)
                {
                    m_audioEngine.Update();
                    // A finished cue cannot be played again, so PlayBackgroundMusic fetches a
                    // fresh cue for the stored theme name.
                    if (m_cueBackgroundMusic != null)
                        if (m_cueBackgroundMusic.IsPlaying == false)
                            PlayBackgroundMusic(m_backgroundMusic);
                }
            }
        }

        /// <summary>
        /// Plays a background music
        /// </summary>
        /// <param name="pMusicTheme">Name of the XACT music cue</param>
        public void PlayBackgroundMusic(string pMusicTheme)
        {
            if (m_bEnabled == false)
                return;

            if (m_audioEngine == null)
                return;

            m_backgroundMusic = pMusicTheme;

            // Get Cue
            m_cueBackgroundMusic = m_soundBank.GetCue(m_backgroundMusic);

            if (m_cueBackgroundMusic != null)
                m_cueBackgroundMusic.Play();
        }

        /// <summary>
        /// Do a sound effect
        /// </summary>
        /// <param name="pSoundName">Name of the XACT sound cue</param>
        public void PlaySound(string pSoundName)
        {
            if (m_bEnabled == false)
                return;

            if (m_audioEngine == null)
                return;

            try
            {
                // GetCue returns a new cue object, so this check does not see the cue that PlayCue
                // started earlier; the cue is disposed after the check, and any exception is only
                // printed to the game console.
                using (Cue cue = m_soundBank.GetCue(pSoundName))
                    if (cue.IsPlaying == true)
                        return;

                m_soundBank.PlayCue(pSoundName);
            }
            catch (Exception e)
            {
                m_Game.Console.Print("SoundManager.PlaySound : " + e.Message);
            }
        }

        /// <summary>
        /// Stop all sounds that have the "music" category applied.
        /// This will stop all the music.
        /// </summary>
        public void StopBackgroundMusic()
        {
            // Throws if Initialize has not run, because the category is only set there; unlike the
            // Play methods it ignores Enabled. The cue is dropped so that Update does not start
            // the music again.
            m_musicCategory.Stop(AudioStopOptions.AsAuthored);
            m_cueBackgroundMusic = null;
        }
    }
}

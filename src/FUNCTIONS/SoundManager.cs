using System;
using System.Media;
using System.Runtime.InteropServices;

namespace DorsaVio.Functions
{
    /// <summary>
    /// Die SoundManager-Klasse...
    /// </summary>
    public class SoundManager
    {
        [DllImport("winmm.dll", EntryPoint = "waveOutGetVolume")]
        public static extern int waveOutGetVolume(IntPtr hwo, out uint dwVolume);

        [DllImport("winmm.dll", EntryPoint = "waveOutSetVolume")]
        public static extern int waveOutSetVolume(IntPtr hwo, uint dwVolume);

        SoundPlayer simpleSound = new SoundPlayer();

        /// <summary>
        /// Die SoundManager-Klasse...
        /// </summary>
        public SoundManager() { }

        /// <summary>
        /// Mit der Funktion "_setVolume" wird die Lautstärke des Sounds eingestellt
        /// </summary>
        public void _setVolume(int volume)
        {
            if (volume > 10)
            {
                volume = 10;
            }
            // Steps are ushort.MaxValue / 10 = 6553 in integer math, so 10 gives 65530 and 5 gives
            // 32765. Values above 10 are clamped before this.
            int NewVolume = ((ushort.MaxValue / 10) * volume);
            // Set the same volume for both the left and the right channels
            uint NewVolumeAllChannels = (((uint)NewVolume & 0x0000ffff) | ((uint)NewVolume << 16));
            // Set the volume
            waveOutSetVolume(IntPtr.Zero, NewVolumeAllChannels);
        }


        /// <summary>
        /// Mit der Funktion "_getVolume" wird das aktuell eingestellte Volume zurückgegeben
        /// </summary>
        public int _getVolume()
        {
            uint CurrentVolume = 0;
            // Only the low word (the left channel) is used, divided by 6553 with truncation. So
            // 32765 reads back as 5 and 65535 as 10, matching the steps of _setVolume.
            waveOutGetVolume(IntPtr.Zero, out CurrentVolume);
            // Calculate the volume
            ushort CalculatedVolume = (ushort)(CurrentVolume & 0x0000ffff);
            // Get the volume on a scale of 1 to 10 (to fit the trackbar)
            return CalculatedVolume / (ushort.MaxValue / 10);
        }

        /// <summary>
        /// Mit der Funktion "_playSound" wird die Wav-Datei abgespielt
        /// </summary>
        public void _playSound(string soundFilePath, bool playSoundEndless, int volume)
        {
            try
            {
                // An empty path or a missing file plays nothing and logs nothing.
                if (!string.IsNullOrEmpty(soundFilePath) && IO._existFile(soundFilePath))
                {
                    // The wave-out volume is set before playback starts.
                    _setVolume(volume);
                    // The previous player is disposed before the field gets a player for the new
                    // file.
                    if (simpleSound != null) { simpleSound.Dispose(); }
                    simpleSound = new SoundPlayer(soundFilePath);
                    if (playSoundEndless == true)
                    {
                        // PlayLooping repeats until _stopSound or the next _playSound. Play runs
                        // once. Both return without waiting for the sound.
                        simpleSound.PlayLooping();
                    }
                    else
                    {
                        simpleSound.Play();
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Errors are only logged; the caller gets no signal.
                ErrorHandling._writeToLogFile("SoundManager", "_playSound", ex);
            }
        }

        /// <summary>
        /// Mit der Funktion "_stopSound" wird die Wav-Datei gestoppt
        /// </summary>
        public void _stopSound()
        {
            try
            {
                if (simpleSound != null)
                {
                    simpleSound.Stop();
                }
            }
            catch (System.Exception ex)
            {
                ErrorHandling._writeToLogFile("SoundManager", "_stopSound", ex);
            }
        }
    }
}

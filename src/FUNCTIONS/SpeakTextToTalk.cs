/*
 * SpeakManager wraps one SpeechSynthesizer and mirrors its activity in __speakState. _speakAsync
 * stops any current output, maps a 1–10 volume to the synthesizer's scale and speaks
 * asynchronously, and the SpeakCompleted handler sets the state back to ready. _speakBreak,
 * _speakResume and _speakStopp move the same state, and _speakStopp relies on it to decide whether
 * to cancel. SpeechRecognitionManager picks an installed recognizer by culture name, gives it free
 * dictation and the default microphone, and Start and Stop turn continuous recognition on and off.
 */
using System;
using System.Collections.Generic;
using System.Speech.Recognition;
using System.Speech.Synthesis;

namespace DorsaVio.Functions
{
    /// <summary>
    /// Die SpeakManager-Class...
    /// </summary>
    public class SpeakManager
    {
        public enum SpeakState { speak, pause, ready, Startup }
        public SpeechSynthesizer speechSynthesizer = new SpeechSynthesizer();
        /// <summary>
        /// _speakStopp cancels output only when this is not ready, so every path that starts or
        /// pauses speech must update it.
        /// </summary>
        public SpeakState __speakState = SpeakState.ready;

        /// <summary>
        /// Gives a usable voice before _init runs. _init then switches to the configured voice if
        /// one is set.
        /// </summary>
        public SpeakManager()
        {
            speechSynthesizer.SelectVoiceByHints(VoiceGender.Male, VoiceAge.Adult);
        }

        /// <summary>
        /// Mit der Funktion "_init" wird der Sprachmanger initialisiert
        /// </summary>
        public bool _init()
        {
            bool _init = false;
            try
            {
                speechSynthesizer.Volume = 100;
                // SelectVoice throws when the configured name is not an installed voice. The
                // exception is caught and logged, _init returns false, and the volume set above
                // stays while Rate is not reset.
                if (!string.IsNullOrEmpty(RunTime._configManager.__textToSpeakName))
                {
                    speechSynthesizer.SelectVoice(RunTime._configManager.__textToSpeakName);
                }
                else
                {
                    speechSynthesizer.SelectVoiceByHints(VoiceGender.Male, VoiceAge.Adult);
                }
                // 0 is the synthesizer's normal speed on its -10 to 10 scale.
                speechSynthesizer.Rate = 0;
                _init = true;
            }
            catch (System.Exception ex)
            {
                ErrorHandling._writeToLogFile("SpeakManager", "_init()", ex);
            }
            return _init;
        }

        /// <summary>
        /// Mit der Funktion "_speakAsync" wird der Text vorgelsen
        /// </summary>
        public void _speakAsync(string text, int volume, SpeakState speakState = SpeakState.speak)
        {
            // Volume values outside 1–10 keep the base of 100. Values inside become volume×10.
            // Twenty is then added and the result capped at 100. Examples: 3 gives 50, 8 gives
            // 100, and 0 gives 100.
            int _volume = 100;
            try
            {
                // Any running or paused output is cancelled first, so new text replaces it instead
                // of queuing behind it.
                _speakStopp();

                // Speaks only when the synthesizer itself reports Ready. Otherwise the call does
                // nothing and the state is not changed.
                if (!string.IsNullOrEmpty(text) && speechSynthesizer.State == System.Speech.Synthesis.SynthesizerState.Ready)
                {
                    if (volume > 0 && volume < 11)
                    {
                        _volume = volume * 10;
                    }

                    _volume = _volume + 20;
                    if (_volume > 100) { _volume = 100; }

                    __speakState = speakState;
                    speechSynthesizer.Volume = _volume;
                    speechSynthesizer.SpeakAsync(text);
                    // Removing before adding keeps a single handler attached no matter how often
                    // _speakAsync runs.
                    speechSynthesizer.SpeakCompleted -= SpeechSynthesizer_SpeakCompleted;
                    speechSynthesizer.SpeakCompleted += SpeechSynthesizer_SpeakCompleted;
                }
            }
            catch (System.Exception ex)
            {
                ErrorHandling._writeToLogFile("SpeakManager", "_speakAsync", ex);
            }
        }

        /// <summary>
        /// Wenn die Sprachausgabe gestoppt wird
        /// </summary>
        private void SpeechSynthesizer_SpeakCompleted(object sender, SpeakCompletedEventArgs e)
        {
            // Also raised for prompts cancelled by SpeakAsyncCancelAll, so stopping sets the state
            // to ready as well.
            __speakState = SpeakState.ready;
        }

        /// <summary>
        /// Mit der Funktion "_speakBreak" wird die Sprach pausiert
        /// </summary>
        public void _speakBreak()
        {
            if (speechSynthesizer != null)
            {
                speechSynthesizer.Pause();
                // Sets the pause state even when nothing was being spoken.
                __speakState = SpeakState.pause;
            }
        }

        /// <summary>
        /// Mit der Funktion "_speakStopp" wird die Sprachausgabe gestoppt
        /// </summary>
        public void _speakStopp()
        {
            // Skips cancelling when the recorded state is ready, even if the synthesizer is still
            // busy.
            if (speechSynthesizer != null && __speakState != SpeakState.ready)
            {
                try
                {
                    speechSynthesizer.SpeakAsyncCancelAll();
                    // Pausierte Ausgabe fortsetzen, sonst bleibt sie pausiert und neuer Text wird nicht gesprochen
                    if (speechSynthesizer.State == System.Speech.Synthesis.SynthesizerState.Paused) { speechSynthesizer.Resume(); }
                }
                catch
                {
                }
                finally
                {
                    // Runs even when cancelling throws, so a failed stop still sets the state to
                    // ready.
                    __speakState = SpeakState.ready;
                }
            }
        }

        /// <summary>
        /// Mit der Funktion "_speakResume" wird die Sprachausgabe fortgesetzt
        /// </summary>
        public void _speakResume()
        {
            if (speechSynthesizer != null)
            {
                speechSynthesizer.Resume();
                // Sets the state to speaking even when the synthesizer was not paused.
                __speakState = SpeakState.speak;
            }
        }

        /// <summary>
        /// Mit der Funktion "_getInstalledVoices" werden die installierten Sprachen geholt. Das funktionier leider nur mit dem .NetFramework speak_ms, nicht wie es sein sollte, mit dem speak_oneCore :-(
        /// </summary>
        public List<VoiceInfo> _getInstalledVoices()
        {
            List<VoiceInfo> voiceInfos = new List<VoiceInfo>();
            try
            {
                // A separate short-lived synthesizer is used for the query and disposed
                // afterwards, so the shared one keeps its voice and state. The Name of each
                // returned VoiceInfo is a value SelectVoice in _init accepts as __textToSpeakName.
                using (SpeechSynthesizer speechSynthesizer = new SpeechSynthesizer())
                {
                    // Hole eine Liste der verfügbaren Stimmen
                    foreach (InstalledVoice voice in speechSynthesizer.GetInstalledVoices())
                    {
                        voiceInfos.Add(voice.VoiceInfo);
                    }
                }
            }
            catch (System.Exception ex)
            {
                ErrorHandling._writeToLogFile("SpeakManager", "_getInstalledVoices", ex);
            }
            return voiceInfos;
        }
    }


    /// <summary>
    /// Die SpeechRecognitionManager-Class...
    /// </summary>
    public class SpeechRecognitionManager
    {
        /// <summary>
        /// Stays null when no installed recognizer has the requested culture. Start and Stop then
        /// do nothing.
        /// </summary>
        public SpeechRecognitionEngine speechRecognitionEngine;

        /// <summary>
        /// Die SpeechRecognitionManager-Class...
        /// </summary>
        public SpeechRecognitionManager(string preferredCulture = "de-DE")
        {
            // If no recognizer matched, LoadGrammar is called on null, and the exception is caught
            // and logged here.
            try
            {
                speechRecognitionEngine = createSpeechEngine(preferredCulture);
                speechRecognitionEngine.LoadGrammar(new DictationGrammar());
                speechRecognitionEngine.SetInputToDefaultAudioDevice();
            }
            catch (System.Exception ex)
            {
                ErrorHandling._writeToLogFile("SpeechRecognitionManager", "SpeechRecognitionManager", ex);
            }
        }

        /// <summary>
        /// Compares CultureInfo text exactly, so "de-DE" must match the recognizer's culture name
        /// in the same form. The found engine is stored in the field and also returned.
        /// </summary>
        private SpeechRecognitionEngine createSpeechEngine(string preferredCulture)
        {
            foreach (RecognizerInfo config in SpeechRecognitionEngine.InstalledRecognizers())
            {
                if (config.Culture.ToString() == preferredCulture)
                {
                    speechRecognitionEngine = new SpeechRecognitionEngine(config);
                    break;
                }
            }
            return speechRecognitionEngine;
        }

        /// <summary>
        /// RecognizeMode.Multiple keeps listening after each result. Results arrive through the
        /// events of the public engine field, which callers subscribe to.
        /// </summary>
        public void Start()
        {
            // Benutze fortlaufende Spracherkennung
            if (speechRecognitionEngine != null) { speechRecognitionEngine.RecognizeAsync(RecognizeMode.Multiple); }
        }

        /// <summary>
        /// Cancels at once without waiting for the current phrase to finish.
        /// </summary>
        public void Stop()
        {
            if (speechRecognitionEngine != null) { speechRecognitionEngine.RecognizeAsyncCancel(); }
        }
    }
}

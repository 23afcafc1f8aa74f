/*
 * Maps rows of the PREFERENCES table, keyed by PreferenceId, holding sound, text-to-speech, game
 * speed, timer, consent, translation and tips settings.
 */
using DraneRex.Shared.TextToSpeech;
using SQLite;

namespace DraneRex.Shared.Models
{
    [Table("PREFERENCES")]
    public class AppPreferences
    {
        [PrimaryKey] public int PreferenceId { get; set; }
        public bool SoundEffectsEnabled { get; set; }
        public bool TextToSpeechEnabled { get; set; }
        public float TextToSpeechPitch { get; set; }
        public float TextToSpeechVolume { get; set; }
        public float TextToSpeechRate { get; set; }
        public int GameSpeed { get; set; }
        /// <summary>
        /// Persisted as a plain country code string that defaults to "US"; the ignored TTSLocale
        /// property further down is not stored.
        /// </summary>
        public string SelectedTTSLocale { get; set; } = "US";
        public bool TimerEnabled { get; set; }
        public bool IsGSPRConsent { get; set; }
        public bool IsNPAds { get; set; }
        public bool UseTranslations { get; set; }
        public bool ShowTipsDialogue { get; set; }

        [Ignore] // Seems it doesn't work to store custom types in SQLite...they are being converted to strings
        public CrossLocale? TTSLocale { get; set; }
    }
}

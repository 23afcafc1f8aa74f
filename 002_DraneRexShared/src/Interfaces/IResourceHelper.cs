/*
 * Contract for loading platform resources: bitmaps, typefaces, string lookups by key, locale
 * lists, text-to-speech, and music and sound-effect players.
 */
using SkiaSharp;
using DraneRex.Shared.Audio;
using DraneRex.Shared.Config;
using DraneRex.Shared.TextToSpeech;

namespace DraneRex.Shared.Interfaces
{
    public interface IResourceHelper
    {
        SKBitmap GetSKBitmap(string fileName);
        ITextToSpeech GetTextToSpeech();
        ISimpleAudioPlayer GetAudioPlayer();
        IAudioSFXAdapter GetAudioSFXPlayer(int channelCount);
        void ResetCache();
        string GetStringResourceByKey(string key);
        /// <summary>
        /// Gives back the width and height through out parameters rather than returning a bitmap.
        /// </summary>
        void GetBitmapDimensionsWithoutLoading(string fileNameWithoutExtension, out float wImageResource, out float hImageResource);
        string[] GetLocaleArray();
        SKTypeface GetSKTypeface(FontTypeEnum font);
    }

}

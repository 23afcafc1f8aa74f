/*
 * Gives callers of IResourceHelper access to Android app resources. It returns images as Android
 * or SkiaSharp bitmaps, fonts as SkiaSharp typefaces, and strings, colours, dimensions and flag
 * ids, and it creates the Android text-to-speech and audio players. Every lookup goes through the
 * application context, so no Activity is needed and name-based lookups resolve against this app's
 * package. Colours and pixel dimensions are cached in static dictionaries shared by all instances;
 * ResetCache empties the dimension caches, while the colour cache keeps its entries. It can also
 * render a view into a PNG file in the personal folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using DraneRex.Shared;
using DraneRex.Shared.Helpers;

using Android.Graphics;
using Android.Content.Res;
using Android.Views;

using SkiaSharp;
using SkiaSharp.Views.Android;

using AndroidX.Core.Content;
using AndroidX.Core.OS;

using DraneRex.Shared.Config;
using DraneRex.Shared.Interfaces;
using DraneRex.Shared.Audio;
using DraneRex.Shared.TextToSpeech;

using DraneRex.Droid.NativePlugins;

using System.Collections.Concurrent;

namespace DraneRex.Droid.Helpers
{
    public class ResourceHelper : IResourceHelper
    {
        static Dictionary<int, Android.Graphics.Color> cachedColorDict = new Dictionary<int, Android.Graphics.Color>();
        static Dictionary<int, int> cachedDimensionInPixelsDict = new Dictionary<int, int>();
        static Dictionary<int, int> cachedDimensionInPrecisePixelsDict = new Dictionary<int, int>();
        public ResourceHelper()
        {

        }

        /// <summary>
        /// After clearing, the next dimension request reads the resource again and caches the fresh
        /// value.
        /// </summary>
        public void ResetCache()
        {
            cachedDimensionInPixelsDict.Clear();
            cachedDimensionInPrecisePixelsDict.Clear();
        }

        /// <summary>
        /// Looks a drawable up by its resource name. GetIdentifier returns 0 when no drawable has
        /// that name, and the name is used as given, not lower-cased.
        /// </summary>
        public static int GetResourceIdFromFilename(string filename)
        {
            int resId = Android.App.Application.Context.Resources.GetIdentifier(filename, "drawable", Android.App.Application.Context.PackageName);

            return resId;
        }

        public void GetBitmapDimensionsWithoutLoading(string fileNameWithoutExtension, out float wImageResource, out float hImageResource)
        {
            BitmapFactory.Options options = new BitmapFactory.Options();

            // Decodes only the image header, so width and height are read without allocating pixel
            // memory.
            options.InJustDecodeBounds = true;

            // Resource names are lower case, so the name is lower-cased first; for example, "Logo"
            // finds logo.
            int resId = Android.App.Application.Context.Resources.GetIdentifier(fileNameWithoutExtension.ToLowerInvariant(), "drawable", Android.App.Application.Context.PackageName);
            BitmapFactory.DecodeResource(Android.App.Application.Context.Resources, resId, options);

            hImageResource = options.OutHeight;
            wImageResource = options.OutWidth;
        }

        public SKBitmap GetSKBitmap(string fileNameWithoutExtension)
        {
            // The stream is decoded fully before the using block disposes it.
            using (var stream = _GetImageStream(fileNameWithoutExtension))
            {
                return SKBitmap.Decode(stream);
            }
        }

        public SKTypeface GetSKTypeface(FontTypeEnum font)
        {
            // Each font type maps to one weight of the bundled font; an unlisted value falls back
            // to the same Light weight as DEFAULT.
            int fontId = font switch
            {
                FontTypeEnum.GAME => Resource.Raw.GenShinGothic_Medium,
                FontTypeEnum.DEFAULT => Resource.Raw.GenShinGothic_Light,
                FontTypeEnum.TRANSLATION => Resource.Raw.GenShinGothic_Regular,
                FontTypeEnum.TITLES => Resource.Raw.GenShinGothic_Bold,
                FontTypeEnum.VIBE => Resource.Raw.GenShinGothic_Heavy,
                _ => Resource.Raw.GenShinGothic_Light
            };

            using (var stream = _GetTypefaceStream(fontId))
            {
                return SKTypeface.FromStream(stream);
            }
        }

        /// <summary>
        /// Each of these three methods returns a new object per call; nothing is cached or shared.
        /// </summary>
        public ITextToSpeech GetTextToSpeech()
        {
            return new TextToSpeech();
        }

        public ISimpleAudioPlayer GetAudioPlayer()
        {
            return new SimpleAudioPlayerImplementation();
        }

        public IAudioSFXAdapter GetAudioSFXPlayer(int channelCount)
        {
            return new AudioSFXAdapterSoundPool(channelCount);
        }

        public String GetStringResourceByKey(String key)
        {
            // The key is lower-cased and resolved as a string resource name. An unknown key gives
            // id 0, which GetString rejects with an exception.
            string transText = Android.App.Application.Context.Resources.GetString(Android.App.Application.Context.Resources.GetIdentifier(key.ToLowerInvariant(), "string", Android.App.Application.Context.PackageName));
            return transText;
        }

        public string[] GetLocaleArray()
        {
            // Uses the system configuration, not the app's, and splits the comma-separated tags in
            // the user's preference order; for example, "en-US,fr-FR" becomes two entries.
            return ConfigurationCompat.GetLocales(Android.Content.Res.Resources.System.Configuration).ToLanguageTags().Split(",", StringSplitOptions.None);
        }

        public static void GetBitmapDimensionsWithoutLoading(int imageId, out int wImageResource, out int hImageResource)
        {
            BitmapFactory.Options options = new BitmapFactory.Options();

            options.InJustDecodeBounds = true;

            BitmapFactory.DecodeResource(Android.App.Application.Context.Resources, imageId, options);

            hImageResource = options.OutHeight;
            wImageResource = options.OutWidth;
        }
        /// <summary>
        /// Reads from the assets folder, not from resources, and always appends .ogg, so callers
        /// pass the name without an extension.
        /// </summary>
        public static AssetFileDescriptor GetAudioAssetFileDescriptor(string fileName)
        {
            return Android.App.Application.Context.Assets.OpenFd(fileName + ".ogg");
        }
        private static Stream _GetImageStream(string fileNameWithoutExtension)
        {
            int resId = Android.App.Application.Context.Resources.GetIdentifier(fileNameWithoutExtension.ToLowerInvariant(), "drawable", Android.App.Application.Context.PackageName);
            return Android.App.Application.Context.Resources.OpenRawResource(resId);
        }

        private static Stream _GetImageStream(int id)
        {
            return Android.App.Application.Context.Resources.OpenRawResource(id);
        }

        private static Stream _GetTypefaceStream(int id)
        {
            return Android.App.Application.Context.Resources.OpenRawResource(id);
        }

        public static Bitmap GetBitmapFromFileName(string fileNameWithoutExtension)
        {
            using (var stream = _GetImageStream(fileNameWithoutExtension))
            {
                return BitmapFactory.DecodeStream(stream);
            }
        }

        public static Bitmap GetBitmapFromId(int id)
        {
            using (var stream = _GetImageStream(id))
            {
                return BitmapFactory.DecodeStream(stream);
            }
        }

        public static string GetString(int id)
        {
            return Android.App.Application.Context.Resources.GetString(id);
        }

        public static Android.Graphics.Color GetColor(int colorId)
        {
            // The first request for an id reads the resource and stores it. Later requests return
            // the stored colour, even after ResetCache.
            if (!cachedColorDict.ContainsKey(colorId))
            {
                cachedColorDict.Add(colorId, new Android.Graphics.Color(ContextCompat.GetColor(Android.App.Application.Context, colorId)));
            }

            return cachedColorDict[colorId];
        }

        /// <summary>
        /// Not cached: each call reads the colour again.
        /// </summary>
        public static SKColor GetSKColor(int colorId)
        {
            return new Android.Graphics.Color(ContextCompat.GetColor(Android.App.Application.Context, colorId)).ToSKColor();
        }

        public static string GetHexColor(int colorId)
        {
            // The mask drops the alpha byte. The value is padded to six digits, so 0xFF00FF00
            // gives "#00ff00".
            return "#" + (ContextCompat.GetColor(Android.App.Application.Context, colorId) & 0x00ffffff).ToString("x6");
        }

        public static int GetInteger(int integerId)
        {
            return Android.App.Application.Context.Resources.GetInteger(integerId);
        }

        public static float GetFloat(int floatId)
        {
            return Android.App.Application.Context.Resources.GetFloat(floatId);
        }

        public static Android.Graphics.Drawables.Drawable GetDrawable(int integerId)
        {
            return Android.App.Application.Context.GetDrawable(integerId);
        }

        /// <summary>
        /// GetDimensionPixelSize converts to whole pixels by rounding, giving at least 1 for a
        /// non-zero size. The result is cached per id until ResetCache.
        /// </summary>
        public static int GetDimensionInPixels(int dimensionId)
        {
            if (!cachedDimensionInPixelsDict.ContainsKey(dimensionId))
            {
                cachedDimensionInPixelsDict.Add(dimensionId, Android.App.Application.Context.Resources.GetDimensionPixelSize(dimensionId));
            }

            return cachedDimensionInPixelsDict[dimensionId];
        }

        /// <summary>
        /// Returns the same cached whole-pixel value as GetDimensionInPixels.
        /// </summary>
        public static int GetDimensionInPrecisePixels(int dimensionId)
        {
            return GetDimensionInPixels(dimensionId);
        }

        /// <summary>
        /// Returns the unrounded pixel size and does not cache it. For example, 7dp at density 1.5
        /// gives 10.5 here, where GetDimensionInPixels gives 11.
        /// </summary>
        public static float GetFloatDimensionInPrecisePixels(int dimensionId)
        {
            return Android.App.Application.Context.Resources.GetDimension(dimensionId);
        }

        /// <summary>
        /// Returns null when the language is not supported or its code is not listed. Codes must
        /// match exactly, so "de" or "EN" give null.
        /// </summary>
        public static int? GetFlagDrawableId(bool supported, string langString)
        {
            if (supported)
            {
                int? flagId = langString switch
                {
                    "DE" => Resource.Drawable.flag_germany,
                    "ES" => Resource.Drawable.flag_spain,
                    "FR" => Resource.Drawable.flag_france,
                    "IT" => Resource.Drawable.flag_italy,
                    "JA" => Resource.Drawable.flag_japan,
                    "KO" => Resource.Drawable.flag_korea,
                    "PT" => Resource.Drawable.flag_portugal,
                    "RU" => Resource.Drawable.flag_russia,
                    "TH" => Resource.Drawable.flag_thailand,
                    "TR" => Resource.Drawable.flag_turkey,
                    _ => null
                };

                return flagId;
            }
            else
            {
                return null;
            }

        }

        private static void _ExportPNG(string filename, Bitmap bitmap)
        {
            // Writes the file name plus .png into the personal folder from IFileAccessHelper, and
            // FileMode.Create replaces any existing file of that name. PNG is lossless, so the
            // quality value of 100 has no effect.
            var storageDirectory = ServiceContainer.Resolve<IFileAccessHelper>().GetSpecialFolderPersonal();

            var filePath = System.IO.Path.Combine(storageDirectory, filename + ".png");

            using (var stream = new FileStream(filePath, FileMode.Create))
            {
                bitmap.Compress(Bitmap.CompressFormat.Png, 100, stream);
            }

        }

        public static void ExportViewAsPNG(string filename, View view, float scale = 1f)
        {
            // A non-positive scale, or a view not yet laid out (zero width or height), exports
            // nothing and reports nothing.
            if (scale > 0 && view.Width > 0 && view.Height > 0)
            {
                // The bitmap is the view size times scale, truncated; for example, 200x101 at
                // scale 1.5 gives 300x151.
                using (var exportedImage = Bitmap.CreateBitmap((int)(view.Width * scale), (int)(view.Height * scale), Bitmap.Config.Argb8888))
                {
                    using (var canvas = new Canvas(exportedImage))
                    {
                        if (exportedImage != null)
                        {
                            canvas.Save();
                            // Scaling the canvas makes the view draw itself at full bitmap size,
                            // and Restore undoes the scale before the bitmap is saved.
                            canvas.Scale(scale, scale);

                            view.Draw(canvas);

                            canvas.Restore();

                            _ExportPNG(filename, exportedImage);
                        }
                    }
                }
            }
        }
    }
}

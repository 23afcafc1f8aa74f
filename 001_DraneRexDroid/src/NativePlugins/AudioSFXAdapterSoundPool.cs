using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Content.Res;
using Android.Media;
using DraneRex.Droid.Helpers;
using DraneRex.Shared.Audio;

namespace DraneRex.Droid.NativePlugins
{
    /// <summary>
    /// IAudioSFXAdapter over Android's SoundPool, with as many streams as channels. Clips are the
    /// app's .ogg assets, named without the extension. SOUND_LOADED is raised when SoundPool reports
    /// a clip loaded, which Android does after LoadSound has returned; a clip plays only from then.
    /// </summary>
    public class AudioSFXAdapterSoundPool : IAudioSFXAdapter
    {
        public event EventHandler SOUND_LOADED;

        private SoundPool soundPool;
        private readonly Dictionary<SoundClip, int> soundIds = new Dictionary<SoundClip, int>();
        private readonly List<int> streamIds = new List<int>();

        public AudioSFXAdapterSoundPool(int channelCount)
        {
            soundPool = new SoundPool(channelCount, Android.Media.Stream.Music, 0);
            soundPool.LoadComplete += SoundPool_LoadComplete;
        }

        private void SoundPool_LoadComplete(object sender, SoundPool.LoadCompleteEventArgs e)
        {
            // Status 0 is success.
            if (e.Status == 0)
            {
                SOUND_LOADED?.Invoke(this, EventArgs.Empty);
            }
        }

        public Task<bool> LoadSound(SoundClip clipName, string fileName, int priority)
        {
            using (AssetFileDescriptor afd = ResourceHelper.GetAudioAssetFileDescriptor(fileName))
            {
                soundIds[clipName] = soundPool.Load(afd, priority);
            }

            return Task.FromResult(soundIds[clipName] != 0);
        }

        public bool Play(SoundClip clipName, int priority)
        {
            if (soundPool == null || !soundIds.TryGetValue(clipName, out int soundId))
            {
                return false;
            }

            // 0 means SoundPool could not play it, for example before the clip finished loading.
            int streamId = soundPool.Play(soundId, 1f, 1f, priority, 0, 1f);
            if (streamId != 0)
            {
                streamIds.Add(streamId);
            }

            return streamId != 0;
        }

        public void StopAllSounds()
        {
            foreach (int streamId in streamIds)
            {
                soundPool?.Stop(streamId);
            }
            streamIds.Clear();
        }

        public void UnloadSounds()
        {
            foreach (int soundId in soundIds.Values)
            {
                soundPool?.Unload(soundId);
            }
            soundIds.Clear();
        }

        public void Dispose()
        {
            if (soundPool != null)
            {
                StopAllSounds();
                UnloadSounds();
                soundPool.LoadComplete -= SoundPool_LoadComplete;
                soundPool.Release();
                soundPool = null;
            }
        }
    }
}

/*
 * Keeps one platform sound-effect player for the app and loads the clips of one sound set into it.
 * Init fetches a player sized by the set's channel count, subscribes to its SOUND_LOADED event and
 * loads each clip in turn. The handler counts loads and raises SOUND_SET_LOADED once the count
 * reaches the set's size. PlayAudio plays a clip only when audio is not disabled in
 * MainConfig.Debug, the sound-effects setting is on and the clip belongs to the current set.
 * DestroyPlayer, reached through Unload, suspension and Refresh, tears the player down, and
 * Refresh and OnApplicationResumed rebuild it by running Init on a background task.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using DraneRex.Shared.ViewModels;
using DraneRex.Shared.Config;
using DraneRex.Shared.Interfaces;

namespace DraneRex.Shared.Audio
{
    public static class AudioSFXPlayer
    {
        static IAudioSFXAdapter? player;

        /// <summary>
        /// If Init runs without a set before any set has been given, this holds the enum's default
        /// value.
        /// </summary>
        static SoundSet CurrentSoundSet;

        static bool _isInErrorState;

        /// <summary>
        /// Set true only after an Init that loads files, and never reset here, so
        /// OnApplicationResumed re-creates the player even after suspension has destroyed it.
        /// </summary>
        public static bool IsLoaded;
        static int _loadedCount;

        public static event EventHandler? SOUND_SET_LOADED;

        public static async Task<bool> Init(SoundSet? soundSet = null)
        {
            if (MainConfig.Debug.IsAudioDisabled)
            {
                // Don't bother with audio files
            }
            else
            {
                _loadedCount = 0;

                if (soundSet != null)
                {
                    CurrentSoundSet = soundSet.Value;
                }

                player = ThisDevice.ResourceHelper.GetAudioSFXPlayer(_GetSoundChannelCount(CurrentSoundSet));
                // Subscribed before loading starts, so no load notification is missed.
                player.SOUND_LOADED += Player_SOUND_LOADED;

                await _LoadAudioFiles(CurrentSoundSet);

                IsLoaded = true;
            }

            return await Task.FromResult(true);
        }

        private static void Player_SOUND_LOADED(object? sender, EventArgs e)
        {
            ++_loadedCount;

            // Because the test is >=, every load event at or past the set's size raises
            // SOUND_SET_LOADED again, not just the first one. The sender passed is the count,
            // boxed.
            if (_loadedCount >= SoundMap.SoundSetCount(CurrentSoundSet))
            {
                // Inform any protagonist sound sets that they can start listening out for events
                SOUND_SET_LOADED?.Invoke(_loadedCount, new EventArgs());
            }
        }

        static int _GetSoundChannelCount(SoundSet set)
        {
            return (set == SoundSet.UNIT) ? 2 : 3;
        }

        public static void PlayAudio(SoundClip clip)
        {
            if ((MainConfig.Debug.IsAudioDisabled == false) && AppDataViewModel.GetBooleanSetting(AppOptionEnum.IsSoundEffectsEnabled) && (SoundMap.IsSoundSetContains(CurrentSoundSet, clip)))
            {
                // A null player also counts as failure, since null != true.
                if (player?.Play(clip, SoundMap.GetSoundFile(clip).Priority) != true)
                {
                    _isInErrorState = true;
                }
            }
        }

        public static async Task<bool> LoadNewSoundSet(SoundSet set)
        {
            // Asking for the current set does nothing. This method never creates a player, so when
            // none exists only CurrentSoundSet changes.
            if (set != CurrentSoundSet)
            {
                _loadedCount = 0;

                CurrentSoundSet = set;

                await _LoadAudioFiles(set);
            }

            return await Task.FromResult(true);
        }

        static async Task<bool> _LoadAudioFiles(SoundSet set)
        {
            if (player != null)
            {
                player.UnloadSounds();

                List<SoundClip> soundList = SoundMap.GetSoundSet(set);

                for (int i = 0; i < soundList.Count; ++i)
                {
                    SoundProperty soundFile = SoundMap.GetSoundFile(soundList[i]);

                    // Loads are awaited one at a time, in list order.
                    await player.LoadSound(soundList[i], soundFile.FileName, soundFile.Priority);
                }
            }

            return await Task.FromResult(true);
        }

        public static void StopAllSounds()
        {
            player?.StopAllSounds();
        }

        static void DestroyPlayer()
        {
            StopAllSounds();

            if (player != null)
            {
                player.SOUND_LOADED -= Player_SOUND_LOADED;
            }

            player?.Dispose();

            player = null;
        }

        public static void Refresh(SoundSet soundSet)
        {
            // Call when language and/or gender changes
            DestroyPlayer();

            if (player == null)
            {
                // Fire-and-forget: Refresh returns before loading finishes, and any exception from
                // Init is not observed here.
                Task.Run(() => Init(soundSet));
            }
        }

        // Destroys player but nothing else
        public static void Unload()
        {
            DestroyPlayer();
        }

        // This "resumes" the resource loader, creating a new player, "reusing" the old if I understand correctly
        public static void OnApplicationResumed()
        {
            if (IsLoaded)
            {
                Task.Run(() => Init());
            }
        }

        // Destroys player but nothing else
        public static void OnApplicationSuspended()
        {
            DestroyPlayer();
        }
    }
}

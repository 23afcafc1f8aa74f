/*
 * A single MediaPlayer, replaced by each Load, backs every member. While none is loaded, each
 * member does nothing or returns 0 or false. Volume, balance and loop live in fields so they carry
 * over to the next clip: the new player takes Looping from the field, and SetVolume applies volume
 * and balance after Prepare. Load prepares synchronously, so Play can start at once, and
 * PlaybackEnded passes on MediaPlayer's Completion.
 */
using System;
using System.IO;
using Android.Content.Res;
using Android.Media;
using DraneRex.Droid.Helpers;
using DraneRex.Shared.Interfaces;

namespace DraneRex.Droid.NativePlugins
{
    /// <summary>
    /// ISimpleAudioPlayer over Android's MediaPlayer, playing one clip from the app's assets. A name
    /// without an extension is the app's own .ogg clip.
    /// </summary>
    public class SimpleAudioPlayerImplementation : ISimpleAudioPlayer
    {
        public event EventHandler PlaybackEnded;

        private MediaPlayer player;
        private double volume = 0.5;
        private double balance = 0;
        private bool loop;

        /// <summary>
        /// MediaPlayer reports milliseconds; dividing by 1000.0 gives seconds, so 2500 becomes 2.5.
        /// </summary>
        public double Duration => player == null ? 0 : player.Duration / 1000.0;

        public double CurrentPosition => player == null ? 0 : player.CurrentPosition / 1000.0;

        public double Volume
        {
            get => volume;
            set
            {
                // Out-of-range values are clamped rather than rejected: 1.4 becomes 1 and -0.2
                // becomes 0.
                volume = Math.Clamp(value, 0, 1);
                SetVolume();
            }
        }

        public double Balance
        {
            get => balance;
            set
            {
                balance = Math.Clamp(value, -1, 1);
                SetVolume();
            }
        }

        public bool IsPlaying => player?.IsPlaying ?? false;

        public bool Loop
        {
            get => loop;
            set
            {
                loop = value;
                if (player != null)
                {
                    player.Looping = value;
                }
            }
        }

        public bool CanSeek => player != null;

        public bool Load(string fileName)
        {
            // The old player is unhooked and released first, so its Completion can no longer raise
            // PlaybackEnded.
            DeletePlayer();

            player = new MediaPlayer { Looping = loop };
            player.Completion += Player_Completion;

            // "intro.mp3" is opened as an asset path as it stands; "click" goes through
            // ResourceHelper.
            using (AssetFileDescriptor afd = Path.HasExtension(fileName)
                ? Android.App.Application.Context.Assets.OpenFd(fileName)
                : ResourceHelper.GetAudioAssetFileDescriptor(fileName))
            {
                player.SetDataSource(afd);
            }
            player.Prepare();
            SetVolume();

            // Failures throw from OpenFd, SetDataSource or Prepare, so the result is never false.
            return true;
        }

        public void Play()
        {
            if (player == null)
            {
                return;
            }
            // A clip that is playing starts again from the beginning.
            if (player.IsPlaying)
            {
                player.Pause();
                player.SeekTo(0);
            }
            player.Start();
        }

        public void Pause()
        {
            player?.Pause();
        }

        public void Stop()
        {
            // Pause and SeekTo(0) are used instead of MediaPlayer.Stop, which would need Prepare
            // again before the next Start.
            player?.Pause();
            player?.SeekTo(0);
        }

        public void Seek(double position)
        {
            // Seconds become milliseconds: 1.25 becomes 1250.
            player?.SeekTo((int)(position * 1000));
        }

        /// <summary>
        /// Balance lowers the other side: -1 leaves only the left channel.
        /// </summary>
        private void SetVolume()
        {
            // With volume 0.8 and balance 0.5, left is 0.8 × 0.5 = 0.4 and right is 0.8 × min(1,
            // 1.5) = 0.8.
            float left = (float)(volume * Math.Min(1, 1 - balance));
            float right = (float)(volume * Math.Min(1, 1 + balance));
            player?.SetVolume(left, right);
        }

        private void Player_Completion(object sender, EventArgs e)
        {
            PlaybackEnded?.Invoke(this, e);
        }

        private void DeletePlayer()
        {
            if (player != null)
            {
                player.Completion -= Player_Completion;
                // Stopped before Release so playback ends before the player's resources are freed.
                player.Stop();
                player.Release();
                player = null;
            }
        }

        public void Dispose()
        {
            DeletePlayer();
        }
    }
}

// Stand-in for Android.Media (MediaPlayer, SoundPool). No sound is rebuilt: playing a clip is printed
// as one line ("sound: <file>"). A clip lasts no time, so a MediaPlayer reports its completion on the
// main thread's next turn; a SoundPool sample is ready, and says so, on the main thread's next turn
// after it is loaded, as Android does.
using System;
using System.Collections.Generic;
using Android.Content.Res;
using Android.Runtime;

namespace Android.Media
{
    public enum Stream
    {
        Music = 3,
    }

    public class MediaPlayer : Java.Lang.Object
    {
        string fileName;

        public bool Looping { get; set; }
        public bool IsPlaying { get; private set; }
        public int Duration => 0;
        public int CurrentPosition => 0;

        public event EventHandler Completion;

        public void SetDataSource(AssetFileDescriptor afd) => fileName = afd.FileName;

        public void Prepare() { }

        public void Start()
        {
            Console.WriteLine($"sound: {fileName}");
            IsPlaying = true;
            AndroidHost.Post(() =>
            {
                if (IsPlaying && !Looping)
                {
                    IsPlaying = false;
                    Completion?.Invoke(this, EventArgs.Empty);
                }
            });
        }

        public void Pause() => IsPlaying = false;

        public void Stop() => IsPlaying = false;

        public void SeekTo(int msec) { }

        public void SetVolume(float leftVolume, float rightVolume) { }

        public void Release() => IsPlaying = false;
    }

    public class SoundPool : Java.Lang.Object
    {
        readonly Dictionary<int, string> samples = new Dictionary<int, string>();
        int lastSampleId, lastStreamId;

        public SoundPool(int maxStreams, Stream streamType, int srcQuality) { }

        public event EventHandler<LoadCompleteEventArgs> LoadComplete;

        public int Load(AssetFileDescriptor afd, int priority)
        {
            int sampleId = ++lastSampleId;
            string name = afd.FileName;
            AndroidHost.Post(() =>
            {
                lock (samples)
                {
                    samples[sampleId] = name;
                }
                LoadComplete?.Invoke(this, new LoadCompleteEventArgs(sampleId, 0));
            });
            return sampleId;
        }

        /// <summary>0 when the sample is not ready.</summary>
        public int Play(int soundID, float leftVolume, float rightVolume, int priority, int loop, float rate)
        {
            string name;
            lock (samples)
            {
                if (!samples.TryGetValue(soundID, out name))
                {
                    return 0;
                }
            }
            Console.WriteLine($"sound: {name}");
            return ++lastStreamId;
        }

        public void Stop(int streamID) { }

        public bool Unload(int soundID)
        {
            lock (samples)
            {
                return samples.Remove(soundID);
            }
        }

        public void Release()
        {
            lock (samples)
            {
                samples.Clear();
            }
        }

        public class LoadCompleteEventArgs : EventArgs
        {
            public LoadCompleteEventArgs(int sampleId, int status)
            {
                SampleId = sampleId;
                Status = status;
            }

            public int SampleId { get; }
            public int Status { get; }
        }
    }
}

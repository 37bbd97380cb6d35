// Stand-in for Unity's UnityEngine.Video: not Unity, only the members that src/ calls. A video
// "plays" for the length TagLibSharp reads from its file, in engine time (see README.md).
using System;

namespace UnityEngine.Video
{
    public enum VideoAspectRatio { NoScaling, FitVertically, FitHorizontally, FitInside, FitOutside, Stretch }

    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        public event EventHandler prepareCompleted, loopPointReached;

        string source;
        bool prepared;
        long preparedFrame = -1;
        double position;
        internal float volume = 1;

        public string url
        {
            get => source;
            set
            {
                if (value == source) return;
                Stop();
                source = value;
                prepared = false;
                length = 0;
            }
        }

        public double length { get; private set; }
        public bool isPlaying { get; private set; }
        public bool isPaused { get; private set; }
        public VideoAspectRatio aspectRatio { get; set; }

        /// <summary>
        /// Unity sets the given audio track's volume; here trackIndex is ignored and one volume
        /// stands for all tracks.
        /// </summary>
        public void SetDirectAudioVolume(ushort trackIndex, float volume) => this.volume = volume;

        /// <summary>
        /// Reads the length now and raises prepareCompleted on a later frame.
        /// </summary>
        public void Prepare()
        {
            if (ReadLength()) preparedFrame = Engine.frame;
        }

        public void Play()
        {
            // Unity prepares an unprepared player first and starts later; here the length is read
            // and playing starts in the same call.
            if (!prepared && !ReadLength()) return;
            isPlaying = true;
            isPaused = false;
        }

        public void Pause()
        {
            if (!isPlaying) return;
            isPlaying = false;
            isPaused = true;
        }

        public void Stop()
        {
            isPlaying = isPaused = false;
            position = 0;
        }

        internal override void OnFrame()
        {
            if (preparedFrame >= 0 && Engine.frame > preparedFrame)
            {
                preparedFrame = -1;
                prepareCompleted?.Invoke(this);
            }
            if (!isPlaying) return;
            position += Time.deltaTime;
            if (position < length) return;
            Stop();
            loopPointReached?.Invoke(this);
        }

        bool ReadLength()
        {
            try
            {
                using TagLib.File file = source.EndsWith(".mpeg4") ? TagLib.File.Create(source, "video/mp4", TagLib.ReadStyle.Average) : TagLib.File.Create(source);
                length = file.Properties.Duration.TotalSeconds;
                prepared = true;
            }
            catch (Exception e)
            {
                Debug.Log("VideoPlayer cannot read " + source + ": " + e.Message);
            }
            return prepared;
        }
    }
}

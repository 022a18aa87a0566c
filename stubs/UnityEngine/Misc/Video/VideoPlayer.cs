// Stand-in for UnityEngine.Video.VideoPlayer and VideoClip (Unity engine): a clip "plays" for its length in unscaled time, then ends; nothing is shown or heard.
using System.Collections.Generic;

namespace UnityEngine.Video
{
    public class VideoClip : Object
    {
        [SerializeField] private ulong m_FrameCount;
        [SerializeField] private double m_FrameRate;
        [SerializeField] private ushort m_AudioTrackCount;

        public ulong frameCount { get => m_FrameCount; set => m_FrameCount = value; }
        public double frameRate { get => m_FrameRate; set => m_FrameRate = value; }
        public double length => frameRate > 0 ? frameCount / frameRate : 0;
        public ushort audioTrackCount { get => m_AudioTrackCount; set => m_AudioTrackCount = value; }
    }

    // A MonoBehaviour (Unity has Behaviour) so that the player loop calls its Update, which ends playback.
    public class VideoPlayer : MonoBehaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        [SerializeField] private VideoClip m_Clip;
        [SerializeField] private float m_TargetCameraAlpha = 1f;
        private readonly Dictionary<ushort, float> directVolumes = new Dictionary<ushort, float>();
        private float startTime;

        public event EventHandler loopPointReached;

        public VideoClip clip { get => m_Clip; set => m_Clip = value; }
        public float targetCameraAlpha { get => m_TargetCameraAlpha; set => m_TargetCameraAlpha = Mathf.Clamp01(value); }
        public bool isPlaying { get; private set; }
        public ushort audioTrackCount => clip != null ? clip.audioTrackCount : (ushort)0;
        public bool canSetDirectAudioVolume => true;

        public void SetDirectAudioVolume(ushort trackIndex, float volume) => directVolumes[trackIndex] = Mathf.Clamp01(volume);

        public void Play()
        {
            isPlaying = true;
            startTime = Time.unscaledTime;
        }

        public void Stop() => isPlaying = false;

        // Ends after the clip's length, or on the next frame when the length is unknown.
        private void Update()
        {
            if (!isPlaying) return;
            double elapsed = Time.unscaledTime - startTime;
            if (elapsed <= 0 || elapsed < (clip != null ? clip.length : 0)) return;
            isPlaying = false;
            loopPointReached?.Invoke(this);
        }
    }
}

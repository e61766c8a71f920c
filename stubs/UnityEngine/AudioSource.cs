// Stand-in for UnityEngine.AudioSource: no sound is output; keeps the clip, settings and a play position that runs in real time.
namespace UnityEngine {
    public class AudioSource : Behaviour {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public int priority = 128;
        public float spatialBlend;

        private float pitchValue = 1f;
        private bool playing;
        private bool paused;
        private float position;
        private float lastTime;

        public float pitch { get => pitchValue; set { Advance(); pitchValue = value; } }
        public bool isPlaying { get { Advance(); return playing && !paused; } }

        /// Starts the clip from the beginning, or resumes it after Pause.
        public void Play() {
            Advance();
            if (clip == null) return;
            if (!(playing && paused)) position = 0f;
            playing = true;
            paused = false;
        }

        public void Pause() { Advance(); if (playing) paused = true; }
        public void Stop() { playing = false; paused = false; position = 0f; }

        /// Moves the play position on by the real time passed; a clip that is not looped stops at its end.
        private void Advance() {
            float now = Time.unscaledTime;
            if (playing && !paused && clip != null) {
                position += (now - lastTime) * System.Math.Abs(pitchValue);
                if (position >= clip.length) {
                    if (loop && clip.length > 0f) position %= clip.length;
                    else Stop();
                }
            }
            lastTime = now;
        }
    }
}

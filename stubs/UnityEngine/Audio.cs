// Stand-in for UnityEngine.AudioSource, AudioClip and Animator (Unity engine): they hold play flags, samples and parameters.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        float[] data = new float[0];

        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length { get { return frequency == 0 ? 0 : samples / (float)frequency; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, data = new float[lengthSamples * channels] };
        }

        public bool GetData(float[] values, int offsetSamples)
        {
            Array.Copy(data, offsetSamples * channels, values, 0, Math.Min(values.Length, data.Length - offsetSamples * channels));
            return true;
        }

        public bool SetData(float[] values, int offsetSamples)
        {
            Array.Copy(values, 0, data, offsetSamples * channels, Math.Min(values.Length, data.Length - offsetSamples * channels));
            return true;
        }
    }

    public class AudioSource : Behaviour
    {
        bool played;
        bool stopped;
        bool paused;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;
        public float pitch { get; set; } = 1;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float time { get; set; }
        /// <summary>
        /// Playback never advances here. time stays as set, and a clip without loop still counts as
        /// playing past its length, where Unity stops it at the end.
        /// </summary>
        public bool isPlaying { get { return (played || playOnAwake && !stopped) && !paused && clip != null && isActiveAndEnabled; } }

        public void Play()
        {
            played = true;
            paused = false;
            time = 0;
        }

        public void Stop()
        {
            played = false;
            stopped = true;
            paused = false;
            time = 0;
        }

        public void Pause() { paused = true; }
        public void UnPause() { paused = false; }
    }

    public class Animator : Behaviour
    {
        Dictionary<string, float> parameters = new Dictionary<string, float>();

        public float speed { get; set; } = 1;

        float Get(string name)
        {
            return parameters.TryGetValue(name, out float value) ? value : 0;
        }

        /// <summary>
        /// Any name is stored and read back, where Unity warns about a parameter the controller
        /// lacks. A trigger stays 1 here, as no transition consumes it.
        /// </summary>
        public void SetBool(string name, bool value) { parameters[name] = value ? 1 : 0; }
        public bool GetBool(string name) { return Get(name) != 0; }
        public void SetFloat(string name, float value) { parameters[name] = value; }
        public float GetFloat(string name) { return Get(name); }
        public void SetInteger(string name, int value) { parameters[name] = value; }
        public int GetInteger(string name) { return (int)Get(name); }
        public void SetTrigger(string name) { parameters[name] = 1; }

        protected internal override void CopyState(Component source)
        {
            base.CopyState(source);
            parameters = new Dictionary<string, float>(((Animator)source).parameters);
        }
    }
}

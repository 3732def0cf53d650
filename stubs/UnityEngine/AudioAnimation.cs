// Plain stand-in for the Unity engine, written from this project's calls: sound and animation.
// No sound is made and no animation runs; the stand-in records what plays and what the animator holds.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        // Stand-in only: a named placeholder.
        public AudioClip(string name) { this.name = name; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool isPlaying { get; private set; }

        // Stand-in only: names of the clips played with PlayOneShot, in order.
        public List<string> Played = new List<string>();

        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void Pause() { isPlaying = false; }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip == null)
            {
                Debug.LogError("PlayOneShot was called with a null AudioClip.");
                return;
            }
            Played.Add(clip.name);
        }
    }

    public class Avatar : Object { }

    public struct AnimatorStateInfo
    {
        public int nameHash;
    }

    // Holds parameters, layer weights and each layer's current state; never in transition.
    public class Animator : Behaviour
    {
        public Avatar avatar;

        private Dictionary<string, bool> bools = new Dictionary<string, bool>();
        private Dictionary<string, float> floats = new Dictionary<string, float>();
        private Dictionary<int, float> layerWeights = new Dictionary<int, float>();
        private Dictionary<int, int> layerStates = new Dictionary<int, int>();

        public void SetBool(string name, bool value) { bools[name] = value; }
        public bool GetBool(string name) { bool v; return bools.TryGetValue(name, out v) && v; }

        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) { float v; return floats.TryGetValue(name, out v) ? v : 0f; }

        public void SetLayerWeight(int layerIndex, float weight) { layerWeights[layerIndex] = weight; }
        public float GetLayerWeight(int layerIndex) { float v; return layerWeights.TryGetValue(layerIndex, out v) ? v : 0f; }

        // stateName is the full path the game hashes, e.g. "Upper Layer.u_stand_idle1".
        public void Play(string stateName, int layer) { layerStates[layer] = StringToHash(stateName); }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            int hash;
            return new AnimatorStateInfo { nameHash = layerStates.TryGetValue(layerIndex, out hash) ? hash : 0 };
        }

        public bool IsInTransition(int layerIndex) { return false; }

        // FNV-1a over the string's characters: the same value on every run.
        public static int StringToHash(string name)
        {
            uint hash = 2166136261;
            foreach (char c in name)
            {
                hash = (hash ^ c) * 16777619;
            }
            return (int)hash;
        }
    }
}

// Stand-in for the Unity engine: legacy Animation; Play marks a clip playing for its length (nothing moves).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animation : Behaviour
    {
        // The clips and their names are copied by Instantiate; the play states are each copy's own.
        private List<AnimationClip> m_clips = new List<AnimationClip>();
        private List<string> m_names = new List<string>();
        private readonly Dictionary<string, AnimationState> m_states = new Dictionary<string, AnimationState>();

        // The default clip, played by Play(); it counts as one of the clips, under its own name.
        public AnimationClip clip { get; set; }

        public AnimationState this[string name]
        {
            get
            {
                AnimationState state;
                if (!m_states.TryGetValue(name, out state))
                {
                    int i = m_names.LastIndexOf(name);
                    AnimationClip c = i >= 0 ? m_clips[i] : clip != null && clip.name == name ? clip : null;
                    if (c == null)
                    {
                        return null;
                    }
                    state = m_states[name] = new AnimationState(c);
                }
                return state;
            }
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            m_clips.Add(clip);
            m_names.Add(newName);
            m_states.Remove(newName);
        }

        public bool isPlaying
        {
            get
            {
                foreach (AnimationState state in m_states.Values)
                {
                    if (state.playing)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public bool IsPlaying(string name)
        {
            AnimationState state = this[name];
            return state != null && state.playing;
        }

        // The states of the default clip and of the added clips.
        public IEnumerator<AnimationState> GetEnumerator()
        {
            List<string> names = new List<string>();
            if (clip != null)
            {
                names.Add(clip.name);
            }
            foreach (string name in m_names)
            {
                if (!names.Contains(name))
                {
                    names.Add(name);
                }
            }
            foreach (string name in names)
            {
                yield return this[name];
            }
        }

        public bool Play()
        {
            return clip != null && Play(clip.name);
        }

        // All clips are on one layer, so both play modes stop the others. A state still playing goes on.
        public bool Play(string animation, PlayMode mode = PlayMode.StopSameLayer)
        {
            AnimationState state = this[animation];
            if (state == null)
            {
                return false;
            }
            foreach (AnimationState other in m_states.Values)
            {
                if (other != state)
                {
                    other.clock.Stop();
                }
            }
            state.clock.Play(!state.playing);
            return true;
        }

        public void CrossFade(string animation, float fadeLength = 0.3f, PlayMode mode = PlayMode.StopSameLayer)
        {
            Play(animation, mode);
        }
    }
}

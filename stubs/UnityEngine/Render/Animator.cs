// Stand-in for the Unity engine: Animator keeping its parameters, layer weights and current state (no state machine runs).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// No state machine runs here: a trigger stays set until ResetTrigger, where Unity clears it
    /// when a transition uses it, and the state given to Play is reported at once, where Unity
    /// reports it only after the next update.
    /// </summary>
    public class Animator : Behaviour
    {
        private readonly Dictionary<int, object> m_params = new Dictionary<int, object>();
        private readonly Dictionary<int, float> m_layerWeights = new Dictionary<int, float>();
        private readonly Dictionary<int, string> m_states = new Dictionary<int, string>();
        private Vector3 m_lookAtPosition;

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1f;
        public bool applyRootMotion { get; set; }
        public AnimatorUpdateMode updateMode { get; set; }

        // Unity's hash of a name: its CRC-32.
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
                }
            }
            return (int)~crc;
        }

        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
        public void SetTrigger(int id) { m_params[id] = true; }
        public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }
        public void ResetTrigger(int id) { m_params[id] = false; }
        public void SetBool(int id, bool value) { m_params[id] = value; }
        public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }
        public void SetFloat(int id, float value) { m_params[id] = value; }

        // Moves the value toward the target, taking about dampTime to get there.
        public void SetFloat(int id, float value, float dampTime, float deltaTime)
        {
            object old;
            float current = m_params.TryGetValue(id, out old) && old is float ? (float)old : 0f;
            m_params[id] = dampTime > 0f ? current + (value - current) * deltaTime / (dampTime + deltaTime) : value;
        }

        public void SetLayerWeight(int layerIndex, float weight)
        {
            m_layerWeights[layerIndex] = weight;
        }

        public void SetLookAtPosition(Vector3 lookAtPosition)
        {
            m_lookAtPosition = lookAtPosition;
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            m_states[Mathf.Max(layer, 0)] = stateName;
        }

        private string StateOf(int layerIndex)
        {
            string state;
            return m_states.TryGetValue(layerIndex, out state) ? state : null;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(StateOf(layerIndex));
        }

        // The clip the controller holds under the current state's name, if any.
        public AnimationInfo[] GetCurrentAnimationClipState(int layerIndex)
        {
            string state = StateOf(layerIndex);
            AnimationClip clip = state != null && runtimeAnimatorController != null ? runtimeAnimatorController.ClipFor(AnimatorStateInfo.ShortName(state)) : null;
            return clip != null ? new AnimationInfo[] { new AnimationInfo(clip, 1f) } : new AnimationInfo[0];
        }
    }
}

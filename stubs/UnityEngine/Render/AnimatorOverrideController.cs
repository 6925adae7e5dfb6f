// Stand-in for the Unity engine: AnimatorOverrideController replacing clips of another controller by name.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        private readonly Dictionary<string, AnimationClip> m_overrides = new Dictionary<string, AnimationClip>();

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        // Indexed by the name of an original clip.
        public AnimationClip this[string name]
        {
            set { m_overrides[name] = value; }
        }

        // The original clip of that state, replaced by its override if it has one.
        internal override AnimationClip ClipFor(string name)
        {
            AnimationClip original = runtimeAnimatorController != null ? runtimeAnimatorController.ClipFor(name) : null, clip;
            return original != null && m_overrides.TryGetValue(original.name, out clip) ? clip : original;
        }
    }
}

// Stand-in for the Unity engine's Animator: named float, bool and trigger parameters that keep the
// values set on them. The host declares the parameters, as an animator controller would.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType { Float = 1, Bool = 4, Trigger = 9 }

    public sealed class AnimatorControllerParameter
    {
        public string name;
        public AnimatorControllerParameterType type;
        public int nameHash => Animator.StringToHash(name);
    }

    public sealed class Animator : Behaviour
    {
        private readonly List<AnimatorControllerParameter> declared = new List<AnimatorControllerParameter>();
        private readonly Dictionary<int, object> values = new Dictionary<int, object>();
        public AnimatorControllerParameter[] parameters => declared.ToArray();
        public void AddParameter(string name, AnimatorControllerParameterType type) => declared.Add(new AnimatorControllerParameter { name = name, type = type });
        /// <summary>A stable 32-bit hash of the name (FNV-1a).</summary>
        public static int StringToHash(string name) { unchecked { uint hash = 2166136261; foreach (char c in name) hash = (hash ^ c) * 16777619; return (int)hash; } }
        private bool Has(int id, AnimatorControllerParameterType type) => declared.Any(p => p.nameHash == id && p.type == type);
        public void SetFloat(int id, float value) { if (Has(id, AnimatorControllerParameterType.Float)) values[id] = value; }
        public void SetBool(int id, bool value) { if (Has(id, AnimatorControllerParameterType.Bool)) values[id] = value; }
        public void SetTrigger(string name) { int id = StringToHash(name); if (Has(id, AnimatorControllerParameterType.Trigger)) values[id] = true; }
    }
}

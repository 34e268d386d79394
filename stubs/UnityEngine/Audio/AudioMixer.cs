// Stand-in for Unity's UnityEngine.Audio.AudioMixer: keeps its exposed parameters' values; mixes nothing.
// Its constructor is public so that the host can make one (Unity's is not).
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            values[name] = value;
            return true;
        }

        /// <summary>The value last set; false (and 0) for a name never set.</summary>
        public bool GetFloat(string name, out float value)
        {
            return values.TryGetValue(name, out value);
        }
    }
}

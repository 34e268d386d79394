// Stand-in for Unity's UnityEngine.Audio.AudioMixer: takes its exposed parameters' values; mixes nothing.
// Its constructor is public so that the host can make one (Unity's is not).
namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        public bool SetFloat(string name, float value)
        {
            return true;
        }
    }
}

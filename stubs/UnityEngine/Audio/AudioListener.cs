// Stand-in for Unity's UnityEngine.AudioListener (the engine is not on this machine): nothing is
// heard; the component keeps its enabled state.
namespace UnityEngine
{
    public class AudioListener : Behaviour
    {
    }
}

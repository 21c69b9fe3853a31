// Stand-in for the Unity engine's web requests (UnityEngine.Networking): 004 only names the namespace.
namespace UnityEngine.Networking
{
    public class UnityWebRequest
    {
    }
}

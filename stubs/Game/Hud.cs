// Stand-in for the game's cameras and HUD: the HUD camera whose children hold the HUD, the game
// camera's controller, the screen fader, the bind orb frame, and EventRegister, which passes a
// named game event to the state machines of the objects registered for it.
using UnityEngine;

public class GameCameras : MonoBehaviour
{
    public static GameCameras instance { get; private set; }

    public Camera hudCamera;

    public GameObject hudCanvas;

    private void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        if (instance == this) instance = null;
    }

    public void HUDIn() => hudCanvas.SetActive(true);
}

public class CameraController : MonoBehaviour
{
    public void SnapTo(float x, float y) => transform.position = new Vector3(x, y, transform.position.z);
}

public static class ScreenFaderUtils
{
    private static Color _colour = new(0f, 0f, 0f, 0f);

    public static Color GetColour() => _colour;

    /// <summary>Nothing is drawn, so the fade lands on its colour at once.</summary>
    public static void Fade(Color startColour, Color endColour, float duration) => _colour = endColour;
}

public static class BindOrbHudFrame
{
    public static bool ForceNextInstant;
}

public enum EventRegisterEvents
{
    RegeneratedSilkChunk,
    BreakHeroCorpse
}

public class EventRegister : MonoBehaviour
{
    public string subscribedEvent;

    public static void SendEvent(string eventName)
    {
        foreach (var register in FindObjectsOfType<EventRegister>())
            if (register.subscribedEvent == eventName)
                foreach (var fsm in register.GetComponents<PlayMakerFSM>())
                    fsm.SendEvent(eventName);
    }

    public static void SendEvent(EventRegisterEvents eventName) => SendEvent(eventName.ToString());
}

// Stand-in for the game's cameras object, which also brings the HUD in and out.
using UnityEngine;

public class GameCameras : MonoBehaviour
{
    public static GameCameras instance { get; private set; }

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

// Stand-in for the game's respawn marker: where and how the hero comes back after a death.
using TeamCherry.SharedUtils;
using UnityEngine;

public class RespawnMarker : MonoBehaviour
{
    public bool respawnFacingRight;

    public bool customWakeUp;

    public OverrideFloat customFadeDuration;

    public OverrideMapZone overrideMapZone;
}

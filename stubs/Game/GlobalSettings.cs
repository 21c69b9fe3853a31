// Stand-in for the game's GlobalSettings namespace: the shared assets it points to, set by the
// game's settings (here by whoever builds the game).
using UnityEngine;

namespace GlobalSettings
{
    public static class Audio
    {
        public static AudioSource DefaultUIAudioSourcePrefab;

        public static AudioEvent InventorySelectionMoveSound;
    }

    public static class Gameplay
    {
        public static ToolCrest CursedCrest;
    }
}

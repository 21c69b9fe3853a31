// Stand-in for the game's GlobalSettings namespace: the shared assets and tools it points to, set by
// the game's settings (here by whoever builds the game).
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

        public static ToolItem MusicianCharmTool { get; } = new();
    }
}

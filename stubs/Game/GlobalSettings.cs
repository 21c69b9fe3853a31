// Stand-in for the game's GlobalSettings: the gameplay tools the mods ask about.
namespace GlobalSettings
{
    public static class Gameplay
    {
        public static ToolItem MusicianCharmTool { get; } = new();
    }
}

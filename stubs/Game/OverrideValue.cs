// Stand-in for the game's optional overrides: a value that counts only when enabled.
namespace TeamCherry.SharedUtils
{
    public class OverrideValue<T>
    {
        public bool IsEnabled;

        public T Value;
    }

    public class OverrideFloat : OverrideValue<float>
    {
    }

    public class OverrideMapZone : OverrideValue<GlobalEnums.MapZone>
    {
    }
}

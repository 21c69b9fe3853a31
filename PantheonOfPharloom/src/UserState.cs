/*
 * Holds a scene, a marker and hero item state, fixed after initialization.
 */
namespace PantheonOfPharloom;

internal class UserState
{
    public string            Scene  { get; init; }
    public string            Marker { get; init; }
    public HeroItemsState    Items  { get; init; }
}

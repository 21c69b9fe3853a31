/*
 * Enumerates four pantheon kinds: Pharloom, Citadel, Abyss and Silksong.
 */
namespace PantheonOfPharloom;

internal enum PantheonType
{
    Pharloom,
    Citadel,
    Abyss,
    Silksong,
}

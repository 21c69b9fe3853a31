/*
 * Enumerates three challenge modes: Normal, DoubleDamage and Hitless.
 */
namespace PantheonOfPharloom;

public enum ChallengeMode
{
    Normal,
    DoubleDamage,
    Hitless,
}

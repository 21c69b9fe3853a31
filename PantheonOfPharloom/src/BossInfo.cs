/*
 * Holds one boss's display name, journal record name and list of encounters to fight.
 */
using System.Collections.Generic;
using BepInEx;

namespace PantheonOfPharloom;

public struct BossInfo
{
    // name string
    public string Name { get; init; }
    // journal recordDef string
    public string JournalRecordName { get; init; }
    public List<Encounter> Encounters { get; init; }
}

/*
 * Holds an ordered copy of the encounters with a cursor that starts at -1. TryGetNext moves the
 * cursor and fails once it steps one past the end, while TryPeekNext looks ahead without moving
 * it. Current and Previous index at the cursor and one behind it. Sequence-wide hooks are stored
 * alongside for the controller to invoke.
 */
using System;
using System.Collections.Generic;
using GlobalSettings;
using UnityEngine.SceneManagement;

namespace PantheonOfPharloom;

public class BossRushSequence
{
    private readonly List<Encounter> _encounters;
    public readonly Action BeforeEncounter;
    public readonly Action AfterEncounter;
    public readonly Action Cleanup;
    private int _encounterIndex;

    public bool IsFirstInSequence => _encounterIndex == 0;

    public BossRushSequence(IEnumerable<Encounter> encounters, Action beforeEncounter=null, Action afterEncounter=null, Action cleanup=null)
    {
        _encounters = new List<Encounter>(encounters);
        BeforeEncounter = beforeEncounter;
        AfterEncounter = afterEncounter;
        Cleanup = cleanup;
        // Starting at -1 makes the first TryGetNext land on index 0, where IsFirstInSequence is
        // true.
        _encounterIndex = -1;
    }

    public bool TryGetNext(out Encounter next)
    {
        _encounterIndex += 1;
        // Equality test: with 2 encounters, calls yield indices 0 and 1, then 2 returns false.
        if (_encounterIndex == _encounters.Count)
        {
            next = default;
            return false;
        }
        
        next = _encounters[_encounterIndex];
        return true;
    }

    public bool TryPeekNext(out Encounter next)
    {
        if (_encounterIndex + 1 >= _encounters.Count)
        {
            next = default;
            return false;
        }
        
        next = _encounters[_encounterIndex + 1];
        return true;
    }

    /// <summary>
    /// Returns the encounter one behind the cursor; at index 0 there is none.
    /// </summary>
    public Encounter Previous()
    {
        return _encounters[_encounterIndex - 1];
    }

    public Encounter Current()
    {
        return _encounters[_encounterIndex];
    }
}

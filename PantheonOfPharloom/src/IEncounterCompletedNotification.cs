/*
 * Contract for types that raise a parameterless event once an encounter completes.
 */
using System;

namespace PantheonOfPharloom;

public interface IEncounterCompletedNotification
{
    event Action OnEncounterCompleted;
}

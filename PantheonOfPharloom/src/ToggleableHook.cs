/*
 * Wraps a Harmony patch of one target method that can be switched on and off repeatedly; Enable
 * creates a fresh Harmony instance, named from the target and prefix method names, and patches,
 * while Disable unpatches everything under that instance's id.
 */
using System;
using System.Reflection;
using HarmonyLib;

namespace PantheonOfPharloom;

public class ToggleableHook : IDisposable
{
    private Harmony _hook;

    private readonly MethodInfo _target;
    private readonly MethodInfo _prefix;
    private readonly MethodInfo _postfix;
    private bool _enabled;

    public ToggleableHook(
        MethodInfo target,
        MethodInfo prefix,
        MethodInfo postfix = null,
        bool enabled = false
    )
    {
        // Target and prefix are required and throw when null; the postfix is optional.
        _target  = target ?? throw new ArgumentNullException(nameof(target));
        _prefix  = prefix ?? throw new ArgumentNullException(nameof(prefix));
        _postfix = postfix;

        // Starting disabled makes the constructor's Enable call actually patch instead of
        // returning early.
        _enabled = false;

        if (enabled)
        {
            Enable();
        }
    }

    public void Enable()
    {
        // Repeated Enable or Disable calls are no-ops, so patches are never applied twice.
        if (_enabled)
        {
            return;
        }

        _hook = new Harmony($"soltetro.pop.{_target.Name}.{_prefix.Name}");
        _hook.Patch(_target, _prefix, _postfix is null ? null : new HarmonyMethod(_postfix));
        _enabled = true;
    }

    public void Disable()
    {
        if (!_enabled)
        {
            return;
        }

        // Removes the prefix and any postfix registered under this hook's id.
        _hook.UnpatchAll(_hook.Id);
        _hook    = null;
        _enabled = false;
    }

    public void Dispose()
    {
        Disable();
    }
}

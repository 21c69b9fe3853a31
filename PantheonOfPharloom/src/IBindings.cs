/*
 * Contract for a binding set that can be applied and later restored.
 */
namespace PantheonOfPharloom;

public interface IBindings
{
    void ApplyBindings();
    void RestoreBindings();
}

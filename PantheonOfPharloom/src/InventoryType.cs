/*
 * Enumerates two inventory kinds shown by the mod: Bosses and BossRush.
 */
namespace PantheonOfPharloom;

public enum InventoryType
{
    Bosses,
    BossRush,
}

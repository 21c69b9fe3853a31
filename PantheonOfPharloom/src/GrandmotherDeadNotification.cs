namespace PantheonOfPharloom;

/// <summary>
/// The encounter carries no boss path, so the boss it names is watched here through the usual
/// death notification.
/// </summary>
internal class GrandmotherDeadNotification : BossDeathNotification
{
    private void Awake()
    {
        bossPaths = ["Silk Boss"];
    }
}

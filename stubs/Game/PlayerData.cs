// Stand-in for the game's save data of the player: plain fields.
using System.Runtime.CompilerServices;

public class PlayerData
{
    public static PlayerData instance { get; set; } = new();

    public int health;

    public int maxHealth;

    public int healthBlue;

    public int silk;

    public int CurrentSilkMax;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void TakeHealth(int amount, bool hasBlueHealth, bool allowFracturedMaskBreak)
    {
        if (hasBlueHealth)
        {
            int blue = System.Math.Min(amount, healthBlue);
            healthBlue -= blue;
            amount -= blue;
        }
        health -= amount;
    }
}

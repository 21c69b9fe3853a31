// Stand-in for the game's save data of the player: plain fields.
using System;
using System.Collections.Generic;

public class PlayerData
{
    public static PlayerData instance { get; set; } = new();

    public int health;

    public string respawnScene;

    public string respawnMarkerName;

    public int tempRespawnType;

    public string tempRespawnScene;

    public string tempRespawnMarker;

    public bool isInventoryOpen;

    public List<ToolItem> Tools = new();

    public void TakeHealth(int amount, bool hasBlueHealth, bool allowFracturedMaskBreak)
    {
        health = Math.Max(health - amount, 0);
    }
}

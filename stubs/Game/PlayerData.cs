// Stand-in for the game's save data of the player: plain fields.
using System.Runtime.CompilerServices;
using UnityEngine;

public class PlayerData
{
    public static PlayerData instance { get; set; } = new();

    public int health = 5;
    public int maxHealth = 5;
    public int healthBlue;
    public int silk;
    public int silkMax = 9;
    public int CurrentSilkMax => silkMax;
    public int geo;
    public int ShellShards;
    public int nailUpgrades;
    public int ToolKitUpgrades;
    public int ToolPouchUpgrades;
    public string CurrentCrestID = "";
    public string PreviousCrestID = "";
    public string respawnScene = "";
    public string respawnMarkerName = "";
    public int tempRespawnType;
    public string tempRespawnScene = "";
    public string tempRespawnMarker = "";
    public string HeroCorpseScene = "";
    public ToolItemsData Tools = new();
    public ToolCrestsData ToolEquips = new();
    public QuestCompletionData QuestCompletionData = new();

    public bool isInventoryOpen, disableInventory, disablePause, isInvincible, blackThreadWorld;
    public bool hasDash, hasBrolly, hasDoubleJump, hasHarpoonDash, hasSuperJump, hasWalljump, hasNeedolin, HasBoundCrestUpgrader;
    public bool bellShrineBellhart, bellShrineBoneForest, bellShrineEnclave, bellShrineGreymoor, bellShrineShellwood, bellShrineWilds;
    public bool BelltownFurnishingDesk, BelltownFurnishingFairyLights, BelltownFurnishingGramaphone, BelltownFurnishingSpa, BelltownFurnishingSpaAvailable;
    public bool defeatedAntQueen, defeatedBellBeast, defeatedBoneFlyerGiant, defeatedBoneFlyerGiantGolemScene, defeatedCoralDrillerSolo,
        defeatedCoralDrillers, defeatedLace1, defeatedLaceTower, defeatedLastJudge, defeatedMossMother, defeatedSongGolem, defeatedVampireGnatBoss;
    public bool encounteredAntTrapper, encounteredBellBeast, encounteredCrowCourt, encounteredLace1, encounteredLace1Grotto,
        encounteredLaceBlastedBridge, encounteredLaceTower, encounteredLastJudge, encounteredMossMother, encounteredPhantom, encounteredSpinner,
        encounteredTormentedTrobbio, encounteredTrobbio, EncounteredLostLace;
    public bool BlueScientistDead, collectedWardBossKey, garmondBlackThreadDefeated, garmondInLibrary, mapperMentorConvo, mapperSparIntro;

    /// <summary>Blue health goes first, then the rest from health.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void TakeHealth(int amount, bool hasBlueHealth, bool allowFracturedMaskBreak)
    {
        var blue = hasBlueHealth ? Mathf.Min(healthBlue, amount) : 0;
        healthBlue -= blue;
        health = Mathf.Max(0, health - (amount - blue));
    }

    /// <summary>A bool field by its name; false for a name that is no bool field.</summary>
    public bool GetBool(string boolName) => typeof(PlayerData).GetField(boolName)?.GetValue(this) is true;

    /// <summary>Sets a bool field by its name; a name that is no bool field is ignored.</summary>
    public void SetBool(string boolName, bool value)
    {
        var field = typeof(PlayerData).GetField(boolName);
        if (field?.FieldType == typeof(bool)) field.SetValue(this, value);
    }
}

using System.Collections.Generic;
using TMPro;
using UnityEngine;
namespace PantheonOfPharloom;
// a clickable menu button with basic features such as text label and icon
// additionally it has a "mode" attribute such that it can be clicked repeatedly to cycle between modes

public partial class ChallengeButton : MonoBehaviour
{
    // cycle from normal -> doubled -> hitless -> undamaged -> normal
    public static ChallengeMode NextDifficulty(ChallengeMode mode)
    {
        // Undamaged is offered only while it is the current mode and its record is collected, so
        // from any other mode the cycle never reaches it.
        var names = new List<ChallengeMode>
        {
            ChallengeMode.Normal,
            ChallengeMode.DoubleDamage,
            ChallengeMode.Hitless,
        };
        if (mode == ChallengeMode.Undamaged && Utils.UndamagedRecordCollected()) names.Add(ChallengeMode.Undamaged);
        int current_index = names.IndexOf(mode);
        // IndexOf gives -1 for a mode not in the list, which wraps to index 0, so an unlisted mode
        // steps to Normal.
        return names[(current_index + 1) % names.Count];
    }
    public static ChallengeMode PreviousDifficulty(ChallengeMode mode)
    {
        var names = new List<ChallengeMode>
        {
            ChallengeMode.Normal,
            ChallengeMode.DoubleDamage,
            ChallengeMode.Hitless,
        };
        if (mode == ChallengeMode.Undamaged && Utils.UndamagedRecordCollected()) names.Add(ChallengeMode.Undamaged);
        int current_index = names.IndexOf(mode);
        // C# % keeps the sign of the dividend, so adding Count and taking % again keeps the index
        // in range; from Normal with three modes, (-1 % 3 + 3) % 3 = 2, giving Hitless.
        return names[((current_index - 1) % names.Count + names.Count) % names.Count];
    }
    // attach this with AddComponent<ChallengeButton>()
    private void Awake()
    {
        // Every button starts at Normal; the shown mode is set later through SetMode.
        mode = ChallengeMode.Normal;
        TMP_Text text = transform.Find("Challenge Text").GetComponent<TMPro.TextMeshPro>();
        if (text == null)
        {
            PopLogger.Log("couldnt find text object");
        }
        else
        {
            TMP_Text colored_text = text.GetComponent<TMPro.TextMeshPro>();
            if (colored_text == null)
            {
                PopLogger.Log("couldnt find colored text object");
            }
            else
            {
                // Rich text is needed for the <color=...> tags that SetMode writes into the label.
                colored_text.richText = true;
            }
        }
    }
    public void SetMode(ChallengeMode mode)
    {
        var text = gameObject.transform.Find("Challenge Text").gameObject.GetComponent<TMPro.TextMeshPro>();
        var icon = transform.Find("Challenge Menu Icon").GetComponent<SpriteRenderer>();
        // The lookup tables are rebuilt on every call, so each mode must have an entry in all
        // three tables or the indexer below throws.
        mode_to_text = new Dictionary<ChallengeMode, string>
        {
            { ChallengeMode.Normal, $"<color={RED_TEXT}>Normal</color>" },
            { ChallengeMode.DoubleDamage, $"<color={YELLOW_TEXT}>Strong</color>" },
            { ChallengeMode.Hitless, $"<color={PURPLE_TEXT}>Immaculate</color>" },
            { ChallengeMode.Undamaged, $"<color={BLACK_TEXT}>Undamaged</color>" },
        };
        mode_to_color = new Dictionary<ChallengeMode, Color>
        {
            { ChallengeMode.Normal, new Color(1f, 0.2f, 0.2f) },
            { ChallengeMode.DoubleDamage, new Color(1f, 0.61f, 0.22f) },
            { ChallengeMode.Hitless, new Color(0.91f, 0.51f, 0.91f) },
            { ChallengeMode.Undamaged, new Color(1f, 1f, 1f) },
        };
        mode_to_icon = new Dictionary<ChallengeMode, Texture2D>
        {
            { ChallengeMode.Normal, ResourceLoader.LoadedTextures["red_challenge"] },
            { ChallengeMode.DoubleDamage, ResourceLoader.LoadedTextures["gold_challenge"] },
            { ChallengeMode.Hitless, ResourceLoader.LoadedTextures["purple_challenge"] },
            { ChallengeMode.Undamaged, ResourceLoader.LoadedTextures["black_challenge"] },
        };

        // Only the label and icon change here; mode_to_color is filled but not read in this
        // method.
        text.SetText(mode_to_text[mode]);
        icon.sprite = ResourceLoader.Get2DSprite(mode_to_icon[mode]);
    }
}

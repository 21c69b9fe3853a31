/*
 * Displays and cycles one challenge button's difficulty. Start finds the type text and icon
 * counter under the button. SetMode then writes the label, color and counter fill for a mode, and
 * the static Next and Previous helpers step through the modes with wraparound.
 */
using System;
using TMProOld;
using UnityEngine;
using UnityEngine.UI;

namespace PantheonOfPharloom;

public class ChallengeButton : MonoBehaviour
{
    private static readonly int MODES = 3;
    private ChallengeMode _mode = ChallengeMode.Normal;
    public ChallengeMode Mode => _mode;

    SpriteRenderer _icon;
    TextMeshPro _type;
    IconCounter _counter;

    void Start()
    {
        _icon = transform.Find("Main Quest/Group/Icon").gameObject.GetComponent<SpriteRenderer>();
        _type = transform.Find("Main Quest/Group/Text Type").gameObject.GetComponent<TextMeshPro>();
        _counter = transform.Find("Main Quest/Group/Amount Icons").gameObject.GetComponent<IconCounter>();
        _counter.gameObject.SetActive(true);

        SetMode(ChallengeMode.Normal);
        // The counter shows MODES slots with the first one filled, which matches Normal.
        _counter.SetMaxComplete(MODES);
        _counter.SetCurrent(1);
        _counter.UpdateStates();
    }

    public void SetMode(ChallengeMode mode)
    {
        _mode = mode;
        switch (mode)
        {
            case ChallengeMode.Normal:
                _type.color = Colors.Bronze;
                _type.text = "ATTUNED";
                _counter.SetCurrent(1);
                _counter.SetColor(Colors.Bronze);
                break;
            case ChallengeMode.DoubleDamage:
                _type.color = Colors.Silver;
                _type.text = "ASCENDED";
                _counter.SetCurrent(2);
                _counter.SetColor(Colors.Silver);
                break;
            case ChallengeMode.Hitless:
                _type.color = Colors.Gold;
                _type.text = "RADIANT";
                _counter.SetCurrent(3);
                _counter.SetColor(Colors.Gold);
                break;
        }
    }

    public static ChallengeMode NextDifficulty(ChallengeMode mode)
    {
        // Modes are stepped as ints from 0 to MODES-1: from 2, (2 + 1) % 3 gives 0.
        return (ChallengeMode)(((int)mode + 1) % MODES);
    }

    public static ChallengeMode PreviousDifficulty(ChallengeMode mode)
    {
        // Adding MODES keeps the value non-negative before %, since C# % keeps the sign: from 0,
        // (0 - 1 + 3) % 3 gives 2.
        return (ChallengeMode)(((int)mode - 1 + MODES) % MODES);
    }
}

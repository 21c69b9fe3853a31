// Stand-in for the game's quests: found by name among the loaded quest objects.
using System.Linq;
using UnityEngine;

public class FullQuestBase : ScriptableObject
{
    public Sprite popupIcon;

    public Sprite GetPopupIcon() => popupIcon;
}

public static class QuestManager
{
    public static FullQuestBase GetQuest(string questName) =>
        Resources.FindObjectsOfTypeAll<FullQuestBase>().FirstOrDefault(q => q.name == questName);
}

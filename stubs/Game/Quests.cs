// Stand-in for the game's quests: quest assets with their type's and popup icons, found by name
// among the loaded quest objects, and the player's record of accepted and completed quests.
using System.Linq;
using UnityEngine;

public class QuestType : ScriptableObject
{
    public Sprite Icon;
}

public class BasicQuestBase : ScriptableObject
{
    public QuestType QuestType;
}

public class FullQuestBase : BasicQuestBase
{
    public Sprite popupIcon;

    public Sprite GetPopupIcon() => popupIcon;
}

public static class QuestManager
{
    public static FullQuestBase GetQuest(string questName) =>
        Resources.FindObjectsOfTypeAll<FullQuestBase>().FirstOrDefault(q => q.name == questName);
}

public class QuestCompletionData : NamedData<QuestCompletionData.Completion>
{
    public struct Completion
    {
        public bool IsAccepted;
        public bool IsCompleted;
    }

    public static Completion Accepted => new() { IsAccepted = true };

    public static Completion Completed => new() { IsAccepted = true, IsCompleted = true };
}

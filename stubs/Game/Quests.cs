// Stand-in for the game's quests: quest assets with their type's icon, the manager that holds
// them, and the player's record of accepted and completed quests.
using System.Collections.Generic;
using UnityEngine;

public class QuestType : ScriptableObject
{
    public Sprite Icon;
}

public class BasicQuestBase : ScriptableObject
{
    public QuestType QuestType;
}

public class QuestManager : ManagerSingleton<QuestManager>
{
    public List<BasicQuestBase> masterList = new();

    public static BasicQuestBase GetQuest(string questName) => Instance.masterList.Find(x => x.name == questName);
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

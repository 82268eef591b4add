namespace QuestSystem
{
    /// <summary>
    /// Stored as a number in PlayerPrefs; notStarted (0) is the default.
    /// </summary>
    public enum QuestProgressionType
    {
        notStarted = 0,
        processing = 1,
        completed = 2,
        rewardCollected = 3
    }
}

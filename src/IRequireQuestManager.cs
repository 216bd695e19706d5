/// <summary>
/// Lets a component receive a QuestManager through its read-write _questManager property.
/// </summary>
public interface IRequireQuestManager
{
    QuestManager _questManager
    {
        get;
        set;
    }
}

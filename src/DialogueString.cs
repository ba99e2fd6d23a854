/// <summary>
/// One line an NPC is currently saying, with the topic it belongs to. A null or empty String means
/// nothing is being said.
/// </summary>
public class DialogueString
{
    public DialogueTopic Topic;
    public string String;

    private DialogueString() { }

    public static DialogueString Create( DialogueTopic Topic, string String )
    {
        return new DialogueString() { Topic = Topic, String = String };
    }
}

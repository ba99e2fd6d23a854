/// <summary>
/// One page of a text interjection: the portrait type to show and its text, taken from one XML line
/// element.
/// </summary>
public class TextInterjectionPage
{
    public TextInterjectionPortraitType PortraitType;
    public string String;

    public static TextInterjectionPage Create(TextInterjectionPortraitType PortraitType, string String)
    {
        return new TextInterjectionPage() { PortraitType = PortraitType, String = String };
    }

    public TextInterjectionPage()
    {
    }
}

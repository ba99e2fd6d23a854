/*
 * Builds a text interjection entry from a list of XML line elements, making one page per element
 * in list order. Pages are looked up by a 1-based page number. A single element with a missing or
 * unrecognized portrait attribute makes the whole entry null, which callers drop.
 */
using System.Collections.Generic;
using System.Xml;

public class TextInterjectionEntry
{
    public string EntryName;
    public List<TextInterjectionPage> Pages = new List<TextInterjectionPage>();
    /// <summary>
    /// Set when any page has empty inner text; a page is still added for that line.
    /// </summary>
    public bool IsBlank = false;

    private TextInterjectionEntry()
    {
    }

    public static TextInterjectionEntry CreateFromNodeList(string EntryName, List<XmlNode> NodeList)
    {
        TextInterjectionEntry entry = new TextInterjectionEntry();
        entry.EntryName = EntryName;
        for (int i = 0; i < NodeList.Count; i++)
        {
            // The nodes come from GetElementsByTagName in TextInterjectionTypeData, so each is an
            // element and the cast holds.
            XmlElement element = (XmlElement)NodeList[i];
            TextInterjectionPortraitType portrait = ZenmevelXML.ZenmevelGetAttributeAsEnum<TextInterjectionPortraitType>(element, "portrait", TextInterjectionPortraitType.NotSet);
            if (portrait == TextInterjectionPortraitType.NotSet)
            {
                // Uses i + 1 so the log numbers nodes from 1.
                ZenmevelDebugging.ZenmevelDebugLog("ErrorReadingTextInterjectionFile: missing or bad portrait value on node " + (i + 1) + " while reading " + EntryName, Verbosity.Displayed);
                return null;
            }
            if (element.InnerText == "")
                entry.IsBlank = true;
            entry.Pages.Add(TextInterjectionPage.Create(portrait, element.InnerText));
        }
        return entry;
    }

    public TextInterjectionPage GetPageByNumber(int PageNumber)
    {
        // Page 1 maps to index 0; page 0, a negative page, or any page past Pages.Count returns
        // null.
        int index = PageNumber - 1;
        if (index < 0 || index >= Pages.Count)
            return null;
        return Pages[index];
    }
}

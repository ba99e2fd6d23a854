/*
 * Holds one pending text interjection: its type, entry file name, target name, an optional
 * portrait and the page being shown. The object round-trips through the serialization buffers, and
 * SerializeTo and DeserializeFrom must keep the same field order. The portrait is stored as a
 * presence flag followed by its filename, and Create starts every new interjection at page 1.
 */
using UnityEngine;

public class QueuedTextInterjection
{
    public TextInterjectionType Type;
    public string FileName;
    public string TargetName;
    public GameImage TargetPortrait;
    /// <summary>
    /// 1-based, matching TextInterjectionEntry.GetPageByNumber, where page 1 is the first page.
    /// </summary>
    public int CurrentPageNumber;

    private QueuedTextInterjection()
    {
    }

    public static QueuedTextInterjection Create(TextInterjectionType Type, string FileName, string TargetName, GameImage TargetPortrait)
    {
        return new QueuedTextInterjection() { Type = Type, FileName = FileName, TargetName = TargetName, TargetPortrait = TargetPortrait, CurrentPageNumber = 1 };
    }

    public void SerializeTo(ZenmevelSerializationBuffer Buffer)
    {
        Buffer.AddDelimiterAnd((int)Type);
        Buffer.AddDelimiterAnd(FileName);
        Buffer.AddDelimiterAnd(TargetName);
        // The bool tells DeserializeFrom whether a portrait filename string follows.
        if (TargetPortrait == null)
        {
            Buffer.AddDelimiterAnd(false);
        }
        else
        {
            Buffer.AddDelimiterAnd(true);
            Buffer.AddDelimiterAnd(TargetPortrait.Filename);
        }
        Buffer.AddDelimiterAnd(CurrentPageNumber);
    }

    public static QueuedTextInterjection DeserializeFrom(ZenmevelDeserializationBuffer InputBuffer, int FromEntityDeserializationVersion)
    {
        QueuedTextInterjection queued = new QueuedTextInterjection();
        queued.Type = (TextInterjectionType)InputBuffer.ReadInt32();
        queued.FileName = InputBuffer.ReadString();
        queued.TargetName = InputBuffer.ReadString();
        // The portrait is rebuilt from its filename through Game.Instance.GetGameImage with clamp
        // wrapping, rather than being stored as image data.
        if (InputBuffer.ReadBool())
            queued.TargetPortrait = Game.Instance.GetGameImage(InputBuffer.ReadString(), TextureWrapMode.Clamp, true);
        queued.CurrentPageNumber = InputBuffer.ReadInt32();
        return queued;
    }
}

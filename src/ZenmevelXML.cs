using System;
using System.Xml;

/// <summary>
/// Helpers for reading attributes of the game's data files.
/// </summary>
public static class ZenmevelXML
{
	/// <summary>
	/// The attribute parsed as a value of T by name (case ignored); DefaultValue when the attribute
	/// is missing or names no value of T.
	/// </summary>
	public static T ZenmevelGetAttributeAsEnum<T>(XmlElement Element, string AttributeName, T DefaultValue) where T : struct, Enum
	{
		if (Element == null || !Element.HasAttribute(AttributeName))
		{
			return DefaultValue;
		}
		T result;
		string text = Element.GetAttribute(AttributeName).Trim();
		if (!Enum.TryParse(text, true, out result) || !Enum.IsDefined(typeof(T), result))
		{
			return DefaultValue;
		}
		return result;
	}
}

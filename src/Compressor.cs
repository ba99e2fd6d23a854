using System;
using System.IO;
using System.IO.Compression;
using System.Text;

/// <summary>
/// Gzip for save data and network messages. In a string the gzip bytes travel as base64; in a
/// file they are written as they are.
/// </summary>
public static class Compressor
{
	/// <summary>
	/// Network messages are sent often, so they are packed for speed rather than size.
	/// </summary>
	public static string CompressStringGZip(string Text, bool IsNetworkMessage)
	{
		return Convert.ToBase64String(CompressToBytes(Text, IsNetworkMessage ? CompressionLevel.Fastest : CompressionLevel.Optimal));
	}

	/// <summary>
	/// Reverses CompressStringGZip. A network message that is not a compressed one (not base64 gzip)
	/// is handed back as it is, since not every sender packs its messages; anything else throws.
	/// </summary>
	public static string DecompressStringGZip(string CompressedText, bool IsNetworkMessage)
	{
		if (string.IsNullOrEmpty(CompressedText))
		{
			return "";
		}
		byte[] bytes;
		try
		{
			bytes = Convert.FromBase64String(CompressedText);
			return DecompressFromBytes(bytes);
		}
		catch (Exception e) when (IsNetworkMessage && (e is FormatException || e is InvalidDataException))
		{
			return CompressedText;
		}
	}

	public static void CompressStringGZipToFile(string FilePath, string Text)
	{
		File.WriteAllBytes(FilePath, CompressToBytes(Text, CompressionLevel.Optimal));
	}

	public static string ReadStringGZipFromFile(string FilePath)
	{
		return DecompressFromBytes(File.ReadAllBytes(FilePath));
	}

	private static byte[] CompressToBytes(string Text, CompressionLevel Level)
	{
		byte[] raw = Encoding.UTF8.GetBytes(Text ?? "");
		using (MemoryStream output = new MemoryStream())
		{
			using (GZipStream gzip = new GZipStream(output, Level, true))
			{
				gzip.Write(raw, 0, raw.Length);
			}
			return output.ToArray();
		}
	}

	private static string DecompressFromBytes(byte[] Bytes)
	{
		using (MemoryStream input = new MemoryStream(Bytes))
		using (GZipStream gzip = new GZipStream(input, CompressionMode.Decompress))
		using (StreamReader reader = new StreamReader(gzip, Encoding.UTF8))
		{
			return reader.ReadToEnd();
		}
	}
}

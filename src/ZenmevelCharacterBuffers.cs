/// <summary>
/// Shared buffers for text work on the main thread. GenericBuffer splits a string into segments
/// at a delimiter and hands them out one at a time.
/// </summary>
public static class ZenmevelCharacterBuffers
{
	public static readonly SegmentReader GenericBuffer = new SegmentReader();

	/// <summary>
	/// Walks the segments of one string: StartGettingSegmentsFromString, then HasAnotherSegment to
	/// step onto each segment in turn (false once none is left), and
	/// GetCurrentSegmentOrEmptyStringIfBlank to read it. "a||b" has the segments "a", "" and "b".
	/// </summary>
	public class SegmentReader
	{
		private string source = "";

		private char delimiter;

		private int nextSegmentStart;

		private int currentSegmentStart;

		private int currentSegmentLength;

		public void StartGettingSegmentsFromString(string Source, char Delimiter)
		{
			source = Source ?? "";
			delimiter = Delimiter;
			nextSegmentStart = 0;
			currentSegmentStart = 0;
			currentSegmentLength = 0;
		}

		public bool HasAnotherSegment()
		{
			if (nextSegmentStart > source.Length || (nextSegmentStart == 0 && source.Length == 0))
			{
				currentSegmentLength = 0;
				return false;
			}
			int end = source.IndexOf(delimiter, nextSegmentStart);
			if (end < 0)
			{
				end = source.Length;
			}
			currentSegmentStart = nextSegmentStart;
			currentSegmentLength = end - nextSegmentStart;
			nextSegmentStart = end + 1;
			return true;
		}

		/// <summary>
		/// Steps past the next segment without reading it.
		/// </summary>
		public void SkipOverCurrentSegment()
		{
			HasAnotherSegment();
		}

		public string GetCurrentSegmentOrEmptyStringIfBlank()
		{
			if (currentSegmentLength <= 0)
			{
				return "";
			}
			return source.Substring(currentSegmentStart, currentSegmentLength);
		}
	}
}

/*
 * Turns a text script of keyframes into a dense array with one frame per index, then steps through
 * that array over real time. The constructor parses each line into FrameMS, GoToStartAtEnd, or a
 * "frame:property:value" entry. Entries are merged into KeyFrameDictionary by frame index. The
 * constructor then fills FullFramesList, interpolating linearly between keyframes with
 * FindNextKeyframe and GetAdjustedValue. After Reset, repeated FixedTimingUpdate calls advance
 * CurrentFrame by looping or ping-ponging.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

public class KeyframeAnimation
{
	public KeyframeAnimation(string CommandsToParse, string NameToShowWithErrors)
	{
		// Spaces are stripped and "\r\n" collapses to one "\n". Blank lines left over are skipped
		// below.
		CommandsToParse = CommandsToParse.Replace(" ", "").Replace("\r", "\n").Replace("\n\n", "\n");
		string[] lines = CommandsToParse.Split(new char[]
		{
			'\n'
		});
		if (NameToShowWithErrors.Length > 0)
		{
			NameToShowWithErrors = "(" + NameToShowWithErrors + ") ";
		}
		KeyframeAnimationFrame keyframe = null;
		int frameIndex = 0;
		string command = "";
		string property = "";
		string value = "";
		int highestFrameIndex = 0;
		bool doesRotation = false;
		bool doesScaling = false;
		bool doesMovement = false;
		foreach (string line in lines)
		{
			if (line.Length != 0)
			{
				string[] parts = line.Split(new char[]
				{
					':'
				});
				command = parts[0];
				switch (command)
				{
				case "FrameMS":
					try
					{
						this.TimeInMSBetweenFrames = Convert.ToInt32(parts[1]);
					}
					catch
					{
						ZenmevelDebugging.ZenmevelDebugLogSingleLine(string.Concat(new object[]
						{
							NameToShowWithErrors,
							"Invalid FrameMS '",
							(parts.Length > 1) ? parts[1] : "",
							"'"
						}), Verbosity.Displayed);
					}
					continue;
				case "GoToStartAtEnd":
					this.GoToStartAtEnd = true;
					continue;
				}
				// Any other command must be an integer frame index. Several lines for the same
				// index update one shared keyframe.
				try
				{
					frameIndex = Convert.ToInt32(command);
				}
				catch
				{
					ZenmevelDebugging.ZenmevelDebugLogSingleLine(NameToShowWithErrors + "Invalid Overall Command '" + command + "'", Verbosity.Displayed);
					continue;
				}
				if (this.KeyFrameDictionary.ContainsKey(frameIndex))
				{
					keyframe = this.KeyFrameDictionary[frameIndex];
				}
				else
				{
					keyframe = new KeyframeAnimationFrame(frameIndex);
					this.KeyFrameDictionary[frameIndex] = keyframe;
				}
				if (frameIndex > highestFrameIndex)
				{
					highestFrameIndex = frameIndex;
				}
				// A frame line without a property part gets an empty property, so it is logged
				// below like other bad lines.
				property = (parts.Length > 1) ? parts[1] : "";
				try
				{
					// The third part is read before the property is checked, so even FlipX and
					// FlipY need a value, as in "2:FlipX:1". Without it the line is logged and
					// skipped. Unknown property names are ignored without a log.
					value = parts[2];
					switch (property)
					{
					case "Alpha":
						// Alpha and scale accept invariant-culture decimals, while rotation and
						// offsets must be integers.
						keyframe.Alpha = FInt.CreateFromDoubleNonSim(double.Parse(value, CultureInfo.InvariantCulture));
						break;
					case "Rotation":
						keyframe.RotationDegrees = (FInt)Convert.ToInt32(value);
						doesRotation = true;
						break;
					case "ScaleX":
						keyframe.ScaleX = FInt.CreateFromDoubleNonSim(double.Parse(value, CultureInfo.InvariantCulture));
						doesScaling = true;
						break;
					case "ScaleY":
						keyframe.ScaleY = FInt.CreateFromDoubleNonSim(double.Parse(value, CultureInfo.InvariantCulture));
						doesScaling = true;
						break;
					case "ScaleAnchor":
						keyframe.ScaleAnchor = (AnchorLocation)Enum.Parse(typeof(AnchorLocation), value);
						break;
					case "RotateAnchor":
						keyframe.RotateAnchor = (AnchorLocation)Enum.Parse(typeof(AnchorLocation), value);
						break;
					case "XOffset":
						keyframe.XOffset = (FInt)Convert.ToInt32(value);
						doesMovement = true;
						break;
					case "YOffset":
						keyframe.YOffset = (FInt)Convert.ToInt32(value);
						doesMovement = true;
						break;
					case "FlipX":
						keyframe.FlipX = true;
						break;
					case "FlipY":
						keyframe.FlipY = true;
						break;
					}
				}
				catch
				{
					ZenmevelDebugging.ZenmevelDebugLogSingleLine(string.Concat(new string[]
					{
						NameToShowWithErrors,
						"Invalid Value '",
						value,
						"' for property '",
						property,
						"'"
					}), Verbosity.Displayed);
				}
			}
		}
		// If no keyframe index is above zero, FullFramesList is never allocated.
		if (highestFrameIndex <= 0)
		{
			return;
		}
		// The array length is the highest index plus one, so the last keyframe gets its own slot.
		highestFrameIndex++;
		this.FullFramesList = new KeyframeAnimationFrame[highestFrameIndex];
		if (this.KeyFrameDictionary.ContainsKey(0))
		{
			this.FullFramesList[0] = this.KeyFrameDictionary[0];
		}
		else
		{
			// When no frame 0 is given, a default frame takes its anchors from the first later
			// keyframe.
			this.FullFramesList[0] = new KeyframeAnimationFrame(0);
			// FindNextKeyframe bounds its search by FullFramesList.Length, so it only works after
			// the array above is allocated.
			KeyframeAnimationFrame firstKeyframe = this.FindNextKeyframe(1);
			if (firstKeyframe != null)
			{
				this.FullFramesList[0].RotateAnchor = firstKeyframe.RotateAnchor;
				this.FullFramesList[0].ScaleAnchor = firstKeyframe.ScaleAnchor;
			}
		}
		KeyframeAnimationFrame previousKeyframe = this.FullFramesList[0];
		KeyframeAnimationFrame nextKeyframe = null;
		frameIndex = 1;
		while (frameIndex < this.FullFramesList.Length)
		{
			if (this.KeyFrameDictionary.ContainsKey(frameIndex))
			{
				this.FullFramesList[frameIndex] = this.KeyFrameDictionary[frameIndex];
				previousKeyframe = this.FullFramesList[frameIndex];
				// Clearing the cached next keyframe makes the next gap search again past this
				// keyframe.
				nextKeyframe = null;
			}
			else
			{
				if (nextKeyframe == null)
				{
					nextKeyframe = this.FindNextKeyframe(frameIndex + 1);
				}
				keyframe = new KeyframeAnimationFrame(frameIndex);
				this.FullFramesList[frameIndex] = keyframe;
				FInt factor;
				if (nextKeyframe == null || nextKeyframe.FrameIndex <= previousKeyframe.FrameIndex)
				{
					factor = Mat.Zero;
				}
				else
				{
					// The factor is the share of the gap already covered. For keyframes at 0
					// (Alpha 0) and 4 (Alpha 1), frame 1 gets 1/4 and Alpha 0.25.
					factor = (FInt)(frameIndex - previousKeyframe.FrameIndex) / (FInt)(nextKeyframe.FrameIndex - previousKeyframe.FrameIndex);
				}
				keyframe.Alpha = ((nextKeyframe == null) ? previousKeyframe.Alpha : this.GetAdjustedValue(previousKeyframe.Alpha, nextKeyframe.Alpha, factor));
				keyframe.RotationDegrees = ((nextKeyframe == null) ? previousKeyframe.RotationDegrees : this.GetAdjustedValue(previousKeyframe.RotationDegrees, nextKeyframe.RotationDegrees, factor));
				// Anchors are not interpolated. In-between frames use the next keyframe's anchors,
				// and flips come from the previous keyframe.
				keyframe.RotateAnchor = ((nextKeyframe == null) ? previousKeyframe.RotateAnchor : nextKeyframe.RotateAnchor);
				keyframe.ScaleX = ((nextKeyframe == null) ? previousKeyframe.ScaleX : this.GetAdjustedValue(previousKeyframe.ScaleX, nextKeyframe.ScaleX, factor));
				keyframe.ScaleY = ((nextKeyframe == null) ? previousKeyframe.ScaleY : this.GetAdjustedValue(previousKeyframe.ScaleY, nextKeyframe.ScaleY, factor));
				keyframe.ScaleAnchor = ((nextKeyframe == null) ? previousKeyframe.ScaleAnchor : nextKeyframe.ScaleAnchor);
				keyframe.XOffset = ((nextKeyframe == null) ? previousKeyframe.XOffset : this.GetAdjustedValue(previousKeyframe.XOffset, nextKeyframe.XOffset, factor));
				keyframe.YOffset = ((nextKeyframe == null) ? previousKeyframe.YOffset : this.GetAdjustedValue(previousKeyframe.YOffset, nextKeyframe.YOffset, factor));
				keyframe.FlipX = previousKeyframe.FlipX;
				keyframe.FlipY = previousKeyframe.FlipY;
			}
			frameIndex++;
		}
		// If any keyframe sets rotation, every frame is flagged for it; scaling and movement work
		// the same way.
		if (doesRotation)
		{
			foreach (KeyframeAnimationFrame frame in this.FullFramesList)
			{
				frame.DoesRotation = true;
			}
		}
		if (doesScaling)
		{
			foreach (KeyframeAnimationFrame frame in this.FullFramesList)
			{
				frame.DoesScaling = true;
			}
		}
		if (doesMovement)
		{
			foreach (KeyframeAnimationFrame frame in this.FullFramesList)
			{
				frame.DoesMovement = true;
			}
		}
	}

	/// <summary>
	/// Linear blend: Last + (Next - Last) * Percentage. Equal raw values return Last without any
	/// arithmetic.
	/// </summary>
	private FInt GetAdjustedValue(FInt Last, FInt Next, FInt Percentage)
	{
		if (Next.RawValue == Last.RawValue)
		{
			return Last;
		}
		return Last + (Next - Last) * Percentage;
	}

	private KeyframeAnimationFrame FindNextKeyframe(int SearchFromIndex)
	{
		while (SearchFromIndex < this.FullFramesList.Length)
		{
			if (this.KeyFrameDictionary.ContainsKey(SearchFromIndex))
			{
				return this.KeyFrameDictionary[SearchFromIndex];
			}
			SearchFromIndex++;
		}
		return null;
	}

	public void Reset()
	{
		this.CurrentFrame = 0;
		this.IsFrameCountingUp = true;
		this.TimeOfLastFrameChange = DateTime.Now;
	}

	/// <summary>
	/// Advances at most one frame per call, however much time has passed, and only once
	/// TimeInMSBetweenFrames has elapsed. With GoToStartAtEnd, frames loop as 0..n-1, 0. Without it
	/// they ping-pong: with 5 frames the order is 0,1,2,3,4,3,2,1,0,1.
	/// </summary>
	public void FixedTimingUpdate()
	{
		int elapsedMS = (int)Math.Round((DateTime.Now - this.TimeOfLastFrameChange).TotalMilliseconds);
		if (elapsedMS < this.TimeInMSBetweenFrames)
		{
			return;
		}
		this.TimeOfLastFrameChange = DateTime.Now;
		if (this.IsFrameCountingUp)
		{
			this.CurrentFrame++;
			if (this.CurrentFrame >= this.FullFramesList.Length)
			{
				if (this.GoToStartAtEnd)
				{
					this.CurrentFrame = 0;
				}
				else
				{
					this.CurrentFrame = this.FullFramesList.Length - 2;
					this.IsFrameCountingUp = false;
				}
			}
		}
		else
		{
			this.CurrentFrame--;
			if (this.CurrentFrame < 0)
			{
				this.CurrentFrame = 1;
				this.IsFrameCountingUp = true;
			}
		}
	}

	public KeyframeAnimationFrame[] FullFramesList;

	public int TimeInMSBetweenFrames = 60;

	public bool GoToStartAtEnd = false;

	public Dictionary<int, KeyframeAnimationFrame> KeyFrameDictionary = new Dictionary<int, KeyframeAnimationFrame>();

	public int CurrentFrame = 0;

	public bool IsFrameCountingUp = true;

	public DateTime TimeOfLastFrameChange = DateTime.Now;
}

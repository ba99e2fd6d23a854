using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Holds a sprite animation parsed from text lines. FrameMS:&lt;ms&gt; sets the frame time and
/// GoToStartAtEnd makes it loop; otherwise a line is &lt;frame&gt;:&lt;property&gt;:&lt;value&gt;.
/// The gaps between keyframes are filled by linear interpolation into FullFramesList.
/// </summary>
public class KeyframeAnimation
{
	public KeyframeAnimation(string CommandsToParse, string NameToShowWithErrors)
	{
		// Spaces are removed and CR/LF are folded into single newlines, so CRLF files and blank
		// lines split into the same commands.
		CommandsToParse = CommandsToParse.Replace(" ", "").Replace("\r", "\n").Replace("\n\n", "\n");
		string[] array = CommandsToParse.Split(new char[]
		{
			'\n'
		});
		if (NameToShowWithErrors.Length > 0)
		{
			NameToShowWithErrors = "(" + NameToShowWithErrors + ") ";
		}
		KeyframeAnimationFrame keyframeAnimationFrame = null;
		int num = 0;
		string text = "";
		string text2 = "";
		string text3 = "";
		int num2 = 0;
		bool flag = false;
		bool flag2 = false;
		bool flag3 = false;
		foreach (string text4 in array)
		{
			if (text4.Length != 0)
			{
				string[] array2 = text4.Split(new char[]
				{
					':'
				});
				text = array2[0];
				switch (text)
				{
				case "FrameMS":
					try
					{
						this.TimeInMSBetweenFrames = Convert.ToInt32(array2[1]);
					}
					catch
					{
						ZenmevelDebugging.ZenmevelDebugLogSingleLine(string.Concat(new object[]
						{
							NameToShowWithErrors,
							"Invalid FrameMS '",
							(array2.Length > 1) ? array2[1] : "",
							"'"
						}), Verbosity.Displayed);
					}
					continue;
				case "GoToStartAtEnd":
					this.GoToStartAtEnd = true;
					continue;
				}
				try
				{
					num = Convert.ToInt32(text);
				}
				catch
				{
					ZenmevelDebugging.ZenmevelDebugLogSingleLine(NameToShowWithErrors + "Invalid Overall Command '" + text + "'", Verbosity.Displayed);
					continue;
				}
				if (this.KeyFrameDictionary.ContainsKey(num))
				{
					keyframeAnimationFrame = this.KeyFrameDictionary[num];
				}
				else
				{
					keyframeAnimationFrame = new KeyframeAnimationFrame(num);
					this.KeyFrameDictionary[num] = keyframeAnimationFrame;
				}
				if (num > num2)
				{
					num2 = num;
				}
				// A frame line without a property part gets an empty property, so it is logged
				// below like other bad lines.
				text2 = (array2.Length > 1) ? array2[1] : "";
				try
				{
					text3 = array2[2];
					switch (text2)
					{
					case "Alpha":
						keyframeAnimationFrame.Alpha = FInt.CreateFromDoubleNonSim(double.Parse(text3, CultureInfo.InvariantCulture));
						break;
					case "Rotation":
						keyframeAnimationFrame.RotationDegrees = (FInt)Convert.ToInt32(text3);
						flag = true;
						break;
					case "ScaleX":
						keyframeAnimationFrame.ScaleX = FInt.CreateFromDoubleNonSim(double.Parse(text3, CultureInfo.InvariantCulture));
						flag2 = true;
						break;
					case "ScaleY":
						keyframeAnimationFrame.ScaleY = FInt.CreateFromDoubleNonSim(double.Parse(text3, CultureInfo.InvariantCulture));
						flag2 = true;
						break;
					case "ScaleAnchor":
						keyframeAnimationFrame.ScaleAnchor = (AnchorLocation)Enum.Parse(typeof(AnchorLocation), text3);
						break;
					case "RotateAnchor":
						keyframeAnimationFrame.RotateAnchor = (AnchorLocation)Enum.Parse(typeof(AnchorLocation), text3);
						break;
					case "XOffset":
						keyframeAnimationFrame.XOffset = (FInt)Convert.ToInt32(text3);
						flag3 = true;
						break;
					case "YOffset":
						keyframeAnimationFrame.YOffset = (FInt)Convert.ToInt32(text3);
						flag3 = true;
						break;
					case "FlipX":
						keyframeAnimationFrame.FlipX = true;
						break;
					case "FlipY":
						keyframeAnimationFrame.FlipY = true;
						break;
					}
				}
				catch
				{
					ZenmevelDebugging.ZenmevelDebugLogSingleLine(string.Concat(new string[]
					{
						NameToShowWithErrors,
						"Invalid Value '",
						text3,
						"' for property '",
						text2,
						"'"
					}), Verbosity.Displayed);
				}
			}
		}
		// With no frame above 0, FullFramesList stays null, so callers must not play such an
		// animation.
		if (num2 <= 0)
		{
			return;
		}
		num2++;
		this.FullFramesList = new KeyframeAnimationFrame[num2];
		if (this.KeyFrameDictionary.ContainsKey(0))
		{
			this.FullFramesList[0] = this.KeyFrameDictionary[0];
		}
		else
		{
			// A missing frame 0 gets default values, but takes its anchors from the first real
			// keyframe, so interpolation does not swing between anchor points.
			this.FullFramesList[0] = new KeyframeAnimationFrame(0);
			KeyframeAnimationFrame keyframeAnimationFrame2 = this.FindNextKeyframe(1);
			if (keyframeAnimationFrame2 != null)
			{
				this.FullFramesList[0].RotateAnchor = keyframeAnimationFrame2.RotateAnchor;
				this.FullFramesList[0].ScaleAnchor = keyframeAnimationFrame2.ScaleAnchor;
			}
		}
		KeyframeAnimationFrame keyframeAnimationFrame3 = this.FullFramesList[0];
		KeyframeAnimationFrame keyframeAnimationFrame4 = null;
		num = 1;
		while (num < this.FullFramesList.Length)
		{
			if (this.KeyFrameDictionary.ContainsKey(num))
			{
				this.FullFramesList[num] = this.KeyFrameDictionary[num];
				keyframeAnimationFrame3 = this.FullFramesList[num];
				keyframeAnimationFrame4 = null;
			}
			else
			{
				if (keyframeAnimationFrame4 == null)
				{
					keyframeAnimationFrame4 = this.FindNextKeyframe(num + 1);
				}
				keyframeAnimationFrame = new KeyframeAnimationFrame(num);
				this.FullFramesList[num] = keyframeAnimationFrame;
				FInt fint;
				// With no later keyframe, the in-between frame holds the previous keyframe's
				// values. Anchors come from the next keyframe; flips come from the previous one.
				// Example: keys at 2 and 6 give frame 4 a factor of (4-2)/(6-2) = 0.5.
				if (keyframeAnimationFrame4 == null || keyframeAnimationFrame4.FrameIndex <= keyframeAnimationFrame3.FrameIndex)
				{
					fint = Mat.Zero;
				}
				else
				{
					fint = (FInt)(num - keyframeAnimationFrame3.FrameIndex) / (FInt)(keyframeAnimationFrame4.FrameIndex - keyframeAnimationFrame3.FrameIndex);
				}
				keyframeAnimationFrame.Alpha = ((keyframeAnimationFrame4 == null) ? keyframeAnimationFrame3.Alpha : this.GetAdjustedValue(keyframeAnimationFrame3.Alpha, keyframeAnimationFrame4.Alpha, fint));
				keyframeAnimationFrame.RotationDegrees = ((keyframeAnimationFrame4 == null) ? keyframeAnimationFrame3.RotationDegrees : this.GetAdjustedValue(keyframeAnimationFrame3.RotationDegrees, keyframeAnimationFrame4.RotationDegrees, fint));
				keyframeAnimationFrame.RotateAnchor = ((keyframeAnimationFrame4 == null) ? keyframeAnimationFrame3.RotateAnchor : keyframeAnimationFrame4.RotateAnchor);
				keyframeAnimationFrame.ScaleX = ((keyframeAnimationFrame4 == null) ? keyframeAnimationFrame3.ScaleX : this.GetAdjustedValue(keyframeAnimationFrame3.ScaleX, keyframeAnimationFrame4.ScaleX, fint));
				keyframeAnimationFrame.ScaleY = ((keyframeAnimationFrame4 == null) ? keyframeAnimationFrame3.ScaleY : this.GetAdjustedValue(keyframeAnimationFrame3.ScaleY, keyframeAnimationFrame4.ScaleY, fint));
				keyframeAnimationFrame.ScaleAnchor = ((keyframeAnimationFrame4 == null) ? keyframeAnimationFrame3.ScaleAnchor : keyframeAnimationFrame4.ScaleAnchor);
				keyframeAnimationFrame.XOffset = ((keyframeAnimationFrame4 == null) ? keyframeAnimationFrame3.XOffset : this.GetAdjustedValue(keyframeAnimationFrame3.XOffset, keyframeAnimationFrame4.XOffset, fint));
				keyframeAnimationFrame.YOffset = ((keyframeAnimationFrame4 == null) ? keyframeAnimationFrame3.YOffset : this.GetAdjustedValue(keyframeAnimationFrame3.YOffset, keyframeAnimationFrame4.YOffset, fint));
				keyframeAnimationFrame.FlipX = keyframeAnimationFrame3.FlipX;
				keyframeAnimationFrame.FlipY = keyframeAnimationFrame3.FlipY;
			}
			num++;
		}
		// These flags are set for every frame once any frame uses that property, so the renderer
		// treats the whole animation the same way.
		if (flag)
		{
			foreach (KeyframeAnimationFrame keyframeAnimationFrame5 in this.FullFramesList)
			{
				keyframeAnimationFrame5.DoesRotation = true;
			}
		}
		if (flag2)
		{
			foreach (KeyframeAnimationFrame keyframeAnimationFrame6 in this.FullFramesList)
			{
				keyframeAnimationFrame6.DoesScaling = true;
			}
		}
		if (flag3)
		{
			foreach (KeyframeAnimationFrame keyframeAnimationFrame7 in this.FullFramesList)
			{
				keyframeAnimationFrame7.DoesMovement = true;
			}
		}
	}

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
	/// Advances at most one frame per call, once at least TimeInMSBetweenFrames has passed. Without
	/// GoToStartAtEnd it ping-pongs: with 4 frames it runs 0,1,2,3,2,1,0,1 and so on. A
	/// single-frame list steps to -1 and then to 1 at the ends.
	/// </summary>
	public void FixedTimingUpdate()
	{
		int num = (int)Math.Round((DateTime.Now - this.TimeOfLastFrameChange).TotalMilliseconds);
		if (num < this.TimeInMSBetweenFrames)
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

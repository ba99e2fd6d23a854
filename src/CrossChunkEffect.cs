/*
 * Runs a light fade for moving between chunks: each effect raises or lowers a light percent
 * between 0 and 1 at 8 per second of game time. Static fields keep the last effect's light,
 * direction and finished state, so a new effect starts where the previous one left off. The
 * renderer is tinted from those fields, and a static timer tracks how long a finished effect has
 * stayed finished. The snap method forces the fully lit, finished state and clears the queue.
 */
using UnityEngine;

public class CrossChunkEffect
{
	/// <summary>
	/// Shared by all effects: the constructor reads it and UpdateNonSim writes it each call.
	/// </summary>
	private static float LastPercentLight = 0f;

	public static bool LastWasFadingOut = true;

	private static bool LastHasFinished = false;

	public static float TimeSinceWasLastFinished = 0f;

	public Chunk ChunkToUseEffectOn = null;

	public bool IsFadingOut = false;

	public float CurrentPercentLight = 0f;

	public bool HasFinished = false;

	public int InitialFramesSkipped = 0;

	public string SoundToPlayOnStart = "";

	public CrossChunkEffect(Chunk ChunkToUseEffectOn, bool IsFadingOut)
	{
		this.ChunkToUseEffectOn = ChunkToUseEffectOn;
		this.IsFadingOut = IsFadingOut;
		// Starts from the previous effect's light so a new fade does not jump.
		CurrentPercentLight = LastPercentLight;
	}

	public bool UpdateNonSim()
	{
		// A fade-in waits while Game.Instance.RemainingItems is above zero and returns false
		// without advancing.
		if (!IsFadingOut && Game.Instance.RemainingItems > 0)
		{
			return false;
		}
		// The first 10 calls only count frames; the sound and light change start on the eleventh.
		if (InitialFramesSkipped < 10)
		{
			InitialFramesSkipped++;
		}
		else
		{
			if (SoundToPlayOnStart != "")
			{
				Game.Instance.PlaySound(SoundToPlayOnStart, SoundType.GeneralSound);
				// Cleared after playing so the sound plays only once per effect.
				SoundToPlayOnStart = "";
			}
			if (IsFadingOut)
			{
				// At 8 per second a full fade from 1 to 0 takes 0.125 seconds of game time.
				CurrentPercentLight -= 8f * Game.Instance.GameDeltaTime;
				if (CurrentPercentLight <= 0f)
				{
					CurrentPercentLight = 0f;
					HasFinished = true;
				}
			}
			else
			{
				CurrentPercentLight += 8f * Game.Instance.GameDeltaTime;
				if (CurrentPercentLight >= 1f)
				{
					CurrentPercentLight = 1f;
					HasFinished = true;
				}
			}
		}
		LastPercentLight = CurrentPercentLight;
		LastWasFadingOut = IsFadingOut;
		LastHasFinished = HasFinished;
		return HasFinished;
	}

	public static void UpdateStaticNonSim()
	{
		// Pending effects keep the timer at zero.
		if (Game.Instance.QueuedCrossChunkEffects.Count > 0)
		{
			TimeSinceWasLastFinished = 0f;
		}
		else if (Game.Instance.ProcessMode != ProcessMode.MultiplayerServer && (int)Game.Instance.RunStatus != 0 && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity != null && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk != null && !Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.IsPulledOutOfTime)
		{
			if (LastHasFinished)
			{
				TimeSinceWasLastFinished += Game.Instance.GameDeltaTime;
				// After more than 10 seconds in a finished state, the direction is treated as
				// fading in.
				if (TimeSinceWasLastFinished > 10f)
				{
					LastWasFadingOut = false;
				}
			}
			else
			{
				TimeSinceWasLastFinished = 0f;
			}
		}
		else
		{
			TimeSinceWasLastFinished = 0f;
		}
	}

	public static void SetRenderVariablesFromLastCrossChunkEffect()
	{
		// A finished fade-in restores full light and drops the diffuse tint.
		if (LastHasFinished && !LastWasFadingOut)
		{
			LastPercentLight = 1f;
			Game.Instance.renderer.BaseUseDiffuseAlternative = false;
			Game.Instance.renderer.DiffuseAlternative = ColorMath.White;
			Game.Instance.renderer.TextAlpha = 1f;
		}
		else
		{
			// This branch creates a renderer when none exists.
			if (Game.Instance.renderer == null)
			{
				Game.Instance.renderer = new UnityRenderer();
			}
			float lightPercent = LastPercentLight;
			Game.Instance.renderer.BaseUseDiffuseAlternative = true;
			// Gray tint from the last light percent, e.g. 0.25 gives (0.25, 0.25, 0.25).
			Game.Instance.renderer.DiffuseAlternative = new Color(lightPercent, lightPercent, lightPercent);
		}
	}

	public static void ImmediatelySnapOutOfWaitingOnChunkGenDisplay()
	{
		LastHasFinished = true;
		LastWasFadingOut = false;
		// A large timer value puts the static state past the 10-second check in UpdateStaticNonSim
		// at once.
		TimeSinceWasLastFinished = 1000f;
		Game.Instance.QueuedCrossChunkEffects.Clear();
	}
}

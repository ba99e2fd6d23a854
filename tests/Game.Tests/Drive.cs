using System.Reflection;
using UnityEngine;

namespace Tests;

/// <summary>
/// Driving the started program the way a player does: frames through host's loop, keys through the engine's input.
/// </summary>
internal static class Drive
{
	internal static bool FramesUntil(System.Func<bool> Condition, int MaxFrames)
	{
		for (int i = 0; i < MaxFrames && !Condition(); i++)
			Program.Frame();
		return Condition();
	}

	internal static object Field(object Owner, string Name)
	{
		return Owner.GetType().GetField(Name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(Owner);
	}

	internal static void Press(KeyCode Key, int FramesHeld)
	{
		Input.HeldKeys.Add(Key);
		Input.PressedKeys.Add(Key);
		Program.Frame();
		Input.PressedKeys.Clear();
		for (int i = 1; i < FramesHeld; i++)
			Program.Frame();
		Input.HeldKeys.Remove(Key);
		Program.Frame();
	}

	internal static GameEntity Player
	{
		get { return global::Game.Instance.LocalPlayerAccount == null ? null : global::Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity; }
	}

	internal static string WorldFolder(string Name)
	{
		return Configuration.CurrentDirectory + "Worlds/" + Name + "/";
	}

	internal static void QuitAndDelete(string Name)
	{
		Input.HeldKeys.Clear();
		if (global::Game.Instance.RunStatus != RunStatus.GameStart)
			global::Game.QuitGameAndTransitionToMainMenu();
		if (Directory.Exists(WorldFolder(Name)))
			Directory.Delete(WorldFolder(Name), true);
	}
}

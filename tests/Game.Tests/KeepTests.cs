/*
 * End-to-end checks of a new game's keep, run through the Drive helpers that start a world, walk
 * the player and step frames until a condition holds or a frame limit runs out. One test takes the
 * stairs down twice and checks the survivors in the insurrection room, their dialogue and the
 * debug log. The other checks the start room's tombstone and the armory's signposts. Each test
 * names its own world and deletes it in its finally block, so a failed run leaves nothing behind
 * for the next one.
 */
using UnityEngine;
using Xunit;
using static Tests.Drive;

namespace Tests;

/// <summary>
/// The keep a new game starts in, from the program's start: where the player comes in, the start room's tombstone,
/// the armory's signposts, the survivors waiting two floors down and what they say.
/// </summary>
[Collection("GUI windows")]
public class KeepTests
{
	[Fact]
	public void SurvivorsWaitInTheInsurrectionRoomAndEachHasALine()
	{
		string log = Configuration.GetLocalApplicationDataFolder() + "DebugLog.txt";
		// The log's length before the test lets the check at the end read only what was written
		// during this test.
		long logLength = File.Exists(log) ? new FileInfo(log).Length : 0;
		try
		{
			StartNewWorldAndPickACharacter("KeepTests Survivors");
			WalkOntoAndTake(GameEntityType.OverlordStairsDown);
			// The second flight of stairs leads to the room the next assertion expects.
			WalkOntoAndTake(GameEntityType.OverlordStairsDown);
			Chunk room = Player.CurrentChunk;
			Assert.Equal(DungeonNodeType.OverlordKeepInsurrectionMembers, room.Metadata.DungeonNode.NodeType);
			// Only the first four NPC descriptors are taken, and the player is filtered out of
			// them.
			List<GameEntity> survivors = World.Instance.NPCStateDescriptors.Take(4).Select(n => n.Entity).Where(e => e != Player).ToList();
			Assert.NotEmpty(survivors);
			Assert.All(survivors, s => Assert.Same(room, s.CurrentChunk));
			// Every survivor must have a non-empty dialogue line.
			Assert.All(survivors, s => Assert.NotEqual("", s.CharacterInstanceSubData.GetCurrentDialogueString(s)));

			// Walking up to one of them opens its dialogue.
			Input.HeldKeys.Add(survivors[0].CurrentLocation.X > Player.CurrentLocation.X ? KeyCode.D : KeyCode.A);
			// The held key moves the player toward the first survivor; 120 frames are allowed
			// before talking must begin.
			Assert.True(FramesUntil(() => Player.PlayerCharacterInstanceSubData.CurrentlyTalkingToNPC != null, 120));
			Assert.Contains(Player.PlayerCharacterInstanceSubData.CurrentlyTalkingToNPC, survivors);

			// FileShare.ReadWrite lets the log be read while the game may still have it open for
			// writing.
			using (FileStream stream = new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			{
				stream.Seek(logLength, SeekOrigin.Begin);
				Assert.DoesNotContain("FindFallbackSpawnPoint", new StreamReader(stream).ReadToEnd());
			}
		}
		finally
		{
			// Deleting the world in finally also cleans up after a failed assertion.
			QuitAndDelete("KeepTests Survivors");
		}
	}

	[Fact]
	public void TheTombstoneAndTheArmorySignpostsStandThereAndTheMageClassOneOpensTheChoice()
	{
		try
		{
			StartNewWorldAndPickACharacter("KeepTests Armory");
			GameEntity tombstone = Player.CurrentChunk.FindFirstGameEntityOfType(GameEntityType.MessageTombstone, AbsenteeType.FullSimulationChecking);
			Assert.Equal(Language.Current.GetValue("GraveStartingLadder"), tombstone.ActorInstanceSubData.MessageToShow);
			Input.HeldKeys.Add(KeyCode.D);
			// Holding D walks the player right until it collides with the tombstone.
			Assert.True(FramesUntil(() => Player.GetCollidingMessageObject() == tombstone, 120));
			Input.HeldKeys.Clear();

			// Walking right past the armory's signposts to the prompt of the mage class one, Interact opens the choice.
			WalkToTheArmory();
			Assert.NotNull(Player.CurrentChunk.FindFirstGameEntityOfType(GameEntityType.ArmorySignpostPerks, AbsenteeType.FullSimulationChecking));
			GameEntity signpost = Player.CurrentChunk.FindFirstGameEntityOfType(GameEntityType.ArmorySignpostMageClass, AbsenteeType.FullSimulationChecking);
			Input.HeldKeys.Add(KeyCode.D);
			// The interaction check passes None as the interface type and must return this
			// signpost.
			Assert.True(FramesUntil(() => Player.GetCollidingEntityWithInteractionPossibility(PlayerInteractionInterfaceType.None) == signpost, 120));
			Input.HeldKeys.Clear();
			Assert.False(MageClassSelectionWindow.Instance.ShouldBeDrawnNextGUIFrame);
			Press(KeyCode.E, 1);
			Assert.True(MageClassSelectionWindow.Instance.ShouldBeDrawnNextGUIFrame);
			// Opened from the signpost, the window is not the one used for initial character
			// creation.
			Assert.False(MageClassSelectionWindow.Instance.IsForInitialCharacterCreation);
		}
		finally
		{
			// The window is closed before quitting, so it does not stay open over other tests'
			// menus.
			MageClassSelectionWindow.Instance.Close();
			QuitAndDelete("KeepTests Armory");
		}
	}
}

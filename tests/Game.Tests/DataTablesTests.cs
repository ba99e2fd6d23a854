/*
 * Checks the game's type-data tables and two things built on them. Each OngoingConditionType must
 * have its own lookup entry, carrying the effect its name states. An equipment piece's name must
 * list its benefit scaled by its attribute's effectiveness. A dungeon built with a popped hub must
 * keep its node tree through serialization.
 */
using Xunit;

namespace Tests;

public class DataTablesTests
{
	[Fact]
	public void OngoingConditionTableHasAnEntryForEveryTypeWithTheEffectItsNameCarries()
	{
		// Equipment, perks and feats apply their conditions through OngoingConditionTypeData.Lookup.
		OngoingConditionTypeData.Initialize();
		// Entry i must describe type i, so indexing Lookup by a cast type gets that type's own
		// data; Length marks the end of the enum.
		for (int i = 0; i < (int)OngoingConditionType.Length; i++)
			Assert.Equal((OngoingConditionType)i, OngoingConditionTypeData.Lookup[i].Type);

		OngoingConditionTypeData reduction = OngoingConditionTypeData.Lookup[(int)OngoingConditionType.MaxHealthPercentReduction_Equipment_25];
		// The _25 in the name is stored as a modifier of -25 percent.
		Assert.Equal(-25, reduction.MaxHealthModifierPercent);
		Assert.True(reduction.ComesFromEquipment);
		Assert.Equal(2, OngoingConditionTypeData.Lookup[(int)OngoingConditionType.ExtraJumps_Feat_2].AddedNumberOfJumps);
	}

	[Fact]
	public void EquipmentNameGivesItsBenefitAtTheSizeItsConditionAppliesAndNoLineForAnEmptySecondSlot()
	{
		StartTests.EnsureStarted(); //the name reads the tables and the language loaded at the start
		EquipmentPiece piece = null;
		// Seeds are tried from 0 upward until one gives a Stoutness piece; which seed that is
		// depends on the generator.
		for (int seed = 0; piece == null || piece.Function != EquipmentFunctionType.Stoutness; seed++)
			piece = EquipmentPiece.CreateBrandNewFromRandomSeed(seed);
		float effectiveness = EquipmentAttributeTypeData.Lookup[(int)piece.Attribute].EffectivenessPercent;

		string[] lines = piece.GetName(true).Split('\n');
		Assert.Equal(3, lines.Length); //the name, "Benefits:" and Stoutness's one condition
		// The expected line is 30 times the attribute's EffectivenessPercent, shown with at most
		// one decimal, placed into the language's text for incoming damage reduction.
		Assert.Equal(string.Format(Language.Current.GetValue("OngoingConditionEffect_IncomingDamageReduction"), (30 * effectiveness).ToString("0.#")), lines[2]);
	}

	[Fact]
	public void DungeonBranchesFromThePoppedHubAndKeepsItsTreeThroughSavingAndLoading()
	{
		// The overlord keep layout pops back to an earlier hub to branch (ChunkScriptStep_DungeonGeneration).
		DungeonMetadata dungeon = new DungeonMetadata(3, DungeonGenerationStyle.GroundLevel, 1234, true);
		// The root hub faces west, and the vertical interior is linked to it. Popping the hub
		// stack returns to the root, so the treasure room links to the root as well, which gives
		// the root two sub-chunks.
		dungeon.CreationData.AddHubChunk(DungeonNodeType.GroundLevel, FourDirection.West);
		dungeon.CreationData.AddAndLinkToLastHubChunk(DungeonNodeType.InteriorVertical, FourDirection.North, true);
		dungeon.CreationData.LastHubChunk.Pop();
		dungeon.CreationData.AddAndLinkToLastHubChunk(DungeonNodeType.InteriorTreasureChestReward, FourDirection.East, true);

		ZenmevelSerializationBuffer buffer = new ZenmevelSerializationBuffer();
		dungeon.SerializeTo(buffer);
		DungeonMetadata loaded = DungeonMetadata.DeserializeFrom(ZenmevelDeserializationBuffer.Create(buffer.ToString()), false, 60);
		loaded.ProcessAfterDeserializationLogic(null);

		Assert.Equal(3, loaded.DungeonID);
		Assert.Equal(1234, loaded.MapRandomSeed);
		Assert.Equal(3, loaded.DungeonNodeList.Count);
		DungeonNode root = loaded.DungeonNodeList[0];
		Assert.Null(root.ParentNode);
		Assert.Equal(2, root.SubChunks.Count);
		// Node 2, the treasure room, must have the root as its parent, not the vertical interior;
		// this shows the pop took effect and survived the round trip.
		Assert.Same(root, loaded.FindNodeByID(2).ParentNode);
		Assert.Equal(DungeonNodeType.InteriorTreasureChestReward, loaded.FindNodeByID(2).NodeType);
	}
}

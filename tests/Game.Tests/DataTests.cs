using Xunit;

namespace Tests;

public class GameEntityTypeDataTests
{
	[Fact]
	public void ParseFromStringGivesTheTypeAChunkScriptNamesAndNoneForAnUnknownName()
	{
		global::Game.Instance.InitializeGUIIfNotInitialized(); //an unknown name is reported through the GUI's message log
		// Chunk scripts name entity types in their entity lists (ChunkScript.ParseStringIntoEntityPossibility).
		Assert.Equal(GameEntityType.BirchA, GameEntityTypeData.ParseFromString("BirchA"));
		Assert.Equal(GameEntityType.None, GameEntityTypeData.ParseFromString("NoSuchEntityType"));
	}
}

using UnityEngine;
using Xunit;
using static Tests.Drive;

namespace Tests;

/// <summary>
/// Text interjections from a new world, through host's frame loop: the world map's first one reaches the player
/// from its file and the page key takes it through its pages to its end, after which the player walks again.
/// </summary>
[Collection("GUI windows")]
public class InterjectionTests
{
	[Fact]
	public void WorldMapsFirstInterjectionShowsAndTwoPressesOfThePageKeyEndItSoThePlayerWalksAgain()
	{
		try
		{
			StartNewWorldAndPickACharacter("InterjectionTests Map");
			WalkOutOfTheKeepOntoTheWorldMap();
			GameEntityInstancePlayerCharacterSubData pc = Player.PlayerCharacterInstanceSubData;
			Assert.True(FramesUntil(() => pc.InTextInterjection == TextInterjectionType.JustReachedWorldMap_Turn1_ConvertTileToClinic, 600));
			Assert.Equal(1, pc.TextInterjectionPageNumber);

			ZenmevelPoint start = pc.WorldMapLocationSim;
			Assert.Equal(2, ReadThroughInterjections()); //Return at each typed-out page
			Assert.Equal(TextInterjectionType.None, pc.InTextInterjection);
			Press(KeyCode.D, 60);
			Assert.NotEqual(start, pc.WorldMapLocationSim);
		}
		finally
		{
			QuitAndDelete("InterjectionTests Map");
		}
	}
}

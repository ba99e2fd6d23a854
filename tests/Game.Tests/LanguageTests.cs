using System.Reflection;
using Xunit;
using Zenmevel.HotM.ExternalVis;
using static Tests.Drive;

namespace Tests;

/// <summary>
/// What the language files make of the texts the code composes, on the strategic path from a new world.
/// </summary>
[Collection("GUI windows")]
public class LanguageTests
{
	/// <summary>
	/// StrategyTests' steps along the player's path (new world, move order, standing on a tile, the region menu).
	/// </summary>
	private static object Step(string Name, params object[] Args)
	{
		return typeof(StrategyTests).GetMethod(Name, BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, Args);
	}

	[Fact]
	public void TheDispatchListReadsAsEnglishAndTheClinicBuiltOnTurnTwoReportsItsResult()
	{
		try
		{
			Step("StartNewWorldOnTheWorldMap", "LanguageTests Clinic");
			NPCStateDescriptor survivor = World.Instance.NPCStateDescriptors.First(n => n.AllyData != null);
			Region cityBlock = (Region)Step("NearestFreePurifiedTile", WorldMapTileType.AbandonedTownCityBlock);
			Step("OrderSurvivorTo", survivor, cityBlock);
			global::Game.Instance.QueueAbilityUse(QueuedAbilityUse.Create(-1L, Ability.Create(AbilityType.AdvanceTurnRaw)));
			Assert.True(FramesUntil(() => World.Instance.GameTurn == 2, 60));
			ZenmevelGUIManager.Instance.HideAllWindows();

			// Turn 2, on the city block: the region menu's "Build a Structure" opens the dispatch list.
			Step("StandOn", cityBlock.GetWorldCoordinatesAsZenmevelPoint());
			Step("ClickWorldMapMenuEntry", Language.Current.GetValue("Ref_DispatchMissions_BuildStructure_Name"));
			Program.Frame();
			List<ZenmevelCraftingButton> buttons = ((List<ZenmevelCraftingButton>)Field(DispatchMissionInterface.Instance, "referenceItems")).Where(b => b.IsVisible).ToList();
			Assert.NotEmpty(buttons);
			Assert.All(buttons, b => Assert.DoesNotContain("MISSING LOCALIZATION", b.MainText + b.ErrorText));
			string clinicName = "Build " + WorldMapTileTypeData.Lookup[(int)WorldMapTileType.AbandonedTownClinic].Name;
			int cost = WorldMapTileTypeData.Lookup[(int)WorldMapTileType.AbandonedTownClinic].ScrapCostToConvertIntoThis;
			ZenmevelCraftingButton clinic = buttons.Single(b => b.MainText.StartsWith(clinicName));
			Assert.Equal(clinicName + (cost > 0 ? " (" + cost + " scrap)" : ""), clinic.MainText);

			// Its button sends the survivor; the result popup names the survivor and says what was done.
			((ZenmevelButtonClickDelegate)typeof(ZenmevelButton).GetField("clickDelegate", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(clinic))();
			Assert.True(FramesUntil(() => Popup.Instance.ShouldBeDrawnNextGUIFrame, 60));
			string name = survivor.Entity.GetEffectiveEntityName();
			string result = (string)Field(Popup.Instance, "content");
			Assert.Contains(name + ColorMath.WhiteString + " reports:", result);
			Assert.Contains(name + " finished the building work here.", result);
		}
		finally
		{
			QuitAndDelete("LanguageTests Clinic");
		}
	}
}

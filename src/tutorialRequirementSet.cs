using UnityEngine;
//forbidden other usings: custom ones that don't match a folder are completely forbidden here. You can "using System.whatever" but not "using NewProject1" unless NewProject1 is a folder in this folderset.

public struct TutorialRequirementSet
{
	public WorldMapTileType TileType;
	public DispatchMissionType DispatchType;
	public string WhyYouCannotDoOtherDispatchLocaKey;
	public string WhyYouCannotGoSideviewLocaKey;
	public string RegionOverlayLocaKey;
	public string MessageLogLocaKey;

	/// <summary>
	/// Use this instead of default: string keys start empty rather than null, and the enums start
	/// at None.
	/// </summary>
	public static TutorialRequirementSet Create()
	{
		TutorialRequirementSet toReturn;
		toReturn.TileType = WorldMapTileType.None;
		toReturn.DispatchType = DispatchMissionType.None;
		toReturn.WhyYouCannotDoOtherDispatchLocaKey = "";
		toReturn.WhyYouCannotGoSideviewLocaKey = "";
		toReturn.RegionOverlayLocaKey = "";
		toReturn.MessageLogLocaKey = "";
		return toReturn;
	}
}

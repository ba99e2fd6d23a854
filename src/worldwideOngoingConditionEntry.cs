using UnityEngine;
//forbidden other usings: custom ones that don't match a folder are completely forbidden here. You can "using System.whatever" but not "using NewProject1" unless NewProject1 is a folder in this folderset.

public class WorldwideOngoingConditionEntry
{
	public OngoingConditionType ConditionType;
	public int WillExistUntilTurn;

	private WorldwideOngoingConditionEntry()
	{
	}

	/// <summary>
	/// The only way to build an entry, since the constructor is private.
	/// </summary>
	public static WorldwideOngoingConditionEntry Create( OngoingConditionType ConditionType, int WillExistUntilTurn )
	{ //lol, really, you need a whole function for this?
		return new WorldwideOngoingConditionEntry()
		{
			ConditionType = ConditionType,
			WillExistUntilTurn = WillExistUntilTurn
		};
	}

	/// <summary>
	/// Goes negative once the current turn passes WillExistUntilTurn, and reads 0 on the final
	/// turn.
	/// </summary>
	public int GetRemainingTurns()
	{
		return this.WillExistUntilTurn - World.Instance.GameTurn;
	}
}

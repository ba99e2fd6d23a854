/*
 * Defines the five strategic difficulty presets as plain data records. Initialize builds one per
 * level from d1_Pawn upward, stores each in Lookup by its int value, and sets the world's current
 * difficulty to d3_Rook. Across the levels from Pawn to Overlord, food use per survivor, the
 * overlord spell multiplier, spawn size, free summons and warp points rise, while starting stock,
 * starting morale, morale gains and seeded survivors fall. Some values are the same at every
 * level: the overlord emerges on turn 14 and the deep gate distance is 0.
 */
using System;

public class StrategicDifficultyLevelData {
	public StrategicDifficultyLevel Type;
	/// <summary>
	/// Negative on the four easier levels and positive only on Overlord: -70, -25, -15, -5, then
	/// +5.
	/// </summary>
	public int WoundChanceFromShelterRollModifier = 0;
	/// <summary>
	/// Defaults to Mat.One; only Rook keeps that value, and the others set it through
	/// FInt.FromParts.
	/// </summary>
	public FInt SurvivorProductionMultiplier = Mat.One;
	public int MoraleGainFromTriggeringSpecialPower = 0;
	public int BaseFoodConsumptionPerSurvivor = 0;
	public int StartingStockpileAmounts = 0;
	public int StartingMorale = 0;
	public int TurnOverlordEmerges = 0;
	public FInt OverlordSpellPowerMultiplier = Mat.One;
	public int OverlordSpellIntervalInTurns = 0;
	public int NumberOfNPCsToDamageWhenRespawningWithoutOblivionCrystal = 0;
	public int DeepGatesAndCitadelsActivateWhenAtMostThisFarFromPurifiedLand = 0;
	public int PreOverlordMonsterSpawnSize = 0;
	public int MaxFreeSummonsPerTurn = 0;
	public int MoraleGainedPerLevelUp = 0;
	public int MoraleGainedPerRescue = 0;
	public int LairPostOverlordSpawnIntervalInTurns = 0;
	public int NumberOfSurvivorsToSeedAtWorldGen = 0;
	public int NumberOfWarpPoints = 0;

	/// <summary>
	/// Null for every slot until Initialize runs.
	/// </summary>
	public static StrategicDifficultyLevelData[] Lookup = new StrategicDifficultyLevelData[(int)StrategicDifficultyLevel.Length];
	private static bool HasInitialized = false;

	public StrategicDifficultyLevelData( StrategicDifficultyLevel Type ) {
		this.Type = Type;

		switch( this.Type ) {
			case StrategicDifficultyLevel.d1_Pawn:
				this.WoundChanceFromShelterRollModifier = -70;
				// Pawn is the only level with a whole part of 2; Knight uses 1 with a fraction,
				// and Queen and Overlord drop below one.
				this.SurvivorProductionMultiplier = FInt.FromParts(2,00);
				this.MoraleGainFromTriggeringSpecialPower = 6;
				this.BaseFoodConsumptionPerSurvivor = 2;
				this.StartingStockpileAmounts = 500;
				this.StartingMorale = 90;
				// Fourteen for every level, so difficulty does not change when the overlord
				// appears.
				this.TurnOverlordEmerges = 14;
				this.OverlordSpellPowerMultiplier = FInt.FromParts( 0, 200 );
				this.OverlordSpellIntervalInTurns = 6;
				this.NumberOfNPCsToDamageWhenRespawningWithoutOblivionCrystal = 1;
				// Zero on every level.
				this.DeepGatesAndCitadelsActivateWhenAtMostThisFarFromPurifiedLand = 0;
				this.PreOverlordMonsterSpawnSize = 1;
				this.MaxFreeSummonsPerTurn = 1;
				this.MoraleGainedPerLevelUp = 6;
				this.MoraleGainedPerRescue = 4;
				this.LairPostOverlordSpawnIntervalInTurns = 8;
				// Seeded survivors drop by five per level: 60, 55, 50, 45, 40.
				this.NumberOfSurvivorsToSeedAtWorldGen = 60;
				this.NumberOfWarpPoints = 2;
				break;
			case StrategicDifficultyLevel.d2_Knight:
				this.WoundChanceFromShelterRollModifier = -25;
				this.SurvivorProductionMultiplier = FInt.FromParts(1,100);
				this.MoraleGainFromTriggeringSpecialPower = 5;
				this.BaseFoodConsumptionPerSurvivor = 8;
				this.StartingStockpileAmounts = 175;
				this.StartingMorale = 65;
				this.TurnOverlordEmerges = 14;
				this.OverlordSpellPowerMultiplier = FInt.FromParts( 1, 500 );
				// The interval shortens one turn per level, from 6 on Pawn to 2 on Overlord, while
				// the spell multiplier grows.
				this.OverlordSpellIntervalInTurns = 5;
				this.NumberOfNPCsToDamageWhenRespawningWithoutOblivionCrystal = 2;
				this.DeepGatesAndCitadelsActivateWhenAtMostThisFarFromPurifiedLand = 0;
				this.PreOverlordMonsterSpawnSize = 2;
				this.MaxFreeSummonsPerTurn = 1;
				this.MoraleGainedPerLevelUp = 5;
				this.MoraleGainedPerRescue = 3;
				this.LairPostOverlordSpawnIntervalInTurns = 7;
				this.NumberOfSurvivorsToSeedAtWorldGen = 55;
				this.NumberOfWarpPoints = 3;
				break;
			case StrategicDifficultyLevel.d3_Rook:
				this.WoundChanceFromShelterRollModifier = -15;
				this.SurvivorProductionMultiplier = Mat.One;
				this.MoraleGainFromTriggeringSpecialPower = 4;
				this.BaseFoodConsumptionPerSurvivor = 9;
				this.StartingStockpileAmounts = 150;
				this.StartingMorale = 60;
				this.TurnOverlordEmerges = 14;
				this.OverlordSpellPowerMultiplier = FInt.FromParts( 2, 0 );
				this.OverlordSpellIntervalInTurns = 4;
				this.NumberOfNPCsToDamageWhenRespawningWithoutOblivionCrystal = 3;
				this.DeepGatesAndCitadelsActivateWhenAtMostThisFarFromPurifiedLand = 0;
				this.PreOverlordMonsterSpawnSize = 2;
				this.MaxFreeSummonsPerTurn = 1;
				this.MoraleGainedPerLevelUp = 4;
				this.MoraleGainedPerRescue = 3;
				this.LairPostOverlordSpawnIntervalInTurns = 6;
				this.NumberOfSurvivorsToSeedAtWorldGen = 50;
				this.NumberOfWarpPoints = 4;
				break;
			case StrategicDifficultyLevel.d4_Queen:
				this.WoundChanceFromShelterRollModifier = -5;
				this.SurvivorProductionMultiplier = FInt.FromParts( 0, 900 );
				this.MoraleGainFromTriggeringSpecialPower = 3;
				this.BaseFoodConsumptionPerSurvivor = 10;
				this.StartingStockpileAmounts = 125;
				this.StartingMorale = 55;
				this.TurnOverlordEmerges = 14;
				this.OverlordSpellPowerMultiplier = FInt.FromParts( 3, 0 );
				this.OverlordSpellIntervalInTurns = 3;
				// Damaged NPCs on respawn without an Oblivion Crystal track the level number: one
				// on Pawn up to five on Overlord.
				this.NumberOfNPCsToDamageWhenRespawningWithoutOblivionCrystal = 4;
				this.DeepGatesAndCitadelsActivateWhenAtMostThisFarFromPurifiedLand = 0;
				this.PreOverlordMonsterSpawnSize = 3;
				this.MaxFreeSummonsPerTurn = 2;
				this.MoraleGainedPerLevelUp = 3;
				this.MoraleGainedPerRescue = 2;
				this.LairPostOverlordSpawnIntervalInTurns = 5;
				this.NumberOfSurvivorsToSeedAtWorldGen = 45;
				// Warp points go 2, 3, 4, 6, 7, skipping 5 between Rook and Queen.
				this.NumberOfWarpPoints = 6;
				break;
			case StrategicDifficultyLevel.d5_Overlord:
				this.WoundChanceFromShelterRollModifier = 5;
				this.SurvivorProductionMultiplier = FInt.FromParts( 0, 800 );
				this.MoraleGainFromTriggeringSpecialPower = 2;
				this.BaseFoodConsumptionPerSurvivor = 11;
				this.StartingStockpileAmounts = 100;
				this.StartingMorale = 50;
				this.TurnOverlordEmerges = 14;
				this.OverlordSpellPowerMultiplier = FInt.FromParts( 4, 0 );
				this.OverlordSpellIntervalInTurns = 2;
				this.NumberOfNPCsToDamageWhenRespawningWithoutOblivionCrystal = 5;
				this.DeepGatesAndCitadelsActivateWhenAtMostThisFarFromPurifiedLand = 0;
				this.PreOverlordMonsterSpawnSize = 4;
				this.MaxFreeSummonsPerTurn = 3;
				this.MoraleGainedPerLevelUp = 2;
				this.MoraleGainedPerRescue = 2;
				this.LairPostOverlordSpawnIntervalInTurns = 4;
				this.NumberOfSurvivorsToSeedAtWorldGen = 40;
				this.NumberOfWarpPoints = 7;
				break;
			default:
				// Any level without a case keeps the zero and Mat.One defaults but is still stored
				// in Lookup.
				ZenmevelDebugging.TellTheDeveloper( "StrategicDifficultyLevelData.ctor: no switch case defined for enum value '" + this.Type.ToString() + "'!" );
				break;
		}
	}
	
	public static void Initialize() {
		if ( HasInitialized ) return;
		HasInitialized = true;

		StrategicDifficultyLevelData Data;
		// The loop stops at Lookup.Length, which is StrategicDifficultyLevel.Length; slots below
		// (int)d1_Pawn, if there are any, stay null.
		for ( StrategicDifficultyLevel Type = StrategicDifficultyLevel.d1_Pawn; (int)Type < Lookup.Length; Type++ ) {
			Data = new StrategicDifficultyLevelData( Type );
			Lookup[(int)Type] = Data;
		}

		// World.Instance must exist here; because of the guard above, this default is applied only
		// on the first call and never overwrites a chosen difficulty later.
		World.Instance.CurrentStrategicDifficulty = Lookup[(int)StrategicDifficultyLevel.d3_Rook];
	}
}

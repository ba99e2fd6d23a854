/*
 * Holds static data for each world map monster type: power, movement, summon cost, morale reward,
 * drawing offset, animator and localized text. Initialize fills Lookup once for every value from
 * None up to Length - 1 and loads the shared nine-frame power overlay sheet. UpdateNonSim then
 * advances the animator of every real type each frame, so it must run only after Initialize.
 */
using System;
using UnityEngine;

public class WorldMapMonsterTypeData {
	public WorldMapMonsterType Type;
	public string Name;
	public string Description;
	public int MaxPower = 0;
	public int MovementRate = 0;
	public bool CanDestroyMultipleTilesPerTurn = false;
	public OtherAnimator WorldMapAnimator = null;
	/// <summary>
	/// Types on 32-pixel tiles are drawn offset by (-5, -2), and those on 64-pixel tiles by (-10,
	/// -5).
	/// </summary>
	public ZenmevelPoint DrawingOffset = ZenmevelPoint.ZeroZeroPoint;
	/// <summary>
	/// Summon cost rises with power: 10, 25, 45, 80, 100 for power 1, 2, 4, 6, 8.
	/// </summary>
	public int OverlordPowerToSummonEach = 0;
	public int MoraleGainForKilling = 0;

	public static WorldMapMonsterTypeData[] Lookup = new WorldMapMonsterTypeData[(int)WorldMapMonsterType.Length];
	private static bool HasInitialized = false;

	public WorldMapMonsterTypeData( WorldMapMonsterType Type ) {
		this.Type = Type;

		string AnimatorName = "";
		int AnimatorFrames = 0;
		int AnimatorTileSize = 0;
		SpriteDict AnimatorSpriteDict = SpriteDict.None;
		bool HasName = true;
		// Stays false for every type here and is passed straight to OtherAnimator.Create.
		bool IsIndividualTextures = false;
		switch( this.Type ) {
			case WorldMapMonsterType.None:
			case WorldMapMonsterType.Length:
				// None and Length keep a null Name and Description and, with an empty
				// AnimatorName, a null animator.
				HasName = false;
				break;
			case WorldMapMonsterType.WallCroc:
				this.MaxPower = 1;
				this.MovementRate = 5;
				this.CanDestroyMultipleTilesPerTurn = false;
				this.OverlordPowerToSummonEach = 10;
				this.MoraleGainForKilling = 1;
				AnimatorName = "Monster1_WallCroc";
				AnimatorFrames = 5;
				AnimatorTileSize = 32;
				AnimatorSpriteDict = SpriteDict.d128;
				this.DrawingOffset.X = -5;
				this.DrawingOffset.Y = -2;
				break;
			case WorldMapMonsterType.IceBat:
				this.MaxPower = 2;
				this.MovementRate = 7;
				this.CanDestroyMultipleTilesPerTurn = false;
				this.OverlordPowerToSummonEach = 25;
				this.MoraleGainForKilling = 1;
				AnimatorName = "Monster2_IceBat";
				AnimatorFrames = 7;
				AnimatorTileSize = 32;
				AnimatorSpriteDict = SpriteDict.d128;
				this.DrawingOffset.X = -5;
				this.DrawingOffset.Y = -2;
				break;
			case WorldMapMonsterType.Archaeopteryx:
				this.MaxPower = 4;
				this.MovementRate = 6;
				this.CanDestroyMultipleTilesPerTurn = false;
				this.OverlordPowerToSummonEach = 45;
				this.MoraleGainForKilling = 1;
				AnimatorName = "Monster3_Archaeopteryx";
				AnimatorFrames = 12;
				AnimatorTileSize = 32;
				AnimatorSpriteDict = SpriteDict.d128;
				this.DrawingOffset.X = -5;
				this.DrawingOffset.Y = -2;
				break;
			case WorldMapMonsterType.Deinonychus:
				this.MaxPower = 6;
				this.MovementRate = 6;
				// Only the two 64-pixel types, Deinonychus and AurochWarrior, may destroy several
				// tiles in one turn.
				this.CanDestroyMultipleTilesPerTurn = true;
				this.OverlordPowerToSummonEach = 80;
				this.MoraleGainForKilling = 1;
				AnimatorName = "Monster4_Deinonychus";
				AnimatorFrames = 8;
				AnimatorTileSize = 64;
				AnimatorSpriteDict = SpriteDict.d256;
				this.DrawingOffset.X = -10;
				this.DrawingOffset.Y = -5;
				break;
			case WorldMapMonsterType.AurochWarrior:
				this.MaxPower = 8;
				this.MovementRate = 6;
				this.CanDestroyMultipleTilesPerTurn = true;
				this.OverlordPowerToSummonEach = 100;
				// AurochWarrior is the only type worth 2 morale; every other type gives 1.
				this.MoraleGainForKilling = 2;
				AnimatorName = "Monster5_AurochWarrior";
				AnimatorFrames = 8;
				AnimatorTileSize = 64;
				AnimatorSpriteDict = SpriteDict.d256;
				this.DrawingOffset.X = -10;
				this.DrawingOffset.Y = -5;
				break;
			default:
				// A type without a case still gets a name lookup, because HasName stays true, but
				// gets no animator.
				ZenmevelDebugging.TellTheDeveloper( "WorldMapMonsterTypeData.ctor: no switch case defined for enum value '" + this.Type.ToString() + "'!" );
				break;
		}

		if ( AnimatorName != "" ) {
			this.WorldMapAnimator = OtherAnimator.Create( "Misc/" + AnimatorName, AnimatorFrames, IsIndividualTextures, 10f, CompressionType.None, TextureWrapMode.Clamp, AnimatorTileSize, AnimatorSpriteDict, true );
		}
		if ( HasName ) {
			this.Name = Language.Current.GetValue("WorldMapMonsterType_Name_" + this.Type);
			this.Description = Language.Current.GetValue("WorldMapMonsterType_Description_" + this.Type);
		}
	}
	
	/// <summary>
	/// Null until Initialize runs; WorldMapMonster indexes it by power minus one.
	/// </summary>
	public static IGameImage[] OverlayImagesByPower = null;
	
	public static void Initialize() {
		if ( HasInitialized ) return;
		HasInitialized = true;

		WorldMapMonsterTypeData Data;
		for ( WorldMapMonsterType Type = WorldMapMonsterType.None; Type < WorldMapMonsterType.Length; Type++ ) {
			Data = new WorldMapMonsterTypeData( Type );
			Lookup[(int)Type] = Data;
		}

		// Nine frames, one per power value from 1 to 9.
		OtherAnimator OverlayAnimator = OtherAnimator.Create( "Misc/MonsterNumbersOverlay", 9, false, 10f, CompressionType.None, TextureWrapMode.Clamp, 32, SpriteDict.d128, true );
		OverlayImagesByPower = OverlayAnimator.Images;
	}

	public static void UpdateNonSim() {
		// Starting at WallCroc skips None, whose WorldMapAnimator is null.
		for ( WorldMapMonsterType Type = WorldMapMonsterType.WallCroc; Type < WorldMapMonsterType.Length; Type++ )
			Lookup[(int)Type].UpdateNonSim_Instance();
	}
	private void UpdateNonSim_Instance() {
		this.WorldMapAnimator.UpdateNonSim();
	}
}

/*
 * Represents one monster on the world map with its type data, location and remaining power.
 * CreateBrandNew and DeserializeFrom both add the new monster to
 * World.Instance.AllWorldMapMonsters, and TakeDamage removes it once its power reaches zero. Each
 * location assignment goes through the property, which records it in MovesDuringLastTurn.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WorldMapMonster {
	public WorldMapMonsterTypeData TypeData;
	public ZenmevelPoint worldMapLocation;
	public ZenmevelPoint WorldMapLocation { get {
			return this.worldMapLocation; } 
		set { 
			MovesDuringLastTurn.Add(value);
			this.worldMapLocation = value; } }
	public int CurrentPower;
	public readonly List<ZenmevelPoint> MovesDuringLastTurn = new List<ZenmevelPoint>();

	private WorldMapMonster() {
	}

	/// <summary>
	/// Starts at the type's MaxPower, and because the location goes through the property, the spawn
	/// point becomes the first entry of MovesDuringLastTurn.
	/// </summary>
	public static WorldMapMonster CreateBrandNew( WorldMapMonsterTypeData MonsterTypeData, ZenmevelPoint WorldMapLocation ) {
		WorldMapMonster Result = new WorldMapMonster();
		Result.TypeData = MonsterTypeData;
		Result.WorldMapLocation = WorldMapLocation;
		Result.CurrentPower = Result.TypeData.MaxPower;
		World.Instance.AllWorldMapMonsters.Add( Result );
		return Result;
	}

	public void SerializeTo( ZenmevelSerializationBuffer Buffer, bool IsForSendingOverNetwork ) {
		// The order type, X, Y, power must match the reads in DeserializeFrom.
		Buffer.Add( (Int32)this.TypeData.Type );
		Buffer.AddDelimiterAnd( this.WorldMapLocation.X );
		Buffer.AddDelimiterAnd( this.WorldMapLocation.Y );
		Buffer.AddDelimiterAnd( this.CurrentPower );
	}

	public static WorldMapMonster DeserializeFrom( ZenmevelDeserializationBuffer InputBuffer, 
		int FromWorldSerializationVersion, bool IsFromTheNetwork ) {
		
		WorldMapMonster Result = new WorldMapMonster();
		int TypeValue = InputBuffer.ReadInt32();
		// None, Length and anything outside that range throw instead of falling back to a default
		// type.
		if ( TypeValue <= (int)WorldMapMonsterType.None || TypeValue >= (int)WorldMapMonsterType.Length )
			throw new InvalidOperationException( "WorldMapMonster.DeserializeFrom: invalid monster type value '" + TypeValue + "'!" );
		Result.TypeData = WorldMapMonsterTypeData.Lookup[TypeValue];
		// C# evaluates arguments left to right, so the first read becomes X; the setter also
		// records the loaded point as a move.
		Result.WorldMapLocation = ZenmevelPoint.Create( InputBuffer.ReadInt32(),InputBuffer.ReadInt32() );
		Result.CurrentPower= InputBuffer.ReadInt32();
		World.Instance.AllWorldMapMonsters.Add( Result );
		return Result;
	}

	public IGameImage GetCurrentImageForWorldMap( out IGameImage OverlayImage ) {
		if ( CurrentPower <= 0 ) {
			OverlayImage = null;
		} else {
			// Power p shows overlay frame p - 1, so power 3 uses frame 2; at zero or below no
			// overlay is returned.
			OverlayImage = WorldMapMonsterTypeData.OverlayImagesByPower[this.CurrentPower-1];
		}
		return this.TypeData.WorldMapAnimator.Image;
	}

	public void TakeDamage( int AmountOfDamage, AbilityUseResult Result ) {
		this.CurrentPower -= AmountOfDamage;
		// The monster leaves the world list at zero or below, but its power stays at the negative
		// value.
		if ( this.CurrentPower <= 0 ) {
			if ( World.Instance.AllWorldMapMonsters.Contains( this ) )
				World.Instance.AllWorldMapMonsters.Remove( this );
		}
	}
}

/*
 * Holds the per-survivor state of an allied NPC: dispatch mission tallies, survivor state, class,
 * power, turn flags, last world map point and an undo target. SerializeTo writes a fixed field
 * sequence, and DeserializeFrom reads it back, taking the newer fields only when the world
 * serialization version is high enough and filling class and power for older saves from the
 * world's current recruited survivors. HandleResyncData walks a separate field sequence in both
 * directions from one method, so the writer and reader cannot drift apart. Setting
 * WorldMapLocation also appends to MovesDuringLastTurn; here only a resync read clears that list.
 */
using System;
using System.Collections.Generic;

public class NPCAllyData {
	/// <summary>
	/// Historical Tracking, how many times this survivor succeeded at a dispatch mission.
	/// </summary>
	public int NumberOfSuccessfulDispatchMissions = 0;
	/// <summary>
	/// Historical Tracking, how many times this survivor failed at a dispatch mission.
	/// </summary>
	public int NumberOfFailedDispatchMissions = 0;
	/// <summary>
	/// Keeps track of which base on the World Map that this Survivor was involved in an event at.
	/// </summary>
	private ZenmevelPoint LastInvolvedInMissionAtWorldMapPoint = ZenmevelPoint.ZeroZeroPoint;
	/// <summary>
	/// Set by TakeDamage for any positive amount; saves read it only from version 137 on, so it
	/// stays false for older ones.
	/// </summary>
	public bool HasBeenDamagedThisTurn = false;
	/// <summary>
	/// Starts as NotSurvivor; BeInitiallyRecruited, BeKilled, deserialization and resync are the
	/// only places here that change it.
	/// </summary>
	private SurvivorState survivorState = SurvivorState.NotSurvivor;
	public bool HasActedThisTurn = false;
	public NPCClassType ClassType = NPCClassType.None;
	/// <summary>
	/// TakeDamage subtracts without a floor, so this can reach zero or below; HealByOnePoint stops
	/// at the class MaxPower.
	/// </summary>
	private int currentPower = 0;
	public bool IsAllowedToUndoMove = false;
	public ZenmevelPoint PointToUndoTowards = ZenmevelPoint.ZeroZeroPoint;
	/// <summary>
	/// The reference is readonly but the contents are not: every WorldMapLocation assignment adds
	/// an entry, and assigning the same point twice adds it twice.
	/// </summary>
	public readonly List<ZenmevelPoint> MovesDuringLastTurn = new List<ZenmevelPoint>();
	public DispatchMissionType LastDispatchMissionType = DispatchMissionType.None;

	public SurvivorState SurvivorState { get { return this.survivorState; } }
	public int CurrentPower { get { return this.currentPower; } }
	/// <summary>
	/// Writes straight to the backing field, as deserialization and resync do, skip the move list;
	/// only this setter records a move.
	/// </summary>
	public ZenmevelPoint WorldMapLocation { get {
			return this.LastInvolvedInMissionAtWorldMapPoint; } 
		set { 
			MovesDuringLastTurn.Add(value);
			this.LastInvolvedInMissionAtWorldMapPoint = value; } }

	public NPCAllyData(bool InitializeStartingSkills, MersenneTwister Random) {

	}

	/// <summary>
	/// The write order here must match the read order in DeserializeFrom exactly, because the
	/// reader consumes values by position rather than by name.
	/// </summary>
	public void SerializeTo( ZenmevelSerializationBuffer Buffer, bool IsForSendingOverNetwork ) {
		Buffer.AddDelimiterAnd(NumberOfSuccessfulDispatchMissions);
		Buffer.AddDelimiterAnd(NumberOfFailedDispatchMissions);
		Buffer.AddDelimiterAnd(0); // obsolete var 1
		Buffer.AddDelimiterAnd(0); // obsolete var 2
		// Three more zero placeholders follow the two marked obsolete ones, so five unused ints
		// sit in front of the survivor state and line up with the five discarded reads.
		Buffer.AddDelimiterAnd(0);
		Buffer.AddDelimiterAnd(0);
		Buffer.AddDelimiterAnd(0);
		Buffer.AddDelimiterAnd((int)this.SurvivorState); 
		Buffer.AddDelimiterAnd(HasActedThisTurn);
		// The location is written from the private field, so serializing never touches the
		// property or the move list.
		Buffer.AddDelimiterAnd(LastInvolvedInMissionAtWorldMapPoint.X);
		Buffer.AddDelimiterAnd(LastInvolvedInMissionAtWorldMapPoint.Y);

		// Everything from here on is read back only from newer versions: class and power from 134,
		// the damage flag from 137, and the undo fields from 146.
		Buffer.AddDelimiterAnd((Int32)this.ClassType);
		Buffer.AddDelimiterAnd(this.CurrentPower);
		Buffer.AddDelimiterAnd(this.HasBeenDamagedThisTurn);
		Buffer.AddDelimiterAnd(this.IsAllowedToUndoMove);
		Buffer.AddDelimiterAnd(this.PointToUndoTowards.X);
		Buffer.AddDelimiterAnd(this.PointToUndoTowards.Y);

	}

	/// <summary>
	/// Builds a blank ally and reads values in the order SerializeTo writes them; any mismatch
	/// shifts every later read in the same buffer.
	/// </summary>
	public static NPCAllyData DeserializeFrom( ZenmevelDeserializationBuffer InputBuffer, 
		int FromWorldSerializationVersion, bool IsFromTheNetwork,
		int GameVersionIfLoadingPlayerOrNPCFromDisk ) {

		NPCAllyData Result = new NPCAllyData( false, null );
		Result.NumberOfSuccessfulDispatchMissions = InputBuffer.ReadInt32();
		Result.NumberOfFailedDispatchMissions = InputBuffer.ReadInt32();
		// These five reads are discarded only to advance the buffer past the placeholder slots.
		InputBuffer.ReadInt32(); // obsolete var 1
		InputBuffer.ReadInt32(); // obsolete var 2
		InputBuffer.ReadInt32();
		InputBuffer.ReadInt32();
		InputBuffer.ReadInt32();

		Result.survivorState = (SurvivorState)InputBuffer.ReadInt32();
		if ( Result.survivorState == SurvivorState.DeprecatedDoNotRemove_RecruitedButWoundedSurvivor )
			Result.survivorState = SurvivorState.RecruitedSurvivor; //never want to be in the deprecated state
		Result.HasActedThisTurn = InputBuffer.ReadBool();
		// Assigning X and Y on the private field leaves MovesDuringLastTurn empty for a freshly
		// loaded ally.
		Result.LastInvolvedInMissionAtWorldMapPoint.X = InputBuffer.ReadInt32();
		Result.LastInvolvedInMissionAtWorldMapPoint.Y = InputBuffer.ReadInt32();


		if ( FromWorldSerializationVersion >= 134 ) {
			int ClassTypeValue = InputBuffer.ReadInt32();
			// An out-of-range stored value falls back to None instead of being cast blindly; None
			// has zero StartingPower and MaxPower.
			Result.ClassType = IsValidClassType( ClassTypeValue ) ? (NPCClassType)ClassTypeValue : NPCClassType.None;
			Result.currentPower = InputBuffer.ReadInt32();
		} else {
			//conversion logic to assign class types and starting power for old save games

			int ScoutCount = 0, SkirmisherCount = 0, SoldierCount = 0;
			// Counts only RecruitedSurvivor allies per class among
			// World.Instance.NPCStateDescriptors, so World.Instance must already exist; the result
			// depends on which descriptors already carry AllyData when this runs.
			for ( int i = 0; i < World.Instance.NPCStateDescriptors.Count; i++ ) {
				NPCStateDescriptor NPC = World.Instance.NPCStateDescriptors[i];
				if ( NPC.AllyData == null ) continue;
				
				SurvivorState State = NPC.AllyData.SurvivorState;
				if ( State != SurvivorState.RecruitedSurvivor ) continue; //only care about recruited survivors

				switch ( NPC.AllyData.ClassType ) {
					case NPCClassType.Scout:		ScoutCount++;		break;
					case NPCClassType.Skirmisher:	SkirmisherCount++;	break;
					case NPCClassType.Soldier:		SoldierCount++;		break;
				}
			}

			//each NPC gets assigned a class, where the rarest classes are prioritized and we go from least to most powerful, to adjust difficulty
			if ( ScoutCount <= SkirmisherCount && ScoutCount <= SoldierCount )
				Result.ClassType = NPCClassType.Scout;
			else if ( SkirmisherCount <= SoldierCount )
				Result.ClassType = NPCClassType.Skirmisher;
			else
				Result.ClassType = NPCClassType.Soldier;

			//set starting power according to the class
			NPCClassTypeData ClassTypeData = NPCClassTypeData.Lookup[(int)Result.ClassType];
			Result.currentPower = ClassTypeData.StartingPower;
		}

		if ( FromWorldSerializationVersion >= 137 ) {
			Result.HasBeenDamagedThisTurn = InputBuffer.ReadBool();
		}

		// Older saves keep IsAllowedToUndoMove false and PointToUndoTowards at
		// ZenmevelPoint.ZeroZeroPoint.
		if ( FromWorldSerializationVersion >= 146 ) {
			Result.IsAllowedToUndoMove = InputBuffer.ReadBool();
			Result.PointToUndoTowards.X = InputBuffer.ReadInt32();
			Result.PointToUndoTowards.Y = InputBuffer.ReadInt32();
		}
		

		return Result;
	}

	private static bool IsValidClassType( int Value ) {
		// Accepts 0 up to Length - 1, so None passes as valid.
		return Value >= 0 && Value < (int)NPCClassType.Length;
	}

	/// <summary>
	/// A zero or negative amount still changes power (a negative one raises it) but does not set
	/// the damage flag; power 3 taking 5 ends at -2 with the flag set.
	/// </summary>
	public void TakeDamage(int AmountOfDamage) {
		this.currentPower -= AmountOfDamage;
		if ( AmountOfDamage > 0 )
			this.HasBeenDamagedThisTurn = true;
	}

	public void BeInitiallyRecruited() {
		this.survivorState = SurvivorState.RecruitedSurvivor;
	}

	public void BeKilled() {
		this.survivorState = SurvivorState.RecruitedButDeadSurvivor;
	}

	public void HealByOnePoint() {
		// Does nothing once power is at or above the class maximum; a Scout at 4 stays at 4, and
		// an ally of class None, whose MaxPower is 0, never heals above 0.
		if ( !( this.CurrentPower < NPCClassTypeData.Lookup[(int)ClassType].MaxPower ) ) return;
		this.currentPower++;
	}

	/// <summary>
	/// Overwrites the current value whatever it was, including power above StartingPower.
	/// </summary>
	public void SetCurrentPowerToStartingForClass() {
		NPCClassTypeData Data = NPCClassTypeData.Lookup[(int)this.ClassType];
		this.currentPower = Data.StartingPower;
	}

	/// <summary>
	/// Each field is written or read at the same position depending on the flag, so both sides see
	/// one sequence; this sequence differs from SerializeTo and also carries
	/// LastDispatchMissionType and the move list.
	/// </summary>
	public void HandleResyncData( WorldResyncData Result, bool IsWritingInsteadOfReading ) {
			if ( IsWritingInsteadOfReading )
			Result.OutputBuffer.AddDelimiterAnd((Int32)this.ClassType);
		else {
			int ClassTypeValue = Result.InputBuffer.ReadInt32();
			// On a read, an invalid class value keeps the ally's existing class instead of falling
			// back to None.
			if ( IsValidClassType( ClassTypeValue ) )
				this.ClassType = (NPCClassType)ClassTypeValue;
		}
		if ( IsWritingInsteadOfReading )
			Result.OutputBuffer.AddDelimiterAnd(this.CurrentPower);
		else
			this.currentPower= Result.InputBuffer.ReadInt32();
		if ( IsWritingInsteadOfReading )
			Result.OutputBuffer.AddDelimiterAnd(this.HasActedThisTurn);
		else
			this.HasActedThisTurn = Result.InputBuffer.ReadBool();
		if ( IsWritingInsteadOfReading )
			Result.OutputBuffer.AddDelimiterAnd(this.HasBeenDamagedThisTurn);
		else
			this.HasBeenDamagedThisTurn = Result.InputBuffer.ReadBool();
		if ( IsWritingInsteadOfReading )
			Result.OutputBuffer.AddDelimiterAnd(this.IsAllowedToUndoMove);
		else
			this.IsAllowedToUndoMove = Result.InputBuffer.ReadBool();
		if ( IsWritingInsteadOfReading ) {
			Result.OutputBuffer.AddDelimiterAnd((Int32)this.LastDispatchMissionType);
		} else {
			this.LastDispatchMissionType = (DispatchMissionType)Result.InputBuffer.ReadInt32();
		}
		if ( IsWritingInsteadOfReading ) {
			Result.OutputBuffer.AddDelimiterAnd(this.LastInvolvedInMissionAtWorldMapPoint.X);
			Result.OutputBuffer.AddDelimiterAnd(this.LastInvolvedInMissionAtWorldMapPoint.Y);
		} else {
			// Reading into the private field avoids adding a move; the list is rebuilt from the
			// buffer just below.
			this.LastInvolvedInMissionAtWorldMapPoint.X = Result.InputBuffer.ReadInt32();
			this.LastInvolvedInMissionAtWorldMapPoint.Y = Result.InputBuffer.ReadInt32();
		}
		
		if ( IsWritingInsteadOfReading ) {
			// Written as a count followed by X, Y pairs, so two moves take five values; the read
			// clears the list first so entries are replaced, not appended.
			Result.OutputBuffer.AddDelimiterAnd(this.MovesDuringLastTurn.Count);
			for ( int i = 0; i < this.MovesDuringLastTurn.Count; i++ ) {
				Result.OutputBuffer.AddDelimiterAnd(this.MovesDuringLastTurn[i].X);
				Result.OutputBuffer.AddDelimiterAnd(this.MovesDuringLastTurn[i].Y);
			}
		} else {
			this.MovesDuringLastTurn.Clear();
			Int32 Count = Result.InputBuffer.ReadInt32();
			for ( int i = 0; i < Count; i++ )
				this.MovesDuringLastTurn.Add(ZenmevelPoint.Create(Result.InputBuffer.ReadInt32(), Result.InputBuffer.ReadInt32()));
		}
		if ( IsWritingInsteadOfReading )
			Result.OutputBuffer.AddDelimiterAnd(this.NumberOfFailedDispatchMissions);
		else
			this.NumberOfFailedDispatchMissions= Result.InputBuffer.ReadInt32();
		if ( IsWritingInsteadOfReading )
			Result.OutputBuffer.AddDelimiterAnd(this.NumberOfSuccessfulDispatchMissions);
		else
			this.NumberOfSuccessfulDispatchMissions= Result.InputBuffer.ReadInt32();
		if ( IsWritingInsteadOfReading ) {
			Result.OutputBuffer.AddDelimiterAnd(this.PointToUndoTowards.X);
			Result.OutputBuffer.AddDelimiterAnd(this.PointToUndoTowards.Y);
		} else {
			this.PointToUndoTowards.X = Result.InputBuffer.ReadInt32();
			this.PointToUndoTowards.Y = Result.InputBuffer.ReadInt32();
		}
		if ( IsWritingInsteadOfReading )
			Result.OutputBuffer.AddDelimiterAnd((Int32)this.survivorState);
		else
			this.survivorState= (SurvivorState)Result.InputBuffer.ReadInt32();


	}
}

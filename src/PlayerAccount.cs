/*
 * Keeps one player's account state: identity, the entity the player controls, mage class choices
 * per tier, perks and deselected feats, visited regions and chunks, permission flags and one-time
 * text interjections. Accounts come from CreateBrandNew, which also adds them to
 * World.Instance.AllPlayerAccounts, or from DeserializeFrom, and SerializeTo writes the fields in
 * the exact order DeserializeFrom reads them. The network form drops the customer ID and six
 * permission flags and adds playable characters and pause state. On a server, each account tracks
 * connection and inactivity and batches entity updates for its client into one message. On a
 * client, the local account periodically sends its controlled entity's position to the server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PlayerAccount
{
	/// <summary>
	/// Taken from World.Instance.GetNextPlayerPrimaryKeyID for new accounts or read from the
	/// buffer; loading raises the world's GlobalLastPlayerPrimaryKeyID to at least this value.
	/// </summary>
	public int PlayerPrimaryKeyID;
	/// <summary>
	/// Changed through SetCurrentlyControlledEntity, which notifies old and new entities; only
	/// DeserializeFrom writes it directly.
	/// </summary>
	private GameEntity currentlyControlledEntity = null;
	public bool HasEverCraftedASpellGem = false;
	public bool HasEverCraftedASpellScroll = false;
	public string Username = null;
	/// <summary>
	/// Filled and written only in the network form of serialization.
	/// </summary>
	public readonly List<GameEntity> AllPlayableCharacters = new List<GameEntity>();
	public long LastConnectedActualWorldSecond = 0;
	/// <summary>
	/// Default until CreateBrandNew picks tier 1's first class or DeserializeFrom reads a valid
	/// index.
	/// </summary>
	public MageClassTypeData MageClass = MageClassTypeData.Lookup[7];
	/// <summary>
	/// Five tiers of five classes each, allocated by the constructor; row 0 is tier 1 in
	/// GetClassOfTierAndIndex.
	/// </summary>
	public readonly MageClassType[][] AvailableMageClasses = new MageClassType[5][];
	/// <summary>
	/// Index is level minus one, so level 1 uses entry 0.
	/// </summary>
	private readonly List<PerkType> SelectedPerks = new List<PerkType>();
	/// <summary>
	/// A feat the world offers counts as in use unless it is listed here.
	/// </summary>
	private readonly List<FeatType> DeselectedFeats = new List<FeatType>();
	public readonly List<int> VisitedRegionIDs = new List<int>();
	public readonly List<int> VisitedChunkIDs = new List<int>();
	public EquipmentPiece CurrentEquipment = null;
	public readonly List<TextInterjectionType> EncounteredOneTimeInterjectionTypes = new List<TextInterjectionType>();
	/// <summary>
	/// Pairs an interjection type with an int counter; written as two ints per entry.
	/// </summary>
	public readonly List<RefPair<TextInterjectionType,int>> EncounteredSequentialInterjectionTypes = new List<RefPair<TextInterjectionType,int>>();
	/// <summary>
	/// The constructor raises this to 3 in quick-start worlds.
	/// </summary>
	public int LastGameTurnWasOnWorldMap = 1; //if we're in the load staging area, then the first time we go back to the world map, we should not put a flag
	public WorldMapVisualOverlayType WorldMapOverlayType = WorldMapVisualOverlayType.Normal;
	/// <summary>
	/// The server sets this from connection changes in SetIsConnected; it travels only in the
	/// network form.
	/// </summary>
	public bool ServerSaysThisPlayerAccountIsActiveNonSim = false;
	/// <summary>
	/// Mirrors IsThisPlayerDirectlyPaused; the network form writes this value and the reader stores
	/// it back into IsThisPlayerDirectlyPaused.
	/// </summary>
	public bool IsThisPlayerPaused
	{
		get
		{
			if ( IsThisPlayerDirectlyPaused ) return true; //if I am directly paused, then I am paused;
			return false;
		}
	}
	public bool IsThisPlayerDirectlyPaused = false; //more of a UI thing, accounts for the icon showing up and stuff
	/// <summary>
	/// -1 means unset; when both saved IDs are set, SerializeTo prefers them over the entity's live
	/// chunk.
	/// </summary>
	public int SavedChunkID = -1;
	public int SavedRegionID = -1;
	/// <summary>
	/// -1 means unset; network loads leave it at -1.
	/// </summary>
	public int CustomerID = -1;
	/// <summary>
	/// Seven permission flags; all but the settlement deploy one are kept out of the network form.
	/// </summary>
	public bool HasSpecificallyBeenGivenGlyphTransplantPermission = false;
	public bool HasSpecificallyBeenGivenGuardianScrollPermission = false;
	public bool HasSpecificallyBeenGivenIncreaseCPPermission = false;
	public bool HasSpecificallyBeenGivenChangeDifficultyPermission = false;
	public bool HasSpecificallyBeenGivenKickAndBanPermission = false;
	public bool HasSpecificallyBeenGivenRenamePermission = false;
	public bool HasSpecificallyBeenGivenDeployItemInSettlementPermission = false;
	/// <summary>
	/// Receives the entity location from GameEntity.DeserializeFrom and, on disconnect, the
	/// entity's last location in a chunk.
	/// </summary>
	public ZenmevelPoint deserializedCurrentlyControlledEntityLocation = ZenmevelPoint.ZeroZeroPoint;

	/// <summary>
	/// -1 means no live connection; queued entity updates are dropped instead of sent while it is
	/// negative.
	/// </summary>
	public int CurrentConnectionIndex = -1;

	/// <summary>
	/// Reset to false on every real change of connection state in SetIsConnected.
	/// </summary>
	public bool HasAdminRights = false;
	public bool LocalUseOnly_HaveRequestedLocalPauseSinceLastResponseToLocalPause = false;

	/// <summary>
	/// Reads World.Instance, so a world must exist before any account is built.
	/// </summary>
	private PlayerAccount()
	{
		for ( int i = 0; i < this.AvailableMageClasses.Length; i++ )
			this.AvailableMageClasses[i] = new MageClassType[5];

		if ( World.Instance.IsQuickStartWorld )
			this.LastGameTurnWasOnWorldMap = 3;
	}

	/// <summary>
	/// Allocates a new primary key, fills every tier with random classes from
	/// Configuration.PermanentRandom, passing the tier's partly filled array, and makes the first
	/// class of tier 1 the active MageClass.
	/// </summary>
	public static PlayerAccount CreateBrandNew( int CustomerID, String Username )
	{
		PlayerAccount Account = new PlayerAccount();

		Account.PlayerPrimaryKeyID = World.Instance.GetNextPlayerPrimaryKeyID();
		Account.CustomerID = CustomerID;
		Account.Username = Username;

		for ( int tierIndex = 0; tierIndex < Account.AvailableMageClasses.Length; tierIndex++ )
		{
			MageClassType[] classArray = Account.AvailableMageClasses[tierIndex];
			for ( int classIndex = 0; classIndex < classArray.Length; classIndex++ )
			{
				classArray[classIndex] = MageClassTypeData.GetRandomClassOfTier( Configuration.PermanentRandom, tierIndex + 1, classArray );
				if ( tierIndex == 0 && classIndex == 0 )
					Account.MageClass = MageClassTypeData.Lookup[(int)classArray[classIndex]];
			}
		}

		// Levels 1 to 16 each start with that level's perk at index 0.
		for ( int i = 0; i < 16; i++ )
			Account.SelectedPerks.Add( World.Instance.GetPerkOfLevelAndIndex( i + 1, 0 ) );

		// Registration is a side effect: every account made here is in the world's list before it
		// is returned.
		World.Instance.AllPlayerAccounts.Add( Account );

		return Account;
	}

	/// <summary>
	/// Field order must match DeserializeFrom exactly; IsForSendingOverNetwork must equal the
	/// reader's IsLoadingFromNetwork or later fields are misread.
	/// </summary>
	public void SerializeTo( ZenmevelSerializationBuffer OutputBuffer, bool IsForSendingOverNetwork )
	{
		// The first value has no delimiter before it; each later value is preceded by one.
		OutputBuffer.Add( PlayerPrimaryKeyID );
		if ( !IsForSendingOverNetwork )
			OutputBuffer.AddDelimiterAnd( CustomerID );
		OutputBuffer.AddDelimiterAnd( Username );
		// A presence flag comes first; the chunk ID, region ID and entity follow only when an
		// entity exists.
		if ( CurrentlyControlledEntity == null )
			OutputBuffer.AddDelimiterAnd( false );
		else
		{
			OutputBuffer.AddDelimiterAnd( true );

			// Saved IDs from a disconnect win; an entity outside any chunk writes -1 for both.
			if ( SavedChunkID != -1 && SavedRegionID != -1 )
			{
				OutputBuffer.AddDelimiterAnd( SavedChunkID );
				OutputBuffer.AddDelimiterAnd( SavedRegionID );
			}
			else if ( CurrentlyControlledEntity.CurrentChunk == null )
			{
				OutputBuffer.AddDelimiterAnd( -1 );
				OutputBuffer.AddDelimiterAnd( -1 );
			}
			else
			{
				OutputBuffer.AddDelimiterAnd( CurrentlyControlledEntity.CurrentChunk.ChunkPrimaryKeyID );
				OutputBuffer.AddDelimiterAnd( CurrentlyControlledEntity.CurrentChunk.Region.RegionPrimaryKeyID );
			}

			// Separates the nested entity data from the region ID before it.
			OutputBuffer.AddDelimiter();
			CurrentlyControlledEntity.SerializeTo( OutputBuffer, IsForSendingOverNetwork );
		}
		OutputBuffer.AddDelimiterAnd( HasEverCraftedASpellGem );
		OutputBuffer.AddDelimiterAnd( HasEverCraftedASpellScroll );
		
		// Playable characters are written only for the network, as a count followed by each
		// entity.
		if ( IsForSendingOverNetwork )
		{
			OutputBuffer.AddDelimiterAnd( this.AllPlayableCharacters.Count );
			for ( int i = 0; i < AllPlayableCharacters.Count; i++ )
			{
				OutputBuffer.AddDelimiter();
				AllPlayableCharacters[i].SerializeTo( OutputBuffer, true );
			}
		}

		//NOTE: If you add more stuff here, also add the same stuff to World.cs!
		
		if ( IsForSendingOverNetwork )
		{
			OutputBuffer.AddDelimiterAnd( this.ServerSaysThisPlayerAccountIsActiveNonSim );
			OutputBuffer.AddDelimiterAnd( this.IsThisPlayerPaused );
		}
		// Written as the enum's int; the reader ignores values outside MageClassTypeData.Lookup.
		OutputBuffer.AddDelimiterAnd( (int)this.MageClass.Type );
		// Tier count and each tier's length are written so the reader can skip values beyond its
		// own 5 by 5 array.
		OutputBuffer.AddDelimiterAnd( this.AvailableMageClasses.Length );
		for ( int i = 0; i < AvailableMageClasses.Length; i++ )
		{
			MageClassType[] classArray = AvailableMageClasses[i];
			OutputBuffer.AddDelimiterAnd( classArray.Length );
			for ( int j = 0; j < classArray.Length; j++ )
				OutputBuffer.AddDelimiterAnd( (int)classArray[j] );
		}
		OutputBuffer.AddDelimiterAnd( SelectedPerks.Count );
		for ( int i = 0; i < SelectedPerks.Count; i++ )
			OutputBuffer.AddDelimiterAnd( (int)SelectedPerks[i] );
		OutputBuffer.AddDelimiterAnd( DeselectedFeats.Count );
		for ( int i = 0; i < DeselectedFeats.Count; i++ )
			OutputBuffer.AddDelimiterAnd( (int)DeselectedFeats[i] );
		OutputBuffer.AddDelimiterAnd( VisitedRegionIDs.Count );
		for ( int i = 0; i < VisitedRegionIDs.Count; i++ )
			OutputBuffer.AddDelimiterAnd( VisitedRegionIDs[i] );
		OutputBuffer.AddDelimiterAnd( VisitedChunkIDs.Count );
		for ( int i = 0; i < VisitedChunkIDs.Count; i++ )
			OutputBuffer.AddDelimiterAnd( VisitedChunkIDs[i] );
		// These six permission flags appear only in the disk form.
		if ( !IsForSendingOverNetwork )
		{
			OutputBuffer.AddDelimiterAnd( this.HasSpecificallyBeenGivenGuardianScrollPermission );
			OutputBuffer.AddDelimiterAnd( this.HasSpecificallyBeenGivenGlyphTransplantPermission );
			OutputBuffer.AddDelimiterAnd( this.HasSpecificallyBeenGivenIncreaseCPPermission );
			OutputBuffer.AddDelimiterAnd( this.HasSpecificallyBeenGivenChangeDifficultyPermission );
			OutputBuffer.AddDelimiterAnd( this.HasSpecificallyBeenGivenKickAndBanPermission );
			OutputBuffer.AddDelimiterAnd( this.HasSpecificallyBeenGivenRenamePermission );
		}
		OutputBuffer.AddDelimiterAnd( this.HasSpecificallyBeenGivenDeployItemInSettlementPermission );
		OutputBuffer.AddDelimiterAnd( this.LastConnectedActualWorldSecond );
		// Equipment is a presence flag then, when true, the nested piece.
		if ( this.CurrentEquipment == null )
			OutputBuffer.AddDelimiterAnd( false );
		else
		{
			OutputBuffer.AddDelimiterAnd( true );
			OutputBuffer.AddDelimiter();
			this.CurrentEquipment.SerializeTo( OutputBuffer, IsForSendingOverNetwork );
		}
		// One-time interjections are a count then one int per type.
		OutputBuffer.AddDelimiterAnd( this.EncounteredOneTimeInterjectionTypes.Count );
		for ( int i = 0; i < this.EncounteredOneTimeInterjectionTypes.Count; i++ )
			OutputBuffer.AddDelimiterAnd( (int)this.EncounteredOneTimeInterjectionTypes[i] );
		OutputBuffer.AddDelimiterAnd( this.EncounteredSequentialInterjectionTypes.Count );
		for ( int i = 0; i < this.EncounteredSequentialInterjectionTypes.Count; i++ )
		{
			// Each sequential entry is written as type then counter.
			OutputBuffer.AddDelimiterAnd( (int)this.EncounteredSequentialInterjectionTypes[i].LeftItem );
			OutputBuffer.AddDelimiterAnd( this.EncounteredSequentialInterjectionTypes[i].RightItem );
		}
		OutputBuffer.AddDelimiterAnd( this.LastGameTurnWasOnWorldMap );
		OutputBuffer.AddDelimiterAnd( (int)this.WorldMapOverlayType );
	}

	/// <summary>
	/// Reads fields in SerializeTo order; WorldDeserializationVersion gates fields that older saves
	/// lack or still carry, so every gate must match what those saves hold.
	/// </summary>
	public static PlayerAccount DeserializeFrom( ZenmevelDeserializationBuffer InputBuffer, int WorldDeserializationVersion, bool IsLoadingFromNetwork, int GameVersionIfLoadingPlayerOrNPCFromDisk )
	{
		PlayerAccount Account = new PlayerAccount();
		Account.PlayerPrimaryKeyID = InputBuffer.ReadInt32();
		// Below version 55 there is no customer ID or username, so the local customer ID and
		// "default" are used instead.
		if ( WorldDeserializationVersion >= 55 )
		{
			//older worlds didn't have these
			if ( !IsLoadingFromNetwork )
				Account.CustomerID = InputBuffer.ReadInt32();
			else
				Account.CustomerID = -1; //unset by default, will be set by server later
			
			Account.Username = InputBuffer.ReadString();
		}
		else
		{
			Account.CustomerID = Game.Instance.LocalCustomerID;
			Account.Username = "default";
		}
		// When false, no chunk ID, region ID or entity follows.
		bool EntityIsSerialized = InputBuffer.ReadBool();
		if ( EntityIsSerialized )
		{
			// Stored as saved IDs even when they are -1, so a later SerializeTo writes them again
			// only when both are set.
			Account.SavedChunkID = InputBuffer.ReadInt32();
			Account.SavedRegionID = InputBuffer.ReadInt32();
			// The location output goes straight into
			// deserializedCurrentlyControlledEntityLocation.
			Account.currentlyControlledEntity = GameEntity.DeserializeFrom( InputBuffer, null, IsLoadingFromNetwork, out Account.deserializedCurrentlyControlledEntityLocation, GameVersionIfLoadingPlayerOrNPCFromDisk );
		}
		
		// Keeps the world's highest-known player ID at or above every loaded account's ID.
		if ( World.Instance.GlobalLastPlayerPrimaryKeyID < Account.PlayerPrimaryKeyID )
			World.Instance.GlobalLastPlayerPrimaryKeyID = Account.PlayerPrimaryKeyID;
		Account.HasEverCraftedASpellGem = InputBuffer.ReadBool();
		Account.HasEverCraftedASpellScroll = InputBuffer.ReadBool();

		int count;
		if ( IsLoadingFromNetwork )
		{
			// Each playable character is read with network settings and its out location is
			// discarded.
			count = InputBuffer.ReadInt32();
			for ( int i = 0; i < count; i++ )
			{
				ZenmevelPoint p;
				Account.AllPlayableCharacters.Add( GameEntity.DeserializeFrom( InputBuffer, null, true, out p, -1 ) );
			}
		}

		//NOTE: If you add more stuff here, also add the same stuff to World.cs!
		
		if ( IsLoadingFromNetwork )
		{
			Account.ServerSaysThisPlayerAccountIsActiveNonSim = InputBuffer.ReadBool();
			Account.IsThisPlayerDirectlyPaused = InputBuffer.ReadBool();
		}
		int mageClassIndex = InputBuffer.ReadInt32();
		// An out-of-range index keeps the default class at Lookup[7].
		if ( mageClassIndex >= 0 && mageClassIndex < MageClassTypeData.Lookup.Count() )
			Account.MageClass = MageClassTypeData.Lookup[mageClassIndex];
		count = InputBuffer.ReadInt32();
		// Every stored value is read to keep the buffer aligned, but only those fitting the 5 by 5
		// array are kept; with 6 tiers stored, the sixth tier is read and dropped.
		for ( int tierIndex = 0; tierIndex < count; tierIndex++ )
		{
			int numberOfClassesInTier = InputBuffer.ReadInt32();
			for ( int classIndex = 0; classIndex < numberOfClassesInTier; classIndex++ )
			{
				MageClassType classType = (MageClassType)InputBuffer.ReadInt32();
				if ( tierIndex < Account.AvailableMageClasses.Length && classIndex < Account.AvailableMageClasses[tierIndex].Length )
					Account.AvailableMageClasses[tierIndex][classIndex] = classType;
			}
		}
		count = InputBuffer.ReadInt32();
		for ( int i = 0; i < count; i++ )
		{
			PerkType thisPerkType = (PerkType)InputBuffer.ReadInt32();
			Account.SelectedPerks.Add( thisPerkType );
		}
		// Feats are always read, then cleared for saves older than 147.
		count = InputBuffer.ReadInt32();
		for ( int i = 0; i < count; i++ )
			Account.DeselectedFeats.Add( (FeatType)InputBuffer.ReadInt32() );
		if ( WorldDeserializationVersion < 147 )
			Account.DeselectedFeats.Clear(); //there wasn't very good handling of deselecting feats before
		count = InputBuffer.ReadInt32();
		for ( int i = 0; i < count; i++ )
			Account.VisitedRegionIDs.Add( InputBuffer.ReadInt32() );
		count = InputBuffer.ReadInt32();
		for ( int i = 0; i < count; i++ )
			Account.VisitedChunkIDs.Add( InputBuffer.ReadInt32() );

		if ( !IsLoadingFromNetwork )
		{
			Account.HasSpecificallyBeenGivenGuardianScrollPermission = InputBuffer.ReadBool();
			Account.HasSpecificallyBeenGivenGlyphTransplantPermission = InputBuffer.ReadBool();
			Account.HasSpecificallyBeenGivenIncreaseCPPermission = InputBuffer.ReadBool();
			Account.HasSpecificallyBeenGivenChangeDifficultyPermission = InputBuffer.ReadBool();
			Account.HasSpecificallyBeenGivenKickAndBanPermission = InputBuffer.ReadBool();
			Account.HasSpecificallyBeenGivenRenamePermission = InputBuffer.ReadBool();
		}
		Account.HasSpecificallyBeenGivenDeployItemInSettlementPermission = InputBuffer.ReadBool();
		Account.LastConnectedActualWorldSecond = InputBuffer.ReadInt64();
		// Saves older than 139 carry two extra values that are read and ignored.
		if ( WorldDeserializationVersion < 139 )
		{
			InputBuffer.ReadInt32(); //was LastNumberOfTicksVoted, now obsolete
			InputBuffer.ReadInt64(); //was a timekey, equivalent to LastTimeVoted, now obsolete
		}
		// Presence flag for the equipment piece.
		if ( InputBuffer.ReadBool() )
			Account.CurrentEquipment = EquipmentPiece.DeserializeFrom( InputBuffer, WorldDeserializationVersion, IsLoadingFromNetwork );
		count = InputBuffer.ReadInt32();
		for ( int i = 0; i < count; i++ )
			Account.EncounteredOneTimeInterjectionTypes.Add( (TextInterjectionType)InputBuffer.ReadInt32() );
		// Before version 148 no sequential list exists, so it stays empty.
		if ( WorldDeserializationVersion >= 148 )
		{
			count = InputBuffer.ReadInt32();
			for ( int i = 0; i < count; i++ )
			{
				// The pair starts with a zero counter, which the next int replaces.
				RefPair<TextInterjectionType,int> thisPair = new RefPair<TextInterjectionType, int>( (TextInterjectionType)InputBuffer.ReadInt32(), 0 );
				thisPair.RightItem = InputBuffer.ReadInt32();
				Account.EncounteredSequentialInterjectionTypes.Add( thisPair );
			}
		}
		Account.LastGameTurnWasOnWorldMap = InputBuffer.ReadInt32();
		// Before version 133 the overlay stays Normal.
		if ( WorldDeserializationVersion >= 133 )
			Account.WorldMapOverlayType = (WorldMapVisualOverlayType)InputBuffer.ReadInt32();

		// The controlled entity's images are loaded here as part of loading the account.
		if ( Account.currentlyControlledEntity != null )
			Account.currentlyControlledEntity.PreloadAllImages();

		return Account;
	}
	
	public GameEntity CurrentlyControlledEntity
	{
		get
		{
			return this.currentlyControlledEntity;
		}
	}
	/// <summary>
	/// Same reference returns early with no notifications. Otherwise it checks ID stability during
	/// ability processing, swaps the entity, tells both old and new entities to reevaluate their
	/// simulation role, and, off the server, refreshes images and distances for the local account.
	/// </summary>
	public void SetCurrentlyControlledEntity( GameEntity Entity )
	{
		if ( object.ReferenceEquals( this.CurrentlyControlledEntity, Entity ) ) return; //nothing to do

		// Guard applies only while an ability is being deserialized or processed and its type data
		// forbids changing the controlled entity's ID.
		if ( Game.Instance.IsInAbilityDeserializationOrProcessing != null && !Game.Instance.IsInAbilityDeserializationOrProcessing.Ability.GetEffectiveTypeData().CanResultInLocalPlayerAccountControllingEntityHavingDifferentID )
		{
			bool caughtSomething = false;
			// Going from null to an entity or back, or swapping to an entity with another
			// PrimaryKeyID, counts as a change.
			if ( (this.currentlyControlledEntity == null) != (Entity == null) )
				caughtSomething = true;
			else if ( this.currentlyControlledEntity != null && this.currentlyControlledEntity.PrimaryKeyID != Entity.PrimaryKeyID )
				caughtSomething = true;
			
			if ( caughtSomething )
			{
				bool isLocallyControlledAccount;
				// On a client only the account matching the local primary key is local; in other
				// modes every account is.
				if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerClient )
					isLocallyControlledAccount = Game.Instance.LocalPlayerAccount.PlayerPrimaryKeyID == this.PlayerPrimaryKeyID; //in any other mode, all accounts are local
				else
					isLocallyControlledAccount = true;
					
				// The assertion reports the problem but the assignment below still goes ahead.
				if ( isLocallyControlledAccount ) ZenmevelDebugging.ProcessAssertionFailure( "PlayerAccount.SetCurrentlyControlledEntity: called in such a way as to change the entity ID of an owned player account when !Game.Instance.IsInAbilityDeserializationOrProcessing.Ability.TypeData.CanResultInLocalPlayerAccountControllingEntityHavingDifferentID, which is not mp-safe." );
			}
		}
		
		GameEntity oldEntity = this.currentlyControlledEntity;
		this.currentlyControlledEntity = Entity;
		// Both sides are notified because losing or gaining a controller can change each entity's
		// role.
		if ( oldEntity != null )
			oldEntity.NotifyOfNeedToReevaluateProcessRoleInSimulation();
		if ( this.currentlyControlledEntity != null )
			this.currentlyControlledEntity.NotifyOfNeedToReevaluateProcessRoleInSimulation();
		if ( Game.Instance.ProcessMode != ProcessMode.MultiplayerServer )
		{
			if ( object.ReferenceEquals( Game.Instance.LocalPlayerAccount, this ) )
			{
				if ( this.currentlyControlledEntity != null )
				{
					currentlyControlledEntity.PreloadAllImages();
					// Distances are recalculated from the new entity's world map location only
					// when it has player character data.
					if ( currentlyControlledEntity.PlayerCharacterInstanceSubData != null )
						World.Instance.CalculateDistancesFromLocalCharacter( currentlyControlledEntity.PlayerCharacterInstanceSubData.WorldMapLocationSim.X, currentlyControlledEntity.PlayerCharacterInstanceSubData.WorldMapLocationSim.Y, 1 );
				}
			}
		}
	}

	/// <summary>
	/// On a server this turns true when a message arrives and false on disconnect.
	/// </summary>
	private bool isConnected = false;
	/// <summary>
	/// Clients get an assertion and false. Single player reports false during GameStart and
	/// otherwise true only for the local account. Server mode returns the stored flag.
	/// </summary>
	public bool DoNotReferenceOnClient_IsConnected
	{
		get
		{
			if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerClient )
			{
				ZenmevelDebugging.ProcessAssertionFailure( "Unsupported use: PlayerAccount.IsConnected referenced when ProcessMode==MultiplayerClient" );
				return false;
            }
            else if (Game.Instance.ProcessMode == ProcessMode.SinglePlayer)
            {
                if (Game.Instance.RunStatus == RunStatus.GameStart)
                    return false;
                else
                    return Game.Instance.LocalPlayerAccount.PlayerPrimaryKeyID == PlayerPrimaryKeyID;
            }
            else
				return this.isConnected;
		}
	}

	/// <summary>
	/// Single player raises an assertion but still runs; an unchanged value returns early, so admin
	/// rights are reset only on a real transition.
	/// </summary>
	public void SetIsConnected( bool IsConnected )
	{
		if ( Game.Instance.ProcessMode == ProcessMode.SinglePlayer )
			ZenmevelDebugging.ProcessAssertionFailure( "PlayerAccount.SetIsConnected called while in ProcessMode.SinglePlayer" );
		
		if ( this.isConnected == IsConnected )
			return;
		this.isConnected = IsConnected;
		this.HasAdminRights = false;
		// The server mirrors the state into the flag sent to clients and refreshes its player
		// list.
		if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerServer )
		{
			this.ServerSaysThisPlayerAccountIsActiveNonSim = IsConnected;
			ServerMainDisplay.Instance.NotifyThatPlayerListHasChanged();
		}
	}

	/// <summary>
	/// Add performs no duplicate check, so an entity queued twice is written twice.
	/// </summary>
	private readonly List<GameEntity> GameEntitiesToTransmitUpdatesOnFromServerToClient = new List<GameEntity>();
	public float TimeElapsedSinceLastSmoothingSent = 0;
	/// <summary>
	/// -1 means no slot; reset on disconnect.
	/// </summary>
	public int SlotOnServer = -1;

	/// <summary>
	/// Sends the buffer's string form to this account's current connection index.
	/// </summary>
	public void ServerOnlySendMessageToThisAccount( NetworkMessageType NetworkMessageType, ZenmevelSerializationBuffer OutputBuffer )
	{
		NetworkServerWrapper.Instance.SendPerConnectionIndexMessage( false, NetworkMessageType, OutputBuffer.ToString(), this.CurrentConnectionIndex );
	}
	/// <summary>
	/// Entities without actor data are skipped, since the update format reads facing and stance
	/// from it.
	/// </summary>
	public void QueueEntityUpdateFromServerToClient( GameEntity Entity )
	{
		if ( Entity.ActorInstanceSubData == null )
			return;
		
		this.GameEntitiesToTransmitUpdatesOnFromServerToClient.Add( Entity );
	}

	/// <summary>
	/// Resets the inactivity timestamp and check counter and marks the account connected.
	/// </summary>
	public void ServerOnly_NoteJustReceivedMessageFromThisAccount() //so the server knows this player is still connected
	{
		if ( Game.Instance.ProcessMode != ProcessMode.MultiplayerServer )
			ZenmevelDebugging.TellTheDeveloper( "PlayerAccount.ServerOnly_NoteJustReceivedMessageFromThisAccount called when not on server!" );

		this.serverOnly_TimeOfLastMessageReceivedFromThisAccount = DateTime.Now;
		this.numberOfChecksSinceTimeOfLastMessageWasInActiveRange = 0;
		SetIsConnected( true );
	}
	private DateTime serverOnly_TimeOfLastMessageReceivedFromThisAccount = DateTime.Now;
	private int numberOfChecksSinceTimeOfLastMessageWasInActiveRange = 0;
	/// <summary>
	/// Returns true only after the last message is over 30 seconds old and this has been called
	/// more than 100 times while stale; the 101st stale call returns true. Only an incoming message
	/// or a disconnect resets the counter.
	/// </summary>
	public bool ServerOnly_CheckForNeedToAutoDisconnectDueToInactivity() //returns true if this player should be disconnected due to inactivity
	{
		if ( Game.Instance.ProcessMode != ProcessMode.MultiplayerServer )
			ZenmevelDebugging.TellTheDeveloper( "PlayerAccount.ServerOnly_CheckForNeedToAutoDisconnectDueToInactivity called when not on server!" );

		const int SECONDS = 30;
		// CompareTo below zero means the last message is earlier than now minus 30 seconds.
		if ( this.serverOnly_TimeOfLastMessageReceivedFromThisAccount.CompareTo( DateTime.Now.AddSeconds( -1 * (double)SECONDS ) ) < 0 ) //if the time stamp is greater than X seconds ago
		{
			this.numberOfChecksSinceTimeOfLastMessageWasInActiveRange++;
			const int CHECKS_BEFORE_DISCONNECT = 100;
			if ( this.numberOfChecksSinceTimeOfLastMessageWasInActiveRange > CHECKS_BEFORE_DISCONNECT )
				return true;
		}
		
		return false;
	}

	/// <summary>
	/// An empty queue does nothing and a missing connection drops the queue. Otherwise one message
	/// holds a count, then for each entity its ID, type, east-facing flag, X, Y, seconds since
	/// next-to-last transmit, stance and type-specific fields.
	/// </summary>
	public void SendQueuedEntityUpdatesFromServerToClient()
	{
		if ( this.GameEntitiesToTransmitUpdatesOnFromServerToClient.Count <= 0 )
			return;
		
		if ( this.CurrentConnectionIndex < 0 )
		{
			this.GameEntitiesToTransmitUpdatesOnFromServerToClient.Clear();
			return;
		}

		// The temporary buffer is released in finally; if writing throws, the Clear at the end is
		// skipped and the queue is kept.
		ZenmevelSerializationBuffer OutputBuffer = ZenmevelSerializationBuffer.AcquireTemporaryBuffer();
		try
		{
			OutputBuffer.Add( GameEntitiesToTransmitUpdatesOnFromServerToClient.Count );
			GameEntity thisEntity;
			ZenmevelPoint temp;

			EntityClientUpdateStatusEntry thisStatus;
			EntityUpdateType type = EntityUpdateType.Unknown;
			for ( int i = 0; i < GameEntitiesToTransmitUpdatesOnFromServerToClient.Count; i++ )
			{
				thisEntity = GameEntitiesToTransmitUpdatesOnFromServerToClient[i];
				thisStatus = null;
				// Looks for this account's status entry by reference; none found means 1.0 is sent
				// as the interval.
				if ( thisEntity.ActorInstanceSubData.UpdateStatusEntries != null )
				{
					for ( int j = 0; j < thisEntity.ActorInstanceSubData.UpdateStatusEntries.Count; j++ )
					{
						EntityClientUpdateStatusEntry thisTest = thisEntity.ActorInstanceSubData.UpdateStatusEntries[j];
						if ( object.ReferenceEquals( thisTest.PlayerAccount, this ) )
						{
							thisStatus = thisTest;
							break;
						}
					}
				}

				// Checks run in order, so a player character is sent as Player even if its type
				// would also match a wall crawler.
				type = EntityUpdateType.Unknown;
				if ( thisEntity.PlayerCharacterInstanceSubData != null )
					type = EntityUpdateType.Player;
				else if ( thisEntity.TypeData.CollisionProfile.MonsterClass == MonsterClass.WallCrawler )
					type = EntityUpdateType.WallCrawler;
				else if ( thisEntity.TypeData.ActorSubData.RotatesImageToMatchMovement )
					type = EntityUpdateType.RotationalEnemy;
				else
					type = EntityUpdateType.NormalActor;

				temp = thisEntity.CurrentLocation;
				OutputBuffer.AddDelimiterAnd( thisEntity.PrimaryKeyID );
				OutputBuffer.AddDelimiterAnd( (int)type );
				OutputBuffer.AddDelimiterAnd( thisEntity.ActorInstanceSubData.Facing == ActorFacingDirection.East ? true : false );
				OutputBuffer.AddDelimiterAnd( temp.X );
				OutputBuffer.AddDelimiterAnd( temp.Y );
				OutputBuffer.AddDelimiterAnd( thisStatus == null ? 1.0f : thisStatus.SecondsSinceNextToLastTransmit );
				//note that we can calculate DoubleFacing directly from the facing and stance, so no need to store it
				OutputBuffer.AddDelimiterAnd( (int)thisEntity.ActorInstanceSubData.Stance );
				switch (type)
				{
					case EntityUpdateType.NormalActor:
						OutputBuffer.AddDelimiterAnd( thisEntity.CalculateCurrentAIBehaviorIndex() );
					break;
					case EntityUpdateType.Player:
						OutputBuffer.AddDelimiterAnd( thisEntity.ActorInstanceSubData.CalculateTargetYDirection() );
					break;
					case EntityUpdateType.RotationalEnemy:
						OutputBuffer.AddDelimiterAnd( thisEntity.CalculateCurrentAIBehaviorIndex() );
						// Movement deltas are rounded to whole numbers for transmission.
						OutputBuffer.AddDelimiterAnd( Mathf.RoundToInt(thisEntity.ActorInstanceSubData.TargetMovementDeltaX) );
						OutputBuffer.AddDelimiterAnd( Mathf.RoundToInt(thisEntity.ActorInstanceSubData.TargetMovementDeltaY) );
					break;
					case EntityUpdateType.WallCrawler:
						OutputBuffer.AddDelimiterAnd( thisEntity.CalculateCurrentAIBehaviorIndex() );
						OutputBuffer.AddDelimiterAnd( (int)thisEntity.ActorInstanceSubData.WallCrawlerFacing );
						OutputBuffer.AddDelimiterAnd( (int)thisEntity.ActorInstanceSubData.WallCrawlerBaseDirection );
					break;
					default:
						ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Unknown updateType " + type, Verbosity.Displayed );
						break;
				}

			}
			this.ServerOnlySendMessageToThisAccount( NetworkMessageType.C_SendEntityUpdates, OutputBuffer );
		}
		finally
		{
			ZenmevelSerializationBuffer.ReleaseTemporaryBuffer();
		}

		this.GameEntitiesToTransmitUpdatesOnFromServerToClient.Clear();
	}

	private float client_SecondsSinceLastUpdateSentToServerOnEntityControlledByThisAccount = 0;
	/// <summary>
	/// Client only and only for the local account. Time accumulates each call; sending waits at
	/// least the round-trip time, floored at 0.1 seconds, and before 4 seconds also needs the dirty
	/// check. With a 0.03 second round trip the wait is 0.1 seconds; with 0.25 it is 0.25.
	/// </summary>
	public void CheckForUpdatingServerOnTheEntityControlledByThisAccount()
	{
		if ( Game.Instance.ProcessMode != ProcessMode.MultiplayerClient )
			return;
		if ( Game.Instance.LocalPlayerAccount.PlayerPrimaryKeyID != this.PlayerPrimaryKeyID )
			return;
		
		if ( this.CurrentlyControlledEntity.CurrentChunk == null )
			return; //let things load first

		this.client_SecondsSinceLastUpdateSentToServerOnEntityControlledByThisAccount += Game.Instance.GameDeltaTime;
		double roundTripTimeToServer = NetworkClientWrapper.Instance.GetRoundTripTimeToServer( 0 );
		// Floor keeps a very fast connection from sending every frame.
		if ( roundTripTimeToServer < 0.1f )
			roundTripTimeToServer = 0.1f;
		if ( this.client_SecondsSinceLastUpdateSentToServerOnEntityControlledByThisAccount < roundTripTimeToServer )
			return; //no need to send this anyway

		if ( this.client_SecondsSinceLastUpdateSentToServerOnEntityControlledByThisAccount < 4.0f )
		{
			//if 4 seconds have passed, send again no matter what -- that's ok
			if ( !CalculateHasBeenDirtiedSinceLastTransmitFromClientToServer( this.CurrentlyControlledEntity ) )
				return;
		}

		// Message holds facing, X, Y, vertical target direction and stance, then entities this
		// player spawned.
		int yDirectionImmediate = this.CurrentlyControlledEntity.ActorInstanceSubData.CalculateTargetYDirection();

		ZenmevelSerializationBuffer OutputBuffer = ZenmevelSerializationBuffer.AcquireTemporaryBuffer();
		try
		{
			OutputBuffer.Add( this.CurrentlyControlledEntity.ActorInstanceSubData.Facing == ActorFacingDirection.East ? true : false );
			OutputBuffer.AddDelimiterAnd( this.CurrentlyControlledEntity.CurrentLocation.X );
			OutputBuffer.AddDelimiterAnd( this.CurrentlyControlledEntity.CurrentLocation.Y );
			OutputBuffer.AddDelimiterAnd( yDirectionImmediate );
			OutputBuffer.AddDelimiterAnd( (int)this.CurrentlyControlledEntity.ActorInstanceSubData.Stance );


			// Chunk.workingEntities is a shared static list, so it is cleared before use and again
			// afterwards.
			Chunk.workingEntities.Clear(); //re-using the chunk working list to reduce work load
			GameEntity e;
			if ( this.CurrentlyControlledEntity.CurrentChunk != null )
			{
				for ( int i = 0; i < this.CurrentlyControlledEntity.CurrentChunk.GameEntities.Count; i++ )
				{
					e = this.CurrentlyControlledEntity.CurrentChunk.GameEntities[i];
					if ( e.TypeData.ActorSubData == null )
						continue;
					// Only actors created by the controlled entity and simulated on the spawning
					// client are included.
					if ( e.CreatedByEntityWithID != this.CurrentlyControlledEntity.PrimaryKeyID )
						continue;
					EntityMultiplayerModelType multiplayerModelType = e.TypeData.ActorSubData.MultiplayerModelType;
					switch ( multiplayerModelType )
					{
						case EntityMultiplayerModelType.MustBeSpawnedOnClientSimmedOnSPAWNINGClientONLYBECAREFUL:
							//but don't drop it
						break;
						default:
							//we want to drop it, or at least just ignore it
							continue;
					}
					
					// Entities counted as absent for a new ability use are left out.
					if ( e.GetIsConsideredAbsentFromChunk( AbsenteeType.NewAbilityUse ) )
						continue;
					Chunk.workingEntities.Add( e );
				}
			}
			
			// Each included entity is sent as ID, X and Y after the count.
			OutputBuffer.AddDelimiterAnd( Chunk.workingEntities.Count );
			for ( int i = 0; i < Chunk.workingEntities.Count; i++ )
			{
				e = Chunk.workingEntities[i];
				OutputBuffer.AddDelimiterAnd( e.PrimaryKeyID );
				OutputBuffer.AddDelimiterAnd( e.CurrentLocation.X );
				OutputBuffer.AddDelimiterAnd( e.CurrentLocation.Y );
			}
			Chunk.workingEntities.Clear(); //and then clear it, so we don't leak stuff.  This is just a reused list.
				
			NetworkClientWrapper.Instance.SendMessageToServer( NetworkMessageType.S_SendUpdateOnLocalClientPlayerEntity, OutputBuffer );
		}
		finally
		{
			ZenmevelSerializationBuffer.ReleaseTemporaryBuffer();
		}
		// Timer resets only after a send, so skipped calls keep accumulating.
		this.client_SecondsSinceLastUpdateSentToServerOnEntityControlledByThisAccount = 0;
	}
	/// <summary>
	/// Returns false only for an entity without actor data; otherwise true, so before 4 seconds the
	/// round-trip interval alone sets the send rate.
	/// </summary>
	private bool CalculateHasBeenDirtiedSinceLastTransmitFromClientToServer( GameEntity Entity )
	{
		if ( Entity.ActorInstanceSubData == null )
			return false;
		
		return true;
	}

	/// <summary>
	/// The world owner allocates the entity ID itself, then preloads images, sets stats, optionally
	/// adds the basic loadout, and makes the entity controlled.
	/// </summary>
	public void WorldOwnerOnly_AssignNewEntity( GameEntityType GameEntityType, int WorldMapCoordinateX, int WorldMapCoordinateY, bool IncludeBasicLoadout )
	{
		GameEntity newParty;
		newParty = GameEntity.CreateNewPlayableEntityInNonChunkSpace( World.Instance.GetNextGameEntityPrimaryKeyID( GameEntityType ), GameEntityType, WorldMapCoordinateX, WorldMapCoordinateY );
		World.debugging_GetNextGameEntityPrimaryKeyID = false;
		
		newParty.PreloadAllImages();
		newParty.SetStatsAndOverridingLevelIfNeeded();
		
		if ( IncludeBasicLoadout )
			Game.Instance.InitializeCharacterWithBasicLoadout( newParty );
		
		this.SetCurrentlyControlledEntity( newParty );
	}

	/// <summary>
	/// Uses the ID chosen by the world owner so both sides refer to the entity by the same key.
	/// </summary>
	public void WorldSubscriberOnly_AssignNewEntity( long EntityIDFromWorldOwner, GameEntityType GameEntityType, int WorldMapCoordinateX, int WorldMapCoordinateY, bool IncludeBasicLoadout )
	{
		GameEntity newParty;
		newParty = GameEntity.CreateNewPlayableEntityInNonChunkSpace( EntityIDFromWorldOwner, GameEntityType, WorldMapCoordinateX, WorldMapCoordinateY );

		newParty.PreloadAllImages();
		newParty.SetStatsAndOverridingLevelIfNeeded();
		
		if ( IncludeBasicLoadout )
			Game.Instance.InitializeCharacterWithBasicLoadout( newParty );
		
		this.SetCurrentlyControlledEntity( newParty );
	}

	/// <summary>
	/// An existing entity always receives the basic loadout before becoming controlled.
	/// </summary>
	public void WorldOwnerOnly_AssignExistingEntity( GameEntity ExistingEntity )
	{
		Game.Instance.InitializeCharacterWithBasicLoadout( ExistingEntity );
		ExistingEntity.PreloadAllImages();
		this.SetCurrentlyControlledEntity( ExistingEntity );
	}

	public void WorldSubscriberOnly_AssignExistingEntity( GameEntity ExistingEntity )
	{
		Game.Instance.InitializeCharacterWithBasicLoadout( ExistingEntity );
		ExistingEntity.PreloadAllImages();
		this.SetCurrentlyControlledEntity( ExistingEntity );
	}

	/// <summary>
	/// Records chunk, region and location only if the entity is in a chunk; otherwise earlier saved
	/// values remain. Then it clears connection state, index, slot and the inactivity counter.
	/// </summary>
	public void HandleAccountHasDisconnected( )
	{
		if ( this.CurrentlyControlledEntity != null )
		{
			if ( this.CurrentlyControlledEntity.CurrentChunk != null )
			{
				this.SavedChunkID = this.CurrentlyControlledEntity.CurrentChunk.ChunkPrimaryKeyID;
				this.SavedRegionID = this.CurrentlyControlledEntity.CurrentChunk.RegionPrimaryKeyID;
				this.deserializedCurrentlyControlledEntityLocation = this.CurrentlyControlledEntity.CurrentLocation;
			}
		}

		this.SetIsConnected( false );
		this.CurrentConnectionIndex = -1;
		this.SlotOnServer = -1;
		this.numberOfChecksSinceTimeOfLastMessageWasInActiveRange = 0;
	}

	/// <summary>
	/// A username of abc with ID 12 gives "abc (#12)".
	/// </summary>
	public string GetNameForShowingToOtherPlayers()
	{
		return this.Username + " (#" + this.PlayerPrimaryKeyID + ")";
	}

	/// <summary>
	/// The kick notice is sent before HandleAccountHasDisconnected sets the connection index to -1.
	/// </summary>
	public void KickPlayer()
	{
		NetworkServerWrapper.Instance.SendPerConnectionIndexMessage( false, NetworkMessageType.C_NotifyOfAdminKick, "", this.CurrentConnectionIndex );
		this.HandleAccountHasDisconnected();
	}

	/// <summary>
	/// Checks primary, secondary, special then ammo spell and returns the first match, or null.
	/// </summary>
	public Ability FindAbilityThatCanBeTriggeredByDoubleJump()
	{
		if ( this.MageClass.PrimarySpell.TypeData.CanBeTriggeredByDoubleJump )
			return this.MageClass.PrimarySpell;
		else if ( this.MageClass.SecondarySpell.TypeData.CanBeTriggeredByDoubleJump )
			return this.MageClass.SecondarySpell;
		else if ( this.MageClass.SpecialSpell.TypeData.CanBeTriggeredByDoubleJump )
			return this.MageClass.SpecialSpell;
		else if ( this.MageClass.AmmoSpell.TypeData.CanBeTriggeredByDoubleJump )
			return this.MageClass.AmmoSpell;
		return null;
	}

	/// <summary>
	/// Creates a new StormDash ability on each call when the entity can storm dash.
	/// </summary>
	public Ability FindAbilityThatCanBeTriggeredByDoubleTapLeftOrRight()
	{
		if ( this.CurrentlyControlledEntity != null )
		{
			if ( this.CurrentlyControlledEntity.GetEffectiveIsAbleToStormDash() )
				return Ability.Create( AbilityType.StormDash );
		}
		return null;
	}

	public Ability FindAbilityThatCanBeTriggeredByDoubleTapDown()
	{
		if ( this.CurrentlyControlledEntity != null )
		{
			if ( this.CurrentlyControlledEntity.GetEffectiveIsAbleToMiniature() )
				return Ability.Create( AbilityType.Miniature );
		}
		return null;
	}

	/// <summary>
	/// Same order as the double-jump search, comparing each spell's key bind to Bind.
	/// </summary>
	public Ability FindAbilityThatCanBeTriggeredByKeyBind( KeyBind Bind )
	{
		if ( this.MageClass.PrimarySpell.TypeData.CanBeTriggeredByKeyBind == Bind )
			return this.MageClass.PrimarySpell;
		else if ( this.MageClass.SecondarySpell.TypeData.CanBeTriggeredByKeyBind == Bind )
			return this.MageClass.SecondarySpell;
		else if ( this.MageClass.SpecialSpell.TypeData.CanBeTriggeredByKeyBind == Bind )
			return this.MageClass.SpecialSpell;
		else if ( this.MageClass.AmmoSpell.TypeData.CanBeTriggeredByKeyBind == Bind )
			return this.MageClass.AmmoSpell;
		return null;
	}

	/// <summary>
	/// Tier is 1-based while Index is 0-based; out-of-range values throw IndexOutOfRangeException.
	/// </summary>
	public MageClassType GetClassOfTierAndIndex( int Tier, int Index )
	{
		return this.AvailableMageClasses[Tier - 1][Index];
	}

	/// <summary>
	/// Level 1 reads entry 0; levels below 1 or past the list give PerkType.None.
	/// </summary>
	public PerkType GetPerkCurrentlyInUseForLevel( int Level )
	{
		int indexToLookAt = Level - 1;
		
		if ( indexToLookAt < 0 || indexToLookAt >= SelectedPerks.Count )
			return PerkType.None;
		return SelectedPerks[indexToLookAt];
	}
	
	/// <summary>
	/// Levels below 1 are ignored; a higher level pads with None, so level 20 on a 16-entry list
	/// adds four entries and sets the last.
	/// </summary>
	public void SetPerkForLevel( int Level, PerkType PerkType )
	{
		int indexToLookAt = Level - 1;
		
		if ( indexToLookAt < 0 )
			return;
		
		while ( !(indexToLookAt < SelectedPerks.Count) )
			SelectedPerks.Add( PerkType.None );
		
		SelectedPerks[indexToLookAt] = PerkType;
	}

	/// <summary>
	/// A feat is in use when the world offers it and it is not deselected; DoubleJump is also off
	/// whenever TripleJump is in use.
	/// </summary>
	public bool GetIsFeatInUse( FeatType FeatType )
	{
		if ( World.Instance.AvailableFeats.Contains( FeatType ) )
		{
			if ( DeselectedFeats.Contains( FeatType ) )
				return false;
			switch ( FeatType )
			{
				case FeatType.DoubleJump:
					if ( GetIsFeatInUse( FeatType.TripleJump ) )
						return false; //no double if you have triple!
				break;
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Turning a feat on removes it from the deselected list and turns off each mutually exclusive
	/// feat. Turning one off adds it once, with no recursion.
	/// </summary>
	public void SetFeatInUse( FeatType FeatType, bool FeatIsNowOn )
	{
		if ( FeatIsNowOn )
		{
			if ( this.DeselectedFeats.Contains( FeatType ) )
				this.DeselectedFeats.Remove( FeatType );
			FeatTypeData data = FeatTypeData.Lookup[(int)FeatType];
			for ( int i = 0; i < data.MutuallyExclusiveFeats.Count; i++ )
				this.SetFeatInUse( data.MutuallyExclusiveFeats[i], false );
		}
		else
		{
			if ( !this.DeselectedFeats.Contains( FeatType ) )
				this.DeselectedFeats.Add( FeatType );
		}
	}
}

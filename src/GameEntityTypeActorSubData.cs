/*
 * Holds per-actor-type data and helpers. It builds hit-damage sound names, decides whether a given
 * entity can fly right now, keeps a weakspot list without duplicates, and manages behavior
 * patterns with filtered random selection. Patterns added or copied through these methods get a
 * PrecalculatedIndex equal to their list position. ClearBehaviorPatterns sets the list to null,
 * which the selection and copy methods treat as having no patterns. The multiplayer model type is
 * meant to be set once to a real value and read only outside single player, and breaking either
 * rule raises an assertion failure.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class GameEntityTypeActorSubData {

	public const float DIAGONAL_MOVEMENT_DIVISOR = 1.4142135f;
	public const float DEFAULT_PROJECTILE_HOMING_STRENGTH = 4.712389f;

	private string ImageFolderForCharacter;

	/// <summary>
	/// Replaces any previous array. For example, NameType "Slash" with NumberHits 3 gives
	/// "HitDamageSlash", "HitDamageSlash2" and "HitDamageSlash3", because only the first name has
	/// no number suffix.
	/// </summary>
	public void AddHitDamageSoundEffects( string NameType, int NumberHits ) {
		this.HitDamageSoundEffects = new string[NumberHits];
		for( int index = 0; index < this.HitDamageSoundEffects.Length; index++ ) {
			if( index == 0 )
				this.HitDamageSoundEffects[index] = "HitDamage" + NameType;
			else
				this.HitDamageSoundEffects[index] = "HitDamage" + NameType + (index+1);
		}
	}

	public bool GetEffectiveCanFly( GameEntity Entity ) {
		// With this flag, any non-null entity counts as flying before every other check, including
		// the zero-speed rule below.
		if( this.cannotFlyWhenOnGround == true && Entity != null )
			return true; // it will temporarily stop flying when on a tile

		bool effectiveCanFly = this.canFlyAllTheTime;
		
		// The flying conditions are tried in order, and each later check runs only if no earlier
		// one already allowed flight.
		if( !effectiveCanFly && this.canFlyOnlyWhenTouchingAtLeastOneBackgroundTile ) {
			if( Entity != null && Entity.CalculateIsTouchingAtLeastOneBackgroundTile() )
				effectiveCanFly = true;
		}
		
		if( !effectiveCanFly && this.canFlyOnlyWhenAdjacentToAtLeastOneSolidGroundTileNotBelowIt ) {
			if( Entity != null &&
				Entity.CalculateIsAdjacentToAtLeastOneSolidGroundTileNotBelowIt( false, true ) )
				effectiveCanFly = true;
		}

		if( !effectiveCanFly && Entity != null && Entity.GetHasCondition( OngoingConditionType.IsMercenary ) ) {
			//we want to special case this, so that their pet can still fly even in the walled off zone
			effectiveCanFly = true;
		}

		if( effectiveCanFly ) {
			if( Entity != null ) {
				if( this.StopsFlyingIfMaxMovementSpeedReducedToZero ) {
					// A movement multiplier of zero or less cancels every reason to fly found
					// above, except the early return at the top.
					if( Entity.GetEffectiveMaximumMovementRateMultiplier() <= 0 ) {
						return false;
					}
				}
			}
		}

		return effectiveCanFly;
	}

	private void SetGender( bool Female ) {
		this.IsFemale = Female;
		this.hasGenderBeenSet = true;
	}

	public void AddWeakspot( Weakspot WS ) {
		// Duplicates are found with Equals, so a weakspot equal to one already held is silently
		// ignored.
		for( int i = 0; i < Weakspots.Count; i++ ) {
			Weakspot eachWS = Weakspots[i];
			if( WS.Equals( eachWS ) )
				return;
		}

		Weakspots.Add( WS );
	}

	public BehaviorPattern GetRandomBehaviorPattern( Chunk ForChunk, GameEntity ForEntity ) {
		if( this.BehaviorPatterns == null )
			return null;
		// A shared scratch list is cleared before filtering and again after the pick, so no
		// pattern references stay in it between calls.
		workingBehaviorPatterns.Clear();
		BehaviorPattern eachBP = null;
		int minActorLevel = 0;
		int maxActorLevel = 0;
		for( int i = 0; i < this.BehaviorPatterns.Count; i++ ) {
			eachBP = this.BehaviorPatterns[i];
			minActorLevel = eachBP.MinimumLevel;
			maxActorLevel = eachBP.MaximumLevel;
			
			int currentLevel = World.Instance.WorldLevel;
			// A negative bound means no limit. For example, a pattern with minimum 3 and maximum
			// -1 is skipped at world level 2 but kept at level 5.
			if( minActorLevel >= 0 && minActorLevel > currentLevel ) {
				continue;
			}
			else if( maxActorLevel >= 0 && maxActorLevel < currentLevel ) {
				continue;
			}
			
			if( eachBP.MinimumHealthPercentage >= 0 || eachBP.MaximumHealthPercentage >= 0 ) {
				// Health percent is current stamina over base maximum stamina, rounded, so 45 of
				// 60 gives 75. Both bounds are inclusive, and a negative bound is ignored.
				int currentHealthPct = Mathf.RoundToInt( ForEntity.CurrentStamina * 100f / ForEntity.GetEffectiveMaxStamina( HealthMaxType.NoBonusesOrMultipliers ) );
				if( eachBP.MinimumHealthPercentage >= 0 && currentHealthPct < eachBP.MinimumHealthPercentage )
					continue;
				if( eachBP.MaximumHealthPercentage >= 0 && currentHealthPct > eachBP.MaximumHealthPercentage )
					continue;
			}
			workingBehaviorPatterns.Add( eachBP );
		}

		if( workingBehaviorPatterns.Count <= 0 )
			return null;

		// Next excludes its upper bound, so every remaining pattern has an equal chance of being
		// picked.
		BehaviorPattern toReturn = workingBehaviorPatterns[Configuration.PermanentRandom.Next( 0, workingBehaviorPatterns.Count )];
		workingBehaviorPatterns.Clear();
		return toReturn;
	}

	public BehaviorPattern AddBehaviorPattern( BehaviorPattern Pattern ) {
		if( this.BehaviorPatterns == null )
			this.BehaviorPatterns = new List<BehaviorPattern>();
		
		// The index is set before Add, so it equals the pattern's position in the list.
		Pattern.PrecalculatedIndex = this.BehaviorPatterns.Count;

		this.BehaviorPatterns.Add( Pattern );
		return Pattern;
	}

	public BehaviorPattern CopyLastBehaviorPattern() {
		if( this.BehaviorPatterns == null )
			return null;
		
		// Needs at least one pattern in the list. The copy gets the next free index and is
		// appended after the original.
		BehaviorPattern copy = this.BehaviorPatterns[this.BehaviorPatterns.Count-1].Copy();
		copy.PrecalculatedIndex = this.BehaviorPatterns.Count;
		this.BehaviorPatterns.Add( copy );
		return copy;
	}

	private void ClearBehaviorPatterns() {
		this.BehaviorPatterns = null;
	}

	public GameImage GetPortraitImage( int PortraitIndex ) {
		if( PortraitImages == null )
			return null;
		// An index past the end is clamped to the last portrait, so index 5 with 3 images returns
		// element 2.
		if( PortraitIndex >= this.PortraitImages.Length ) {
			PortraitIndex = this.PortraitImages.Length-1;
		}
		return this.PortraitImages[PortraitIndex];
	}

	public EntityMultiplayerModelType MultiplayerModelType {
		get {
			if( Game.Instance.ProcessMode == ProcessMode.SinglePlayer )
				ZenmevelDebugging.ProcessAssertionFailure( "GameEntityTypeActorSubData.MultiplayerModelType_get called while Game.Instance.ProcessMode == ProcessMode.SinglePlayer!" );
			return this.multiplayerModelType;
		}
		set {
			// Setting the value a second time, or setting it to NotSet, is reported, but the
			// assignment below still runs afterward.
			if( this.multiplayerModelType != EntityMultiplayerModelType.NotSet )
				ZenmevelDebugging.ProcessAssertionFailure( "GameEntityTypeActorSubData.MultiplayerModelType_set called while multiplayerModelType != EntityMultiplayerModelType.NotSet!" );
			if( value == EntityMultiplayerModelType.NotSet )
				ZenmevelDebugging.ProcessAssertionFailure( "GameEntityTypeActorSubData.MultiplayerModelType_set called with value == EntityMultiplayerModelType.NotSet!" );
			this.multiplayerModelType = value;
		}
	}
}

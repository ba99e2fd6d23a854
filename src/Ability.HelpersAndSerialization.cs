/*
 * Resolves world-map events and ability side effects and moves abilities to and from a buffer. A
 * fight between an NPC and a world-map monster, or an overlord visit to a tile, changes
 * World.Instance.CurrentMorale and adds turn events to the world's pending record; deaths also
 * send text interjections by queuing one ability use per connected player. The projectile helpers
 * copy conditions, concentration, caliber, time-to-live and speed from the caster and this
 * ability's Modifiers onto the shot entity. Chunk resolution follows different rules on a server,
 * a client or a single process, and on processes that generate a result or replay it. The
 * usability checks share one static timestamp so that their feedback is shown at most once per
 * second.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public partial class Ability
{
	/// <summary>
	/// Both sides take damage from power values read before any damage is applied, so each side
	/// strikes with its pre-fight strength. For example, a monster at 4 and an NPC at 6 means the
	/// monster takes 6 and the NPC takes 4. A slain-monster event and an NPC killed or hurt event
	/// can both be recorded for the same fight.
	/// </summary>
	public static void DoCombatBetweenNPCAndWorldMapMonster(Region InRegion, NPCStateDescriptor NPC, WorldMapMonster Monster, AbilityUseResult Result)
	{
		TurnEventsRecord pendingTurnEventsRecord = World.Instance.PendingTurnEventsRecord;
		NPC.AllyData.IsAllowedToUndoMove = false;
		int monsterPower = Monster.CurrentPower;
		int npcPower = NPC.AllyData.CurrentPower;
		Monster.TakeDamage(npcPower, Result);
		NPC.TakeDamage(monsterPower, Result);
		// A kill adds the monster type's MoraleGainForKilling to morale, and the event stores that
		// same amount in Int1.
		if (Monster.CurrentPower <= 0)
		{
			World.Instance.CurrentMorale += Monster.TypeData.MoraleGainForKilling;
			TurnEvent turnEvent = TurnEvent.Create(TurnEventType.MonsterSlainByNPC);
			turnEvent.String1 = NPC.Entity.GetEffectiveEntityName();
			turnEvent.MonsterType = Monster.TypeData.Type;
			turnEvent.TileType = InRegion.TypeData.TileType;
			turnEvent.TileCoordinates1 = InRegion.GetWorldCoordinatesAsZenmevelPoint();
			turnEvent.Int1 = Monster.TypeData.MoraleGainForKilling;
			pendingTurnEventsRecord.AddEvent(turnEvent);
		}
		// Death is read from the NPC's survivor state after damage, not from its power value.
		if (NPC.AllyData.SurvivorState == SurvivorState.RecruitedButDeadSurvivor)
		{
			// A fixed penalty of 5 morale, which is also stored in the event's Int1.
			World.Instance.CurrentMorale -= 5;
			TurnEvent killedEvent = TurnEvent.Create(TurnEventType.NPCKilledByMonster);
			killedEvent.String1 = NPC.Entity.GetEffectiveEntityName();
			killedEvent.MonsterType = Monster.TypeData.Type;
			killedEvent.Int1 = 5;
			killedEvent.TileType = InRegion.TypeData.TileType;
			killedEvent.TileCoordinates1 = InRegion.GetWorldCoordinatesAsZenmevelPoint();
			pendingTurnEventsRecord.AddEvent(killedEvent);
			Ability.QueueTextInterjectionForAllPlayers(TextInterjectionType.ResistanceMemberKilledByWorldMapMonster, NPC.Entity.GetEffectiveEntityName());
		}
		else
		{
			TurnEvent hurtEvent = TurnEvent.Create(TurnEventType.NPCHurtByMonster);
			hurtEvent.String1 = NPC.Entity.GetEffectiveEntityName();
			hurtEvent.MonsterType = Monster.TypeData.Type;
			// The hurt event records the monster's pre-fight power as the damage amount.
			hurtEvent.Int1 = monsterPower;
			hurtEvent.TileType = InRegion.TypeData.TileType;
			hurtEvent.TileCoordinates1 = InRegion.GetWorldCoordinatesAsZenmevelPoint();
			pendingTurnEventsRecord.AddEvent(hurtEvent);
		}
	}

	/// <summary>
	/// Returns at once on a multiplayer client, so only a server or a single process queues
	/// interjections. A player is skipped if not connected, if controlling no entity, or if that
	/// entity is still in the just-created-account state. Each remaining player gets a
	/// StartTextInterjection ability use for their controlled entity, carrying the interjection
	/// type and the target name.
	/// </summary>
	public static void QueueTextInterjectionForAllPlayers(TextInterjectionType InterjectionType, string TargetName)
	{
		if (Game.Instance.ProcessMode == ProcessMode.MultiplayerClient)
		{
			return;
		}
		for (int i = 0; i < World.Instance.AllPlayerAccounts.Count; i++)
		{
			PlayerAccount playerAccount = World.Instance.AllPlayerAccounts[i];
			if (playerAccount.DoNotReferenceOnClient_IsConnected)
			{
				if (!(playerAccount.CurrentlyControlledEntity == null))
				{
					if (playerAccount.CurrentlyControlledEntity.TypeData.BaseTypeIgnoringElite != GameEntityType.PlayerJustCreatedAccountIntermediateState)
					{
						QueuedAbilityUse queuedAbilityUse = QueuedAbilityUse.Create(playerAccount.CurrentlyControlledEntity.PrimaryKeyID, Ability.Create(AbilityType.StartTextInterjection));
						queuedAbilityUse.TextInterjectionType = InterjectionType;
						queuedAbilityUse.TextInterjectionTargetName = TargetName;
						Game.Instance.QueueAbilityUse(queuedAbilityUse);
					}
				}
			}
		}
	}

	public static int GetNumberOfOverlordMovesPerTurn()
	{
		return 3;
	}

	/// <summary>
	/// Scans every NPC descriptor and kills each one that has AllyData, whose survivor state is not
	/// NotSurvivor, UnrecruitedSurvivor or RecruitedButDeadSurvivor, and whose world-map location
	/// matches the region's coordinates on both axes. Each kill records a turn event, removes the
	/// NPC from the caller's list and costs 5 morale. The return value is the number killed: two
	/// survivors on the tile cost 10 morale and return 2.
	/// </summary>
	private static int Helper_HaveOverlordKillAllSurvivorsOnTile(AbilityUseResult Result, List<NPCStateDescriptor> ListOfAllRecruitedLivingSurivors, Region TargetRegion)
	{
		TurnEventsRecord pendingTurnEventsRecord = World.Instance.PendingTurnEventsRecord;
		int killedCount = 0;
		int i = 0;
		while (i < World.Instance.NPCStateDescriptors.Count)
		{
			NPCStateDescriptor nPCStateDescriptor = World.Instance.NPCStateDescriptors[i];
			if (nPCStateDescriptor.AllyData != null)
			{
				if (nPCStateDescriptor.AllyData.SurvivorState != SurvivorState.NotSurvivor)
				{
					if (nPCStateDescriptor.AllyData.SurvivorState != SurvivorState.UnrecruitedSurvivor)
					{
						if (nPCStateDescriptor.AllyData.SurvivorState != SurvivorState.RecruitedButDeadSurvivor)
						{
							if (nPCStateDescriptor.AllyData.WorldMapLocation.X == TargetRegion.WorldMapCoordinateX)
							{
								if (nPCStateDescriptor.AllyData.WorldMapLocation.Y == TargetRegion.WorldMapCoordinateY)
								{
									TurnEvent turnEvent = TurnEvent.Create(TurnEventType.NPCKilledByOverlord);
									turnEvent.String1 = nPCStateDescriptor.Entity.GetEffectiveEntityName();
									turnEvent.Int1 = 5;
									turnEvent.TileType = TargetRegion.TypeData.TileType;
									turnEvent.TileCoordinates1 = TargetRegion.GetWorldCoordinatesAsZenmevelPoint();
									pendingTurnEventsRecord.AddEvent(turnEvent);
									// The NPC is killed but its descriptor stays in
									// World.Instance.NPCStateDescriptors, so the index loop is not
									// shifted.
									nPCStateDescriptor.KillOffButDoNotDelete(Result);
									ListOfAllRecruitedLivingSurivors.Remove(nPCStateDescriptor);
									World.Instance.CurrentMorale -= 5;
									killedCount++;
									// Interjections are queued only by the process generating the
									// result, never by one replaying it.
									if (Result.IsBeingGeneratedByThisProcess)
									{
										Ability.QueueTextInterjectionForAllPlayers(TextInterjectionType.ResistanceMemberKilledByOverlord, nPCStateDescriptor.Entity.GetEffectiveEntityName());
									}
								}
							}
						}
					}
				}
			}
			i++;
		}
		return killedCount;
	}

	/// <summary>
	/// Checks eligibility for the NPC's current region, passing null or false for the other inputs.
	/// Unknown means eligible; any other result returns without doing anything. Both the Execute
	/// result and its message are discarded.
	/// </summary>
	private static void HelperHelper_TryToDoImplicitMission(int QueuedAbilityUseMessageID, AbilityUseResult Result, NPCStateDescriptor npc, DispatchMissionType missionType)
	{
		DispatchMissionTypeData dispatchMissionTypeData = DispatchMissionTypeData.Lookup[(int)missionType];
		Region worldMapLocationRegion = npc.GetWorldMapLocationRegion();
		bool foundDisplayBlockingResultType;
		int expectedScrapCost;
		AbilityUseResultType isEligibleToExecute = dispatchMissionTypeData.GetIsEligibleToExecute(null, false, worldMapLocationRegion, null, out foundDisplayBlockingResultType, out expectedScrapCost, null);
		if (isEligibleToExecute != AbilityUseResultType.Unknown)
		{
			return;
		}
		string resultsMessage;
		dispatchMissionTypeData.Execute(npc, worldMapLocationRegion, Result, QueuedAbilityUseMessageID, out resultsMessage);
	}

	/// <summary>
	/// The mission type arrives as the queued use's Magnitude. Values at or below None, or at or
	/// above the Length sentinel, are rejected. Unknown is the success result here; any other value
	/// from Execute is passed back to the caller.
	/// </summary>
	private static AbilityUseResultType TryExecuteInner_SendNPCOnDispatchMissionHelper(GameEntity UsingEntity, NPCStateDescriptor NPCs, Region TargetRegion, QueuedAbilityUse QueuedAbilityUse, AbilityUseResult Result, out string ResultsMessage)
	{
		ResultsMessage = "";
		DispatchMissionType dispatchMissionType = (DispatchMissionType)QueuedAbilityUse.Magnitude;
		if (dispatchMissionType <= DispatchMissionType.None || dispatchMissionType >= DispatchMissionType.Length)
		{
			return AbilityUseResultType.FailedDueToInvalidPurchaseType;
		}
		// A process that replays a result follows the failure that the generating process
		// recorded, instead of deciding again.
		if (!Result.IsBeingGeneratedByThisProcess)
		{
			if (Result.ResultType == AbilityUseResultType.FailedDueToInvalidPurchaseType)
			{
				return AbilityUseResultType.FailedDueToInvalidPurchaseType;
			}
		}
		DispatchMissionTypeData dispatchMissionTypeData = DispatchMissionTypeData.Lookup[(int)dispatchMissionType];
		AbilityUseResultType abilityUseResultType = dispatchMissionTypeData.Execute(NPCs, TargetRegion, Result, QueuedAbilityUse.MessageID, out ResultsMessage);
		if (abilityUseResultType != AbilityUseResultType.Unknown)
		{
			return abilityUseResultType;
		}
		// The sound plays only when a sound name is set, the process is not a dedicated server,
		// and the user is the local player's controlled entity.
		if (dispatchMissionTypeData.SoundEffectToPlayOnUse != "" && Game.Instance.ProcessMode != ProcessMode.MultiplayerServer)
		{
			if (Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity == UsingEntity)
			{
				Game.Instance.PlaySound(dispatchMissionTypeData.SoundEffectToPlayOnUse, SoundType.GeneralSound);
			}
		}
		return AbilityUseResultType.Unknown;
	}

	/// <summary>
	/// Scales the shot's lifetime by the sum of two percentages: the creator's ongoing-condition
	/// total and the total from this ability's Modifiers. For example, a TimeToLive of 2.0 with +25
	/// becomes 2.5, and -50 would halve it. Shots with no positive lifetime, or a zero total, are
	/// left unchanged.
	/// </summary>
	private void ApplyCreatorTimeToLiveModifiers(GameEntity Creator, GameEntity Shot)
	{
		if (Shot.ActorInstanceSubData.TimeToLive <= 0f)
		{
			return;
		}
		int timeToLiveModifierPercent = Creator.CharacterInstanceSubData.TotalShotTimeToLiveModifierPercentFromOngoingConditions;
		timeToLiveModifierPercent += OngoingConditionTypeData.GetTotalTimeToLiveModifierPercentFromModifierList(this.Modifiers);
		if (timeToLiveModifierPercent == 0)
		{
			return;
		}
		Shot.ActorInstanceSubData.TimeToLive += Shot.ActorInstanceSubData.TimeToLive * (float)timeToLiveModifierPercent / 100f;
		// Remaining travel distance is scaled by the same percentage, but only when the shot has a
		// positive distance limit.
		if (Shot.ActorInstanceSubData.RemainingDistanceToLive > 0.0)
		{
			Shot.ActorInstanceSubData.RemainingDistanceToLive += Shot.ActorInstanceSubData.RemainingDistanceToLive * (double)timeToLiveModifierPercent / 100.0;
		}
	}

	/// <summary>
	/// Conditions from both the creator and this ability's Modifiers are appended to
	/// ProjectileModifiers if they apply to this ability's mage category. The list is created only
	/// when the first entry is added. Adding does not check for duplicates, so a type present in
	/// both sources is added twice.
	/// </summary>
	private void PassAlongAppropriateProjectileModifiers(GameEntity Creator, GameEntity Shot)
	{
		if (Creator != null)
		{
			if (Creator.OngoingConditions != null)
			{
				for (int i = 0; i < Creator.OngoingConditions.Count; i++)
				{
					OngoingConditionTypeData typeData = Creator.OngoingConditions[i].TypeData;
					if (typeData.GetShouldBePassedOnToProjectile(this.TypeData.MageClassAbilityCategory))
					{
						if (Shot.ActorInstanceSubData.ProjectileModifiers == null)
						{
							Shot.ActorInstanceSubData.ProjectileModifiers = new List<OngoingConditionType>();
						}
						Shot.ActorInstanceSubData.ProjectileModifiers.Add(typeData.Type);
					}
				}
			}
		}
		if (this.Modifiers != null)
		{
			for (int j = 0; j < this.Modifiers.Count; j++)
			{
				OngoingConditionTypeData ongoingConditionTypeData = OngoingConditionTypeData.Lookup[(int)this.Modifiers[j]];
				if (ongoingConditionTypeData.GetShouldBePassedOnToProjectile(this.TypeData.MageClassAbilityCategory))
				{
					if (Shot.ActorInstanceSubData.ProjectileModifiers == null)
					{
						Shot.ActorInstanceSubData.ProjectileModifiers = new List<OngoingConditionType>();
					}
					Shot.ActorInstanceSubData.ProjectileModifiers.Add(ongoingConditionTypeData.Type);
				}
			}
		}
		if (Creator != null)
		{
			if (Creator.ActorInstanceSubData != null)
			{
				if (Shot.ActorInstanceSubData != null)
				{
					// Together with the next block, this leaves the shot's concentration bonus at
					// the largest of three values: its own, the creator's spell bonus, and the
					// creator's current concentration. For example, 0, 3 and 5 give 5.
					if (Creator.ActorInstanceSubData.ConcentrationBonusToThisSpell > Shot.ActorInstanceSubData.ConcentrationBonusToThisSpell)
					{
						Shot.ActorInstanceSubData.ConcentrationBonusToThisSpell = Creator.ActorInstanceSubData.ConcentrationBonusToThisSpell;
					}
				}
			}
		}
		if (Creator != null && Creator.CharacterInstanceSubData != null)
		{
			if (Shot.ActorInstanceSubData != null)
			{
				if (Creator.CharacterInstanceSubData.CurrentConcentration > Shot.ActorInstanceSubData.ConcentrationBonusToThisSpell)
				{
					Shot.ActorInstanceSubData.ConcentrationBonusToThisSpell = Creator.CharacterInstanceSubData.CurrentConcentration;
				}
			}
		}
		if (Creator != null)
		{
			if (Creator.ActorInstanceSubData != null)
			{
				if (Shot.ActorInstanceSubData != null)
				{
					// The caliber percentage is copied, not combined, and it replaces any value
					// the shot already had.
					Shot.ActorInstanceSubData.CaliberPercentModifierForThisSpell = Creator.ActorInstanceSubData.CaliberPercentModifierForThisSpell;
				}
			}
		}
		if (Creator != null)
		{
			// When the creator's condition total is non-zero, it overwrites the value copied just
			// above instead of adding to it.
			if (Creator.CharacterInstanceSubData != null && Shot.ActorInstanceSubData != null && Creator.CharacterInstanceSubData.TotalCaliberModifierPercentFromOngoingConditions != 0)
			{
				Shot.ActorInstanceSubData.CaliberPercentModifierForThisSpell = Creator.CharacterInstanceSubData.TotalCaliberModifierPercentFromOngoingConditions;
			}
		}
	}

	/// <summary>
	/// Each modifier marked ShouldBeAppliedToCasterOfRelatedSpell gives the caster a new ongoing
	/// condition of that type. A null Modifiers list does nothing.
	/// </summary>
	private void PassAlongAppropriateModifiersToCaster(GameEntity Caster)
	{
		if (this.Modifiers == null)
		{
			return;
		}
		for (int i = 0; i < this.Modifiers.Count; i++)
		{
			OngoingConditionTypeData ongoingConditionTypeData = OngoingConditionTypeData.Lookup[(int)this.Modifiers[i]];
			if (ongoingConditionTypeData.ShouldBeAppliedToCasterOfRelatedSpell)
			{
				OngoingCondition ongoingCondition = OngoingCondition.Create(ongoingConditionTypeData.Type);
				Caster.AddOngoingCondition(ongoingCondition);
			}
		}
	}

	/// <summary>
	/// The creator's conditions and this ability's Modifiers are summed into one net percentage. A
	/// positive net goes to the positive speed bucket and a negative net goes, still negative, to
	/// the negative bucket. For example, +20 and -30 put -10 in the negative bucket. The type's
	/// PercentageAdditionalShotSpeed is always added to the positive bucket afterward, whatever its
	/// sign.
	/// </summary>
	private void ApplyCreatorShotSpeedModifiers(GameEntity Creator, GameEntity Shot)
	{
		int shotSpeedModifierPercent = 0;
		shotSpeedModifierPercent += OngoingConditionTypeData.GetTotalShotSpeedModifierPercentFromModifierList(Creator.OngoingConditions, this.TypeData.MageClassAbilityCategory);
		shotSpeedModifierPercent += OngoingConditionTypeData.GetTotalShotSpeedModifierPercentFromModifierList(this.Modifiers, this.TypeData.MageClassAbilityCategory);
		if (shotSpeedModifierPercent > 0)
		{
			Shot.ActorInstanceSubData.BonusPositiveMoveSpeedMultiplierPercentFromPermanentSources += shotSpeedModifierPercent;
		}
		else if (shotSpeedModifierPercent < 0)
		{
			Shot.ActorInstanceSubData.BonusNegativeMoveSpeedMultiplierPercentFromPermanentSources += shotSpeedModifierPercent;
		}
		Shot.ActorInstanceSubData.BonusPositiveMoveSpeedMultiplierPercentFromPermanentSources += this.TypeData.PercentageAdditionalShotSpeed;
	}

	/// <summary>
	/// Returns the target chunk, or null with EarlyOutResultType giving the reason; Unknown means
	/// success. Clients never generate chunks. The local player's own entity takes the chunk
	/// carried in Result. Any other entity can only reuse the local player's current chunk when the
	/// IDs match. Other processes first look up a loaded chunk and otherwise generate it, then
	/// record it in Result either way.
	/// </summary>
	private static Chunk GetChunkIfExistsOrGenerateItOnServerOrNullOnClient(GameEntity EntitySwitchingChunks, int TargetChunkID, AbilityUseResult Result, Region Region, bool ClientNeedsTheChunkEvenIfEntityIsAlreadyThere, out AbilityUseResultType EarlyOutResultType)
	{
		if (Game.Instance.ProcessMode == ProcessMode.MultiplayerServer)
		{
			if (!Result.IsBeingGeneratedByThisProcess)
			{
				// A dedicated server must always be the process generating the result.
				throw new Exception("Ability::GetChunkIfExistsOrGenerateItOnServerOrNullOnClient called on MultiplayerServer but !Result.IsBeingGeneratedByThisProcess");
			}
		}
		// An entity already in the target chunk gets its current chunk back at once, unless the
		// caller asks for the full lookup anyway.
		if (!ClientNeedsTheChunkEvenIfEntityIsAlreadyThere)
		{
			if (EntitySwitchingChunks.CurrentChunk != null)
			{
				if (EntitySwitchingChunks.CurrentChunk.ChunkPrimaryKeyID == TargetChunkID)
				{
					EarlyOutResultType = AbilityUseResultType.Unknown;
					return EntitySwitchingChunks.CurrentChunk;
				}
			}
		}
		ChunkMetadata chunkMetadata = Region.FindMetadataForChunkID(TargetChunkID);
		if (chunkMetadata == null)
		{
			EarlyOutResultType = AbilityUseResultType.FailedDueToNotBeingAbleToFindTargetChunkMetadata;
			return null;
		}
		// A replaying process follows a recorded metadata failure even though its own lookup
		// succeeded.
		if (!Result.IsBeingGeneratedByThisProcess)
		{
			if (Result.ResultType == AbilityUseResultType.FailedDueToNotBeingAbleToFindTargetChunkMetadata)
			{
				EarlyOutResultType = Result.ResultType;
				return null;
			}
		}
		Chunk chunk;
		if (Game.Instance.ProcessMode == ProcessMode.MultiplayerClient)
		{
			if (EntitySwitchingChunks == Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity)
			{
				chunk = Result.GetRequestedChunk();
				if (chunk == null)
				{
					ZenmevelDebugging.ProcessAssertionFailure("Error in GetChunkIfExistsOrGenerateItOnServerOrNullOnClient: MultiplayerClient and EntitySwitchingChunks is local player entity, but Result.GetRequestedChunk() == null!");
				}
				else
				{
					chunk.WasJustReceivedFromServerAndShouldBeKeptForProcessChunkSwitch = true;
				}
			}
			else if (Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk.ChunkPrimaryKeyID == TargetChunkID)
			{
				chunk = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk;
			}
			else
			{
				chunk = null;
			}
		}
		else
		{
			chunk = World.Instance.GetChunkByPrimaryKeyID(TargetChunkID, Region, true);
			if (chunk != null)
			{
				Result.InitializeRequestedChunk(chunk, null, true);
			}
		}
		if (chunk == null && Game.Instance.ProcessMode != ProcessMode.MultiplayerClient)
		{
			chunk = MapGenerator.Instance.GenerateChunk(chunkMetadata, Region, ChunkCreationType.Normal);
			// The region is marked for saving as soon as generation is tried, even if generation
			// returns null.
			Region.MarkAsNeedingToBeSavedToDisk();
			if (chunk != null)
			{
				Result.InitializeRequestedChunk(chunk, chunkMetadata, false);
				chunk.Region.UpdateMetadataFor(chunk, Result);
			}
		}
		if (Result.IsBeingGeneratedByThisProcess)
		{
			if (chunk == null)
			{
				EarlyOutResultType = AbilityUseResultType.FailedDueToNotBeingAbleToFindTargetChunk;
				return null;
			}
		}
		else if (chunk == null)
		{
			if (Game.Instance.ProcessMode == ProcessMode.MultiplayerClient)
			{
				// On a client, a missing chunk for another player's entity is reported as not
				// relevant to this process, not as a failure.
				if (Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID != EntitySwitchingChunks.PrimaryKeyID)
				{
					EarlyOutResultType = AbilityUseResultType.StoppedExecutionDueToReferencedChunkNotBeingRelevantToLocalProcess;
					return null;
				}
			}
			EarlyOutResultType = AbilityUseResultType.FailedDueToNotBeingAbleToFindTargetChunk;
			return null;
		}
		else if (Result.ResultType == AbilityUseResultType.FailedDueToNotBeingAbleToFindTargetChunk)
		{
			EarlyOutResultType = Result.ResultType;
			return null;
		}
		EarlyOutResultType = AbilityUseResultType.Unknown;
		return chunk;
	}

	/// <summary>
	/// Checks three gates in order. The first is ammo, skipped for testing ghost players. The
	/// second is a modifier that forbids use during the day, and the third is one that forbids use
	/// at night. Each failed gate returns false; feedback sound and text appear only if more than
	/// 1000 ms have passed since the last such message from any ability.
	/// </summary>
	public bool GetCanBeUsedAtThisTime(GameEntity UsingEntity)
	{
		if (!UsingEntity.IsTestingGhostPlayer)
		{
			if (this.TypeData.AmmoRequired > 0)
			{
				// True when the ability transforms its user and the user's final type already
				// differs from its recorded untransformed type. In that case no ammo is needed.
				bool isTransformedByThisAbility = this.TypeData.TransmogrifiesUserInto != GameEntityType.None &&
					UsingEntity.CharacterInstanceSubData != null &&
					UsingEntity.CharacterInstanceSubData.TypeAsUntransformedCharacter != GameEntityType.None &&
					UsingEntity.CharacterInstanceSubData.TypeAsUntransformedCharacter != UsingEntity.TypeData.FinalType;
				if (!isTransformedByThisAbility)
				{
					// A user with no character data fails the ammo check, as if it had zero ammo.
					if (UsingEntity.CharacterInstanceSubData == null || UsingEntity.CharacterInstanceSubData.CurrentAmmo < this.TypeData.AmmoRequired)
					{
						if ((DateTime.Now - Ability.LastCannotBeUsedNowMessageTime).TotalMilliseconds > 1000.0)
						{
							Ability.LastCannotBeUsedNowMessageTime = DateTime.Now;
							Game.Instance.PlaySound("NoAmmo", SoundType.Interface);
							UsingEntity.CreateFloatingTextForMinorEvent(Language.Current.GetValue("CannotBeUsedDueToLackOfAmmo"), ColorMath.LightRed, 14f);
						}
						return false;
					}
				}
			}
		}
		if (OngoingConditionTypeData.GetDoesModifierListForbidDayUse(this.Modifiers))
		{
			if (World.Instance.GetIsCurrentTimeOfDayDuringDayForSpellModifierPurposes())
			{
				if ((DateTime.Now - Ability.LastCannotBeUsedNowMessageTime).TotalMilliseconds > 1000.0)
				{
					Ability.LastCannotBeUsedNowMessageTime = DateTime.Now;
					Game.Instance.PlaySound("Buzz", SoundType.Interface);
					UsingEntity.CreateFloatingTextForMinorEvent(Language.Current.GetValue("CannotBeUsedDuringTheDay"), ColorMath.LightRed, 14f);
				}
				return false;
			}
		}
		if (OngoingConditionTypeData.GetDoesModifierListForbidNightUse(this.Modifiers))
		{
			if (World.Instance.GetIsCurrentTimeOfDayDuringNightForSpellModifierPurposesSim())
			{
				if ((DateTime.Now - Ability.LastCannotBeUsedNowMessageTime).TotalMilliseconds > 1000.0)
				{
					Ability.LastCannotBeUsedNowMessageTime = DateTime.Now;
					Game.Instance.PlaySound("Buzz", SoundType.Interface);
					UsingEntity.CreateFloatingTextForMinorEvent(Language.Current.GetValue("CannotBeUsedDuringTheNight"), ColorMath.LightRed, 14f);
				}
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Reports NotApplicable as an assertion failure but still returns it.
	/// </summary>
	public AbilityMultiplayerModelType GetEffectiveMultiplayerModelType()
	{
		AbilityMultiplayerModelType multiplayerModelType = this.TypeData.MultiplayerModelType;
		if (multiplayerModelType == AbilityMultiplayerModelType.NotApplicable)
		{
			ZenmevelDebugging.ProcessAssertionFailure("GetEffectiveMultiplayerModelType() found a NotApplicable ability: " + this.TypeData.RawType.ToString() + "; this is not supported.");
		}
		return multiplayerModelType;
	}

	public AbilityTypeData GetEffectiveTypeData()
	{
		return this.TypeData;
	}

	/// <summary>
	/// Writes the type ID, then the modifier count, then each modifier ID. For example, a type with
	/// modifiers [A, B] is written as type, 2, A, B. A null list and an empty list both write a
	/// count of 0. DeserializeFrom reads the same order.
	/// </summary>
	public void SerializeTo(ZenmevelSerializationBuffer Buffer)
	{
		Buffer.Add((int)this.TypeData.RawType);
		if (this.Modifiers == null)
		{
			Buffer.AddDelimiterAnd(0);
		}
		else
		{
			Buffer.AddDelimiterAnd(this.Modifiers.Count);
			for (int i = 0; i < this.Modifiers.Count; i++)
			{
				Buffer.AddDelimiterAnd((int)this.Modifiers[i]);
			}
		}
	}

	public static Ability DeserializeFrom(ZenmevelDeserializationBuffer InputBuffer)
	{
		// A type of None returns null and reads nothing more from the buffer.
		AbilityType abilityType = (AbilityType)InputBuffer.ReadInt32();
		if (abilityType == AbilityType.None)
		{
			return null;
		}
		if (!Enum.IsDefined(typeof(AbilityType), abilityType))
		{
			throw new Exception("Ability::DeserializeFrom read an unknown ability type: " + ((int)abilityType).ToString());
		}
		Ability ability = new Ability();
		ability.TypeData = AbilityTypeData.Lookup[(int)abilityType];
		int modifierCount = InputBuffer.ReadInt32();
		// A count of zero or less leaves Modifiers null, so an empty list comes back as null.
		if (modifierCount > 0)
		{
			ability.Modifiers = new List<OngoingConditionType>();
			for (int i = 0; i < modifierCount; i++)
			{
				OngoingConditionType modifierType = (OngoingConditionType)InputBuffer.ReadInt32();
				if (!Enum.IsDefined(typeof(OngoingConditionType), modifierType))
				{
					throw new Exception("Ability::DeserializeFrom read an unknown modifier type: " + ((int)modifierType).ToString());
				}
				ability.Modifiers.Add(modifierType);
			}
		}
		return ability;
	}

	public static int WorkingDebugCounter = 0;

	private static readonly List<long> temp_PotentialTargetIDs = new List<long>();

	public static bool Debug_GetChunkIfExistsOrGenerateItOnServerOrNullOnClient = false;

	/// <summary>
	/// Shared by every Ability. It starts at the time of static initialisation, so any message in
	/// the first second after that is suppressed.
	/// </summary>
	private static DateTime LastCannotBeUsedNowMessageTime = DateTime.Now;
}

/*
 * Places the special entities, signs and region effects that a chunk's tile markers call for, and
 * rolls the chunk's ongoing conditions. Execute first may add conditions for players, monsters and
 * minions. It then thins out the medium-rare treasure markers. A first full scan over the tile
 * grid turns each marker into entities through the private helpers, choosing by marker type and by
 * the dungeon node's type. A second scan resets the tiles beside every special goodie marker to
 * Normal. The region's henchman flag is written only after both scans, so every tile in the chunk
 * sees the value from before this chunk.
 */
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// A chunk script step that takes no settings and does all its work in Execute, reading the tile
/// markers that earlier steps left in the chunk grid.
/// </summary>
public class ChunkScriptStep_InsertAnySpecialObjects : ChunkScriptStep
{
	public ChunkScriptStep_InsertAnySpecialObjects() : base()
	{
	}

	/// <summary>
	/// Reads nothing from the XML node, so this step behaves the same wherever it appears in a
	/// script.
	/// </summary>
	public override void ReadFromNode(Region Region, DungeonMetadata Dungeon, XmlNode Node) { }
	/// <summary>
	/// The order of phases matters: the treasure thinning must run before the placement scan so
	/// that demoted tiles fall into the default case there, and the neighbour clearing must run
	/// after the placement scan so that placement still sees the original markers.
	/// </summary>
	protected override void Execute(Chunk Chunk, ChunkScriptContext Context, MersenneTwister Random)
	{
		// The working lists are cleared both on entry and on exit, so this step neither inherits
		// nor leaves behind working-list state around the copy handling and seeding.
		Chunk.ClearAllWorkingLists();
		Chunk.HandleAnyChunkCellCopies();

		// The enchant effect is rolled per chunk through the dungeon node. The three cases below
		// then pick one condition set: extra jumps for everyone, a damage trade-off for players
		// only, or more recoil for everyone.
		if (Chunk.Metadata.DungeonNode.GetShouldHaveEnchantEffect(Random))
		{
			switch (Random.Next(0, 3))
			{
				case 0:
					Chunk.ConditionsAppliedToPlayersInChunk.Add(OngoingConditionType.ExtraJumps_Mission_10000);
					Chunk.ConditionsAppliedToEnemyNonBossMonstersInChunk.Add(OngoingConditionType.ExtraJumps_Mission_10000);
					Chunk.ConditionsAppliedToEnemyBossMonstersInChunk.Add(OngoingConditionType.ExtraJumps_Mission_10000);
					Chunk.ConditionsAppliedToAlliedMinionsInChunk.Add(OngoingConditionType.ExtraJumps_Mission_10000);
					break;
				// Only the player list is touched in this case, unlike the other two cases, which
				// add the same condition to all four target groups.
				case 1: // only me
					Chunk.ConditionsAppliedToPlayersInChunk.Add(OngoingConditionType.OutgoingDamageIncrease_Mission_200);
					Chunk.ConditionsAppliedToPlayersInChunk.Add(OngoingConditionType.IncomingDamageIncrease_Mission_100);
					break;
				case 2:
					Chunk.ConditionsAppliedToPlayersInChunk.Add(OngoingConditionType.RecoilIncrease_Mission_50);
					Chunk.ConditionsAppliedToEnemyNonBossMonstersInChunk.Add(OngoingConditionType.RecoilIncrease_Mission_50);
					Chunk.ConditionsAppliedToEnemyBossMonstersInChunk.Add(OngoingConditionType.RecoilIncrease_Mission_50);
					Chunk.ConditionsAppliedToAlliedMinionsInChunk.Add(OngoingConditionType.RecoilIncrease_Mission_50);
					break;
			}
		}

		// This is independent of the enchant roll, so a freefall chunk can get both an enchant
		// condition and the falling condition for players.
		if(Chunk.Metadata.DungeonNode.IsFreefallNode)
		    Chunk.ConditionsAppliedToPlayersInChunk.Add(OngoingConditionType.FallingVelocityDecrease_Mission_74);

		Tile tile;
		// Collected in row-major order. The list exists only so a random subset can be demoted
		// before any treasure is placed.
		List<Tile> mediumRareTiles = new List<Tile>();
		for (int row = 0; row < Chunk.CurrentHeightInTiles; row++)
		{
			for (int column = 0; column < Chunk.CurrentWidthInTiles; column++)
			{
				tile = Chunk.Tiles[row][column];
				if (tile.BehaviorType == TileBehaviorType.TreasureMediumRare)
					mediumRareTiles.Add(tile);
			}
		}
		
		//randomly set half of the rare tiles to be normal, leaving at most 12 of them
		if (mediumRareTiles.Count >= 4)
		{
			// Integer division rounds down. For example, 5 markers remove 2 and keep 3. With 30
			// markers, half is 15, but 30 minus 15 leaves 15, which is more than 12, so the count
			// removed becomes 18 and exactly 12 are kept.
			int numberOfTilesToRemove = mediumRareTiles.Count / 2;
			if( mediumRareTiles.Count - numberOfTilesToRemove > 12)
				numberOfTilesToRemove = mediumRareTiles.Count - 12;
			
			int index;
			for (int i=0; i<numberOfTilesToRemove; i++)
			{
				// The index is drawn from the shrinking list, and the chosen tile is removed from
				// it, so the same tile is never demoted twice.
				index = Random.Next(0, mediumRareTiles.Count);
				tile = mediumRareTiles[index];
				// Demoted tiles become Normal, so the placement scan below skips them and only the
				// survivors get a treasure chest.
				tile.BehaviorType = TileBehaviorType.Normal;
				mediumRareTiles.RemoveAt(index);
			}
		}

		// Chosen at most once per chunk, at the first eligible Goodie2 tile. Every later henchman
		// tile in the same chunk reuses it. It also affects Goodie1 tiles reached later in the
		// row-major scan.
		GameEntityType henchmanToPlace = GameEntityType.None;
		// Collected during the scan and written to the region only at the end of Execute, so the
		// region check below keeps using the value from before this chunk.
		bool anyHenchmanFightsAlready = false;
		for (int row = 0; row < Chunk.CurrentHeightInTiles; row++)
		{
			for (int column = 0; column < Chunk.CurrentWidthInTiles; column++)
			{
				tile = Chunk.Tiles[row][column];
				switch (tile.BehaviorType)
				{
					case TileBehaviorType.EntitySpecialGoodie1:
						switch (Chunk.Metadata.DungeonNode.NodeType)
						{
							case DungeonNodeType.OverlordKeepArmory:
								AddArmorySignpostToTile(GameEntityType.ArmorySignpostMageClass, Chunk, tile, Random, Language.Current.GetValue("ArmorySignpostMageClassMessage"));
								break;
							case DungeonNodeType.InteriorHenchmanBoss:
							case DungeonNodeType.InteriorUnexpectedHenchmanBoss:
							case DungeonNodeType.UndergroundHenchmanBoss:
							case DungeonNodeType.UndergroundUnexpectedHenchmanBoss:
							case DungeonNodeType.OverlordKeepOverlordBoss1:
							case DungeonNodeType.OverlordKeepOverlordBoss2:
							case DungeonNodeType.OverlordKeepOverlordBoss3:
								// Depends on scan order. The blocker is skipped only if a Goodie2
								// tile earlier in row-major order has already picked
								// HenchmanElder. A Goodie1 tile scanned before any Goodie2 tile
								// always gets the blocker.
								if (henchmanToPlace != GameEntityType.HenchmanElder)
									AddGameEntityToTile(Chunk, tile, Random, GameEntityType.InvisibleSingleTileBossBlocker);
								break;
							case DungeonNodeType.OverlordKeepTier2MageClassCache:
								AddGameEntityToTile(Chunk, tile, Random, GameEntityType.MageClassTier2CacheUnactivated);
								break;
							case DungeonNodeType.OverlordKeepTier3MageClassCache:
								AddGameEntityToTile(Chunk, tile, Random, GameEntityType.MageClassTier3CacheUnactivated);
								break;
							case DungeonNodeType.OverlordKeepTier4MageClassCache:
								AddGameEntityToTile(Chunk, tile, Random, GameEntityType.MageClassTier4CacheUnactivated);
								break;
							case DungeonNodeType.OverlordKeepTier5MageClassCache:
								AddGameEntityToTile(Chunk, tile, Random, GameEntityType.MageClassTier5CacheUnactivated);
								break;
							case DungeonNodeType.OverlordKeepSwitchRoom1:
							case DungeonNodeType.OverlordKeepSwitchRoom2:
							case DungeonNodeType.OverlordKeepSwitchRoom3:
								AddGameEntityToTile(Chunk, tile, Random, GameEntityType.SwitchBlockade);
								break;
							case DungeonNodeType.InteriorMercenaryHotlineReward:
								AddGameEntityToTile(Chunk, tile, Random, GameEntityType.MercenaryHotline);
								break;
							case DungeonNodeType.InteriorTreasureChestReward:
								AddGameEntityToTile(Chunk, tile, Random, Chunk.Region.TypeData.RegionTypeData.TreasureChestType);
								break;
							case DungeonNodeType.UndergroundMajorReward:
							case DungeonNodeType.InteriorPerkTokenReward:
								AddGameEntityToTile(Chunk, tile, Random, GameEntityType.PerkToken);
								break;
							case DungeonNodeType.InteriorLevelUpTotem:
								AddGameEntityToTile(Chunk, tile, Random, GameEntityType.LevelUpTotem);
								break;
							case DungeonNodeType.InteriorSkelebotMainframe:
								AddGameEntityToTile(Chunk, tile, Random, GameEntityType.SkelebotMainframe);
								break;
							case DungeonNodeType.InteriorUnexpectedMeetingWithNPC:
								// Picks uniformly across the whole NPC list by index.
								GameEntityType npcEntityType = GameEntityTypeActorSubData.AllNPCTypesRegardlessOfTimePeriod[Random.Next(0, GameEntityTypeActorSubData.AllNPCTypesRegardlessOfTimePeriod.Count)];
								AddGameEntityToTile(Chunk, tile, Random, npcEntityType);
								break;
							case DungeonNodeType.OverlordKeepFirstCratesRoom:
								// The localized text is a format string. The current key binding
								// description for opening the menu is put into it.
								AddMessageSignpostToTile(Chunk, tile, Random, string.Format(Language.Current.GetValue("FirstCratesRoomSignpost1Message"), Game.Instance.GameSettings.GetHumanReadableBindingDescription(KeyBind.OpenMenu)));
								break;
							//The below cases are known items that should never have a special goodie
							case DungeonNodeType.InteriorMajorReward:
							case DungeonNodeType.InteriorFormerMajorReward:
							case DungeonNodeType.UndergroundFormerMajorReward:
							case DungeonNodeType.InteriorFormerPerkTokenReward:
							case DungeonNodeType.InteriorFreefall:
							case DungeonNodeType.InteriorHorizontalWithVentIntake:
							case DungeonNodeType.InteriorVerticalWithVentOutflow:
							case DungeonNodeType.InteriorFormerMercenaryHotlineReward:
							case DungeonNodeType.OverlordKeepGameStart:
							case DungeonNodeType.OverlordKeepInsurrectionMembers:
							case DungeonNodeType.OverlordTotemBarricade1:
							case DungeonNodeType.OverlordTotemBarricade2:
							case DungeonNodeType.OverlordTotemBarricade3:
							case DungeonNodeType.OverlordTotemBarricade4:
							case DungeonNodeType.InteriorFreefallOpenAir:
							case DungeonNodeType.OverlordKeepFirstOpenAirFreefall:
							case DungeonNodeType.UndergroundNomadBurrow:
							case DungeonNodeType.ExteriorCourtyard:
							    break;
						}
						break;
					case TileBehaviorType.EntitySpecialGoodie2:
						switch (Chunk.Metadata.DungeonNode.NodeType)
						{
							case DungeonNodeType.InteriorHenchmanBoss:
							case DungeonNodeType.InteriorUnexpectedHenchmanBoss:
							case DungeonNodeType.UndergroundHenchmanBoss:
							case DungeonNodeType.UndergroundUnexpectedHenchmanBoss:
								// When the region has already had a henchman fight and its type
								// does not allow more, this flag makes the tile place nothing.
								// Otherwise the region will be marked as having had a fight.
								bool stuckInARutBecausePlayersArentInteractingWithHenchmenEnoughBasedOnOurBullshitCalculations = false;
								if (Chunk.Region.HasHadHenchmanFight && !Chunk.Region.TypeData.CanHaveMultipleHenchmanFights)
									stuckInARutBecausePlayersArentInteractingWithHenchmenEnoughBasedOnOurBullshitCalculations = true;
								else
									anyHenchmanFightsAlready = true;

								if (stuckInARutBecausePlayersArentInteractingWithHenchmenEnoughBasedOnOurBullshitCalculations)
									break;

								if (henchmanToPlace == GameEntityType.None)
								{
									// Each band falls through to the next when its henchman is
									// dead. For example, rand 10 gives Fanzara, but if Fanzara is
									// killed, rand 10 < 54 gives Vorgga instead. Rolls of 95 to
									// 99, or any roll whose remaining checks all hit killed
									// henchmen, give HenchmanElder.
									int rand = Random.Next(0, 100);
									if (rand < 28 && !World.Instance.HasFanzaraBeenKilled) henchmanToPlace = GameEntityType.HenchmanFanzara;
									else if (rand < 54 && !World.Instance.HasVorggaBeenKilled) henchmanToPlace = GameEntityType.HenchmanVorgga;
									else if (rand < 80 && !World.Instance.HasWordrakBeenKilled) henchmanToPlace = GameEntityType.HenchmanWordrak;
									else if (rand < 95 && !World.Instance.HasLilithBeenKilled) henchmanToPlace = GameEntityType.HenchmanLilith;
									else henchmanToPlace = GameEntityType.HenchmanElder;
								}
								// Places the chosen henchman on every Goodie2 tile of a henchman
								// node that gets past the region check above.
								AddGameEntityToTile(Chunk, tile, Random, henchmanToPlace);
								break;
							case DungeonNodeType.OverlordKeepOverlordBoss1:
								// All three Overlord boss rooms share the same killed check. Once
								// Demonaica is killed, these tiles stay empty.
								if (!World.Instance.HasDemonaicaBeenKilled)
									AddGameEntityToTile(Chunk, tile, Random, GameEntityType.OverlordDemonaicaFirstFinalFight);
								break;
							case DungeonNodeType.OverlordKeepOverlordBoss2:
								if (!World.Instance.HasDemonaicaBeenKilled)
									AddGameEntityToTile(Chunk, tile, Random, GameEntityType.OverlordDemonaicaSecondFinalFight);
								break;
							case DungeonNodeType.OverlordKeepOverlordBoss3:
								if (!World.Instance.HasDemonaicaBeenKilled)
									AddGameEntityToTile(Chunk, tile, Random, GameEntityType.OverlordDemonaicaThirdFinalFight);
								break;
							case DungeonNodeType.OverlordKeepOblivionCrystalBlockageRoom:
								if (!World.Instance.HasOblivionCrystalBeenSmashed)
									AddGameEntityToTile(Chunk, tile, Random, GameEntityType.OblivionCrystalMass);
								break;
							case DungeonNodeType.OverlordKeepFirstCratesRoom:
								AddMessageSignpostToTile(Chunk, tile, Random, Language.Current.GetValue("FirstCratesRoomSignpost2Message"));
								break;
						}
						break;
						
					case TileBehaviorType.EntitySpecialGoodie3:
						switch (Chunk.Metadata.DungeonNode.NodeType)
						{
							case DungeonNodeType.OverlordKeepGameStart:
								AddGameEntityToTile(Chunk, tile, Random, GameEntityType.OverlordDemonaicaGameIntroPassive);
								break;
							case DungeonNodeType.OverlordKeepArmory:
								AddGameEntityToTile(Chunk, tile, Random, GameEntityType.TreasureChestEvilAmmo);
								break;
							case DungeonNodeType.UndergroundNomadBurrow:
								// Seeded from the top of the cell, unlike the other goodies. The
								// helper lowers the spot by the entity's collision height so the
								// lamp hangs from the ceiling.
								AddGameEntityToTileFromUpperCentral(Chunk, tile, Random, Chunk.Region.TypeData.RegionTypeData.InteriorHangingLamp);
								break;
						} 
						break;
					case TileBehaviorType.EntitySpecialGoodie4:
						switch (Chunk.Metadata.DungeonNode.NodeType)
						{
							case DungeonNodeType.OverlordKeepArmory:
								AddGameEntityToTile(Chunk, tile, Random, GameEntityType.BalsamPoplarEvilRegenerative);
								break;
							case DungeonNodeType.OverlordKeepGameStart:
								AddMessageTombstoneToTile(Chunk, tile, Random, Language.Current.GetValue("GraveStartingLadder"));
								break;
							// Listed explicitly, but it places nothing.
							case DungeonNodeType.OverlordKeepFirstCratesRoom:
								break;
						}
						break;
					case TileBehaviorType.EntitySpecialGoodie5:
						switch (Chunk.Metadata.DungeonNode.NodeType)
						{
							case DungeonNodeType.OverlordKeepArmory:
								AddGameEntityToTile(Chunk, tile, Random, GameEntityType.OverlordSecretPassageExitToWorldMap);
								break;
						}
						break;
					case TileBehaviorType.EntitySpecialGoodie6:
						switch (Chunk.Metadata.DungeonNode.NodeType)
						{
							case DungeonNodeType.OverlordKeepArmory:
								AddArmorySignpostToTile(GameEntityType.ArmorySignpostPerks, Chunk, tile, Random, Language.Current.GetValue("ArmorySignpostPerksMessage"));
								break;
						}
						break;
					// These markers place nothing here. The second scan still clears their
					// neighbours.
					case TileBehaviorType.EntitySpecialGoodie7:
					case TileBehaviorType.EntitySpecialGoodie8:
					case TileBehaviorType.EntitySpecialGoodie9:
						break;
					case TileBehaviorType.EntitySpecialGoodie0:
						switch (Chunk.Metadata.DungeonNode.NodeType)
						{
							case DungeonNodeType.OverlordKeepSwitchRoom1:
							case DungeonNodeType.OverlordKeepSwitchRoom2:
							case DungeonNodeType.OverlordKeepSwitchRoom3:
								AddGameEntityToTile(Chunk, tile, Random, GameEntityType.Switch);
								break;
							case DungeonNodeType.UndergroundNomadBurrow:
								// The hole faces the parent direction: an East parent gives the
								// right-side hole, and any other direction gives the left one.
								if (Chunk.Metadata.DungeonNode.ParentDirection == FourDirection.East)
									AddGameEntityToTile(Chunk, tile, Random, GameEntityType.CavernHoleSideRight);
								else
									AddGameEntityToTile(Chunk, tile, Random, GameEntityType.CavernHoleSideLeft);
								break;
						}
						break;
					case TileBehaviorType.EntityDangerfall:
						// The dangerfall type is drawn from the region's Dangerfalls collection
						// with this chunk's random source.
						AddGameEntityToTile(Chunk, tile, Random, Chunk.Region.TypeData.RegionTypeData.Dangerfalls.PickRandomItemAndReplace(Random));
						break;
					case TileBehaviorType.Building512:
						// An empty building list only logs a line and places nothing on the tile,
						// so the tile is left as it is. The same holds for the 1024 and 2048 cases
						// below.
						if (Chunk.Region.TypeData.Buildings512.Count > 0)
							AddGameEntityToTile(Chunk, tile, Random, Chunk.Region.TypeData.Buildings512[Random.Next(0, Chunk.Region.TypeData.Buildings512.Count)]);
						else
							ZenmevelDebugging.ZenmevelDebugLogSingleLine("No Buildings512 defined for " + Chunk.Region.TypeData.TileType, Verbosity.Displayed);
						break;
					case TileBehaviorType.Building1024:
						if (Chunk.Region.TypeData.Buildings1024.Count > 0)
							AddGameEntityToTile(Chunk, tile, Random, Chunk.Region.TypeData.Buildings1024[Random.Next(0, Chunk.Region.TypeData.Buildings1024.Count)]);
						else
							ZenmevelDebugging.ZenmevelDebugLogSingleLine("No Buildings1024 defined for " + Chunk.Region.TypeData.TileType, Verbosity.Displayed);
						break;
					case TileBehaviorType.Building2048:
						if (Chunk.Region.TypeData.Buildings2048.Count > 0)
							AddGameEntityToTile(Chunk, tile, Random, Chunk.Region.TypeData.Buildings2048[Random.Next(0, Chunk.Region.TypeData.Buildings2048.Count)]);
						else
							ZenmevelDebugging.ZenmevelDebugLogSingleLine("No Buildings2048 defined for " + Chunk.Region.TypeData.TileType, Verbosity.Displayed);
						break;
					case TileBehaviorType.TreasureMediumRare:
						// Only medium-rare tiles that survived the thinning above reach this case.
						AddGameEntityToTile(Chunk, tile, Random, Chunk.Region.TypeData.RegionTypeData.TreasureChestType);
						break;
					case TileBehaviorType.GraveDoubleJump:
						// A number from NextInclus is appended to the key to pick one of several
						// numbered localized messages.
						AddMessageTombstoneToTile(Chunk, tile, Random, Language.Current.GetValue("GraveDoubleJump" + Random.NextInclus(1, 3)));
						break;
					case TileBehaviorType.GraveTripleJump:
						AddMessageTombstoneToTile(Chunk, tile, Random, Language.Current.GetValue("GraveTripleJump" + Random.NextInclus(1, 3)));
						break;
					case TileBehaviorType.GraveWaterDash:
						AddMessageTombstoneToTile(Chunk, tile, Random, Language.Current.GetValue("GraveWaterDash" + Random.NextInclus(1, 3)));
						break;
					case TileBehaviorType.GraveMinature:
						AddMessageTombstoneToTile(Chunk, tile, Random, Language.Current.GetValue("GraveMinature" + Random.NextInclus(1, 3)));
						break;
					case TileBehaviorType.ChasmWarningSign:
						AddMessageSignpostToTile(Chunk, tile, Random, Language.Current.GetValue("ChasmWarningSign" + Random.NextInclus(1, 3)));
						break;
					default:
						break;
				}
			}
		}

		//Needs another shot of all the special goodie tiles now that they've properly had messages printed on them / etc
		for (int row = 0; row < Chunk.CurrentHeightInTiles; row++)
		{
			for (int column = 0; column < Chunk.CurrentWidthInTiles; column++)
			{
				// Runs after every entity has been placed, so clearing neighbours here cannot
				// change what the placement scan saw.
				tile = Chunk.Tiles[row][column];
				//Now find any special goodie areas (this would have been way easier if they were proper behavior types instead of these magic numbers)
				switch (tile.BehaviorType)
				{
					case TileBehaviorType.EntitySpecialGoodie1:
					case TileBehaviorType.EntitySpecialGoodie2:
					case TileBehaviorType.EntitySpecialGoodie3:
					case TileBehaviorType.EntitySpecialGoodie4:
					case TileBehaviorType.EntitySpecialGoodie5:
					case TileBehaviorType.EntitySpecialGoodie6:
					case TileBehaviorType.EntitySpecialGoodie7:
					case TileBehaviorType.EntitySpecialGoodie8:
					case TileBehaviorType.EntitySpecialGoodie9:
					case TileBehaviorType.EntitySpecialGoodie0:
						// Because the scan goes left to right, a goodie tile directly right of
						// another is turned Normal before it is visited. So it does not clear its
						// own right-hand neighbour.
						ClearTileBehaviorTypesToLeftAndRight(Chunk, tile);
						break;
				}
			}
		}

		// Only ever sets the flag to true, never back to false.
		if (anyHenchmanFightsAlready)
			Chunk.Region.HasHadHenchmanFight = true;

		// Clearing again here means the next step starts with empty working lists.
		Chunk.ClearAllWorkingLists();
	}
	
	/// <summary>
	/// Seeds a tombstone at the tile's lower central spot, at offset 1, with normal collision. The
	/// message is set only when the created entity has actor sub data.
	/// </summary>
	private void AddMessageTombstoneToTile(Chunk Chunk, Tile T, MersenneTwister Random, string Message)
	{
		ZenmevelPoint p = T.CalculateEntityLowerCentralSeedSpot(1);
		if (p.X > 0)
		{
			GameEntity entity = Chunk.ResultGenerationOnly_AddNewEntity(GameEntityType.MessageTombstone, p, 1.0f, Random, CreationCollision.DoNormalCollision);
			if (entity != null && entity.ActorInstanceSubData != null)
				entity.ActorInstanceSubData.MessageToShow = Message;
		}
	}
	/// <summary>
	/// Finds a random spot in the whole chunk instead of using a given tile, through the chunk's
	/// location search with the given sort method. It adds with the skip-collision option after
	/// that search. Nothing is placed when the returned X is not positive.
	/// </summary>
	private void AddMessageTombstone(Chunk Chunk, MersenneTwister Random, SortMethod SortMethod, string Message)
	{
		ZenmevelPoint p = Chunk.GetRandomLocationForNewEntityOfType(GameEntityType.MessageTombstone, FindLocationType.ForBossORNPC, CollisionFlags.None, PlayerCollisionType.None, 500, true, SortMethod, Override.IsExplicitlyBlockedByBlockedToBossesTilesWhenSeedingOnly, Random);
		if (p.X > 0)
		{
			GameEntity entity = Chunk.ResultGenerationOnly_AddNewEntity(GameEntityType.MessageTombstone, p, 1.0f, Random, CreationCollision.SkipBecauseAlreadyTested);
			if (entity != null && entity.ActorInstanceSubData != null)
				entity.ActorInstanceSubData.MessageToShow = Message;
		}
	}

	/// <summary>
	/// Same as the tombstone helper but creates a MessageSignpost.
	/// </summary>
	private void AddMessageSignpostToTile(Chunk Chunk, Tile T, MersenneTwister Random, string Message)
	{
		ZenmevelPoint p = T.CalculateEntityLowerCentralSeedSpot(1);
		if (p.X > 0)
		{
			GameEntity entity = Chunk.ResultGenerationOnly_AddNewEntity(GameEntityType.MessageSignpost, p, 1.0f, Random, CreationCollision.DoNormalCollision);
			if (entity != null && entity.ActorInstanceSubData != null)
				entity.ActorInstanceSubData.MessageToShow = Message;
		}
	}
	/// <summary>
	/// Like the signpost helper, but the caller chooses which entity type carries the message, as
	/// with the two armory signpost types above.
	/// </summary>
	private void AddArmorySignpostToTile(GameEntityType EntityType, Chunk Chunk, Tile T, MersenneTwister Random, string Message)
	{
		ZenmevelPoint p = T.CalculateEntityLowerCentralSeedSpot(1);
		if (p.X > 0)
		{
			GameEntity entity = Chunk.ResultGenerationOnly_AddNewEntity(EntityType, p, 1.0f, Random, CreationCollision.DoNormalCollision);
			if (entity != null && entity.ActorInstanceSubData != null)
				entity.ActorInstanceSubData.MessageToShow = Message;
		}
	}
	/// <summary>
	/// Random-location counterpart of AddMessageSignpostToTile, built the same way as
	/// AddMessageTombstone.
	/// </summary>
	private void AddMessageSignpost(Chunk Chunk, MersenneTwister Random, SortMethod SortMethod, string Message)
	{
		ZenmevelPoint p = Chunk.GetRandomLocationForNewEntityOfType(GameEntityType.MessageSignpost, FindLocationType.ForBossORNPC, CollisionFlags.None, PlayerCollisionType.None, 500, true, SortMethod, Override.IsExplicitlyBlockedByBlockedToBossesTilesWhenSeedingOnly, Random);
		if (p.X > 0)
		{
			GameEntity entity = Chunk.ResultGenerationOnly_AddNewEntity(GameEntityType.MessageSignpost, p, 1.0f, Random, CreationCollision.SkipBecauseAlreadyTested);
			if (entity != null && entity.ActorInstanceSubData != null)
				entity.ActorInstanceSubData.MessageToShow = Message;
		}
	}
	/// <summary>
	/// Touches only the same row. The bounds checks mean a marker in the first or last column
	/// clears only its one in-range neighbour.
	/// </summary>
	private void ClearTileBehaviorTypesToLeftAndRight(Chunk Chunk, Tile T)
	{
		//Set special goodie type to the left or right to be normal, the special object being seeded here is huge
		if (T.ColumnInChunk > 0)
			Chunk.Tiles[T.RowInChunk][T.ColumnInChunk - 1].BehaviorType = TileBehaviorType.Normal;
		if (T.ColumnInChunk < Chunk.CurrentWidthInTiles - 1)
			Chunk.Tiles[T.RowInChunk][T.ColumnInChunk + 1].BehaviorType = TileBehaviorType.Normal;
	}
	/// <summary>
	/// Uses the upper central seed spot instead of the lower one, and then adds the resolved type's
	/// collision height to Y.
	/// </summary>
	private void AddGameEntityToTileFromUpperCentral(Chunk Chunk, Tile T, MersenneTwister Random, params GameEntityType[] EntityTypes)
	{
		ZenmevelPoint p = T.CalculateEntityUpperCentralSeedSpot();
		//People might search X == -1 elsewhere, this was explicitly added for it and
		//nothing else should be showing -1 without a real reason
		if (p.X > 0)
		{
			GameEntityType type;
			// A single type is used directly, so no random number is drawn and the random sequence
			// for later placements is unchanged.
			if (EntityTypes.Length == 1)
				type = EntityTypes[0];
			else
				type = EntityTypes[Random.Next(0, EntityTypes.Length)];
			type = GameEntityTypeData.Lookup[(int) type].GetEffectiveEntityTypeToSeed(Chunk);
			p.Y += GameEntityTypeData.Lookup[(int) type].BaseCollisionWithActorHeight;
			Chunk.ResultGenerationOnly_AddNewEntity(type, p, 1.0f, Random, CreationCollision.SkipBecauseAlreadyTested);
		}
	}
	/// <summary>
	/// Seeds at the lower central spot with offset 0. With several types it picks one at random,
	/// and then lets the type data resolve the type actually seeded for this chunk.
	/// </summary>
	private void AddGameEntityToTile(Chunk Chunk, Tile T, MersenneTwister Random, params GameEntityType[] EntityTypes)
	{
		ZenmevelPoint p = T.CalculateEntityLowerCentralSeedSpot(0);
		//People might search X == -1 elsewhere, this was explicitly added for it and
		//nothing else should be showing -1 without a real reason
		if (p.X > 0)
		{
			GameEntityType type;
			if (EntityTypes.Length == 1)
				type = EntityTypes[0];
			else
				type = EntityTypes[Random.Next(0, EntityTypes.Length)];
			type = GameEntityTypeData.Lookup[(int) type].GetEffectiveEntityTypeToSeed(Chunk);
			Chunk.ResultGenerationOnly_AddNewEntity(type, p, 1.0f, Random, CreationCollision.SkipBecauseAlreadyTested);
		}
	}

	/// <summary>
	/// Overload driven by a named script tileset. It picks one entry at random and draws a type
	/// from it. If the tileset is missing or empty, or the draw yields None, it only reports to the
	/// developer and returns.
	/// </summary>
	private void AddGameEntityToTile(Chunk Chunk, ChunkScriptContext Context, Tile T, MersenneTwister Random, string Tileset)
	{
		ChunkScriptTileset tileset = Context.GetTilesetByName(Tileset);
		if (tileset == null || tileset.EntityPossibilities == null || tileset.EntityPossibilities.Count == 0)
		{ 
			ZenmevelDebugging.TellTheDeveloper("No entities could be seeded for '"+Tileset+"'");
			return;
		}
		GameEntityType e = tileset.EntityPossibilities[Random.Next(0, tileset.EntityPossibilities.Count)].DrawTypeOutOfBag(Context, Random);
		if (e == GameEntityType.None)
		{
			ZenmevelDebugging.TellTheDeveloper("Random entity was null for '"+Tileset+"'");
			return;
		}
		GameEntityTypeData data = GameEntityTypeData.Lookup[(int)e];
		// The data is looked up a second time for the effective type, so FinalType, the seeding
		// side and the offsets all come from the type actually seeded.
		data = GameEntityTypeData.Lookup[(int) data.GetEffectiveEntityTypeToSeed(Chunk)];
		e = data.FinalType;
		// Top-seeded types hang down from the upper spot, lowered by their collision height. All
		// others sit at the lower spot, raised by their own offset above tile level.
		if (data.IsSeededFromTopOfCell)
		{
			ZenmevelPoint p = T.CalculateEntityUpperCentralSeedSpot();
			p.Y += data.BaseCollisionWithActorHeight;
			Chunk.ResultGenerationOnly_AddNewEntity(e, p, 1.0f, Random, CreationCollision.SkipBecauseAlreadyTested);
		}
		else
		{
			Chunk.ResultGenerationOnly_AddNewEntity(e, T.CalculateEntityLowerCentralSeedSpot(data.OffsetAboveTileLevelWhenSeeding), 1.0f, Random, CreationCollision.SkipBecauseAlreadyTested);
		}
	}
	/// <summary>
	/// Resolves the effective type before the location search, so the spot is searched for the type
	/// that will actually be created.
	/// </summary>
	private void AddGameEntity(Chunk Chunk, MersenneTwister Random, SortMethod SortMethod, GameEntityType GameEntityType)
	{
		GameEntityType = GameEntityTypeData.Lookup[(int) GameEntityType].GetEffectiveEntityTypeToSeed(Chunk);
		ZenmevelPoint p = Chunk.GetRandomLocationForNewEntityOfType(GameEntityType, FindLocationType.ForBossORNPC, CollisionFlags.None, PlayerCollisionType.None, 500, true, SortMethod, Override.IsExplicitlyBlockedByBlockedToBossesTilesWhenSeedingOnly, Random);
		if (p.X > 0)
			Chunk.ResultGenerationOnly_AddNewEntity(GameEntityType, p, 1.0f, Random, CreationCollision.SkipBecauseAlreadyTested);
	}
	/// <summary>
	/// Unlike the other tile helpers, this one creates the entity with normal collision. It turns
	/// it into a boss only when creation returns a non-null entity.
	/// </summary>
	private void AddBossToTile(Chunk Chunk, Tile T, MersenneTwister Random, GameEntityType EntityType, BossType BossType)
	{
		EntityType = GameEntityTypeData.Lookup[(int) EntityType].GetEffectiveEntityTypeToSeed(Chunk);
		ZenmevelPoint p = T.CalculateEntityLowerCentralSeedSpot(0);
		//People might search X == -1 elsewhere, this was explicitly added for it and
		//nothing else should be showing -1 without a real reason
		if (p.X > 0)
		{
			GameEntity entity = Chunk.ResultGenerationOnly_AddNewEntity(EntityType, p, 1.0f, Random, CreationCollision.DoNormalCollision);
			if (entity != null)
				entity.TransformIntoBossMonster(BossType);
		}
	}
}

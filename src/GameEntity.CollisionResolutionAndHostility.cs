/*
 * Resolves a pending move of a game entity from its previous position to its current float
 * position, and answers hostility and player-account questions about it. RunCollisionCheck first
 * clamps the rounded collision rectangle to an allowed area around the chunk. It then repeats
 * passes over the 64-pixel tiles under that rectangle, pushing the position out of tile layers and
 * other entities' collision rectangles and retrying until a pass finds nothing to fix or a budget
 * from the type data runs out. Entities hit along the way are gathered in the instance lists
 * workingEntitiesCollidedWith and workingExplosiveEntitiesCollidedWith, and melee, explosion,
 * cleave and removal are applied after the position is settled. The caller's oldX and oldY are
 * rewritten to the final location and nextCollisionType is reset, so a later call skips collisions
 * unless hasPendingCollisionCheck and nextCollisionType are set again.
 */
using System;

public partial class GameEntity
{
	/// <summary>
	/// Resolves the move from (oldX, oldY) to CurrentLocationF. When it runs to the end, the method
	/// writes the final location back into oldX and oldY so the next move is measured from there.
	/// The early returns before that point leave oldX, oldY and nextCollisionType untouched.
	/// </summary>
	public void RunCollisionCheck( ref double oldX, ref double oldY )
	{
		// The pending flag is a one-shot request. It is cleared before the other early exits, so a
		// call that bails out below still uses up the request.
		if ( !this.hasPendingCollisionCheck )
			return;
		this.hasPendingCollisionCheck = false;

		if ( this.CurrentChunk == null || this.CurrentChunk.Tiles == null || this.CurrentChunk.GameEntities == null )
		{
			return;
		}
		if ( this.GetRoleOfThisProcessInSimulatingThisEntity().GetMayNotDoLocalCollisionForThisEntity() )
		{
			return;
		}
		if ( this.GetIsConsideredAbsentFromChunk( AbsenteeType.CollisionsWhereIShouldNotGoThroughSolidWallsAndStuff ) )
		{
			return;
		}

		// Types that skip all collisions, and static objects already marked to skip, take the
		// SkipCollision path for this call.
		if ( this.TypeData.SkipsAllCollisionsFromSelf || (this.StaticObjectInstanceSubData != null && this.StaticObjectInstanceSubData.SkipAllFurtherCollisionsOfThisWithOthers) )
			this.nextCollisionType = CollisionType.SkipCollision;
		// The mark is set after the test above, so a static object is resolved normally on its
		// first check and skipped on every later one. For example, the first call sees false and
		// collides, then sets true; the second call sees true and skips.
		if ( this.StaticObjectInstanceSubData != null )
			this.StaticObjectInstanceSubData.SkipAllFurtherCollisionsOfThisWithOthers = true;

		// The ignore flags are chosen from the type before the player downgrade below changes
		// nextCollisionType, so a player keeps them after switching to WithActor.
		CollisionFlags iFlags = CollisionFlags.None;

		switch ( this.nextCollisionType )
		{
			case CollisionType.WithWorldNoOverlap:
			case CollisionType.WithWorldFlexible:
				// In the two world modes, a player character passes through entities in movement
				// playback and through other characters and monsters.
				if ( this.PlayerCharacterInstanceSubData != null )
				{
					iFlags = CollisionFlags.IgnoreEntitiesThatAreHavingTheirMovementPlayedBack | CollisionFlags.IgnoreCharactersWhenWeAreBothCharactersOrMonsters | CollisionFlags.IgnoreMonstersWhenWeAreBothCharactersOrMonsters;
				}
				break;
		}

		// A player never resolves in WithWorldNoOverlap. This also keeps players out of the random
		// nudging further down, which runs only in that mode.
		if ( this.nextCollisionType == CollisionType.WithWorldNoOverlap )
		{
			if ( this.PlayerCharacterInstanceSubData != null )
			{
				this.nextCollisionType = CollisionType.WithActor;
			}
		}

		double x = this.CurrentLocationF.X;
		double y = this.CurrentLocationF.Y;
		
		// Snapshot of the mode used for rectangle building and the mode checks below.
		// nextCollisionType itself is not changed again until the end of the method.
		CollisionType iCollisionType = this.nextCollisionType;
		
		double iXIntention = x;
		double iYIntention = y;
		
		// Nothing moved, so there is nothing to resolve. This return also skips the bookkeeping at
		// the end.
		if ( iXIntention == oldX && iYIntention == oldY )
			return;

		// These flags gate the edge clamps below, so an axis the entity did not move along is not
		// shifted by them.
		bool changedX = iXIntention != oldX;
		bool changedY = iYIntention != oldY;

		bool primaryAxisIsX = System.Math.Abs(iXIntention - oldX) > System.Math.Abs(iYIntention - oldY);

		// Collision math works in whole pixels. Math.Round defaults to banker's rounding, so 10.5
		// becomes 10 and 11.5 becomes 12.
		int oldXInt = (int)System.Math.Round(oldX);
		int oldYInt = (int)System.Math.Round(oldY);
		int xInt = (int)System.Math.Round(x);
		int yInt = (int)System.Math.Round(y);
		
		Chunk Chunk = this.CurrentChunk;
		Tile[][] Tiles = Chunk.Tiles;

		// The collision rectangle at the rounded target position, used for the edge clamps before
		// the iterative passes start.
		ZenmevelRectangle bounds = this.TypeData.GetCollisionRectangle(xInt, yInt, this.CurrentScaleSim, this.CurrentHeightOnlyScaleSim, iCollisionType, CollisionFlavor.Regular);
		
		bool hasEdgeAdjustments = false;
		bool willExplodeOnActorCollision = false;
		bool explodesOnlyAgainstActors = false;
		bool isCleaving = false;
		bool cleavesOnlyAgainstActors = false;
		bool isPowerfulCleavingShot = false;
		// Only actor types carry explosion and cleave data. Every other type keeps all five of
		// these flags false.
		if ( this.TypeData.Category == GameEntityCategory.Actor )
		{
			willExplodeOnActorCollision = this.TypeData.ActorSubData.AbilityToApplyOnExplosion != null;
			explodesOnlyAgainstActors = this.TypeData.ActorSubData.ExplodesOnCollisionWithEntityOnly;

			isCleaving = this.TypeData.ActorSubData.AbilityToApplyOnCleave != null;
			cleavesOnlyAgainstActors = this.TypeData.ActorSubData.CleavesOnCollisionWithEntityOnly;
			isPowerfulCleavingShot = this.TypeData.ActorSubData.IsPowerfulCleavingShot;
		}

		// These lists are fields reused across calls. They are cleared here and again at the end,
		// so they only ever hold the hits of the current move.
		workingEntitiesCollidedWith.Clear();
		workingExplosiveEntitiesCollidedWith.Clear();

		//this gives this area of the map deep edges that cannot be gone past
		int westEdge = 0;
		// A negative edge value pulls that side of the allowed area inside the chunk, and a
		// positive one lets the rectangle stick out past it.
		int eastEdge = 0;
		int northEdge = 0;
		int southEdge = 0;
		// Default allowed area is the chunk itself. It is rebuilt below with the edge offsets
		// whenever collisions are not skipped.
		ZenmevelRectangle worldRectangle = ZenmevelRectangle.Create( 0, 0, Chunk.CurrentWidthInPixels, Chunk.CurrentHeightInPixels );
		
		if ( iCollisionType != CollisionType.SkipCollision )
		{
			if ( Chunk.GetIsGroundLevelChunk() )
			{
				// On ground-level chunks, monsters and possible NPCs must stay 5 pixels clear of
				// the bottom of the chunk.
				if ( this.TypeData.ActorSubData != null && ( (int)this.TypeData.ActorSubData.MonsterScale > 0 || this.TypeData.ActorSubData.GetCanBeNPC( false, false, false ) ) )
				{
					southEdge = -5;
				}
				if ( (this.TypeData.MustBeVisibleToPlayer ||
					( this.CharacterInstanceSubData != null && this.PlayerCharacterInstanceSubData == null ) ) &&
					(this.TypeData.ActorSubData == null || ! this.TypeData.ActorSubData.TurnsAroundWhenOffSideOfGroundLevelChunk || 
					( this.TypeData.ActorSubData != null && this.TypeData.CollisionProfile.BossType != BossType.None )) )
				{
					// Both sides shrink by 128. With a 1024-pixel-wide chunk, the area starts at x
					// = 128 with width 1024 - 256 = 768, so Right is 896.
					westEdge = -128;
					eastEdge = -128;
				}

				// Spell actors may rise up to 128 pixels above the top of a ground-level chunk.
				if ( this.TypeData.ActorSubData != null && this.TypeData.CollisionProfile.IsSpellActorForCollisions )
					northEdge = 128;
			}
			
			// The profile value can only widen the top allowance, never narrow it, and it applies
			// on any chunk, not only ground-level ones.
			if ( this.TypeData.CollisionProfile.AmountCanBeOffTheChunkEdgeTop > northEdge )
				northEdge = this.TypeData.CollisionProfile.AmountCanBeOffTheChunkEdgeTop;

			// The left bound is 0 - eastEdge and the top bound is 0 - northEdge. The size grows by
			// both side offsets on each axis. For example, northEdge 128 and southEdge -5 give Top
			// = -128 and height = H + 123.
			worldRectangle = ZenmevelRectangle.Create( 0 - eastEdge, 0 - northEdge, Chunk.CurrentWidthInPixels + (eastEdge + westEdge),
				Chunk.CurrentHeightInPixels + (northEdge + southEdge ));

			// When the rectangle pokes past an edge, the position shifts back by the overhang. For
			// example, bounds.X = -10 with Left = 0 moves xInt from 20 to 30. The shift also drops
			// any fractional part of x. hasEdgeAdjustments is set even when the axis did not move.
			if ( bounds.X < worldRectangle.Left )
			{
				if ( changedX )
					x = xInt = xInt + (worldRectangle.Left - bounds.X);
				hasEdgeAdjustments = true;
			}
			else if ( bounds.Right > worldRectangle.Right )
			{
				if ( changedX )
					x = xInt = xInt - (bounds.Right - worldRectangle.Right);
				hasEdgeAdjustments = true;
			}
			// The same clamp on the vertical axis. bounds itself is not rebuilt here; the first
			// pass of the loop rebuilds it from the shifted position.
			if ( bounds.Y < worldRectangle.Top )
			{
				if ( changedY )
					y = yInt = yInt + (worldRectangle.Top - bounds.Y);
				hasEdgeAdjustments = true;
			}
			else if ( bounds.Bottom > worldRectangle.Bottom )
			{
				if ( changedY )
					y = yInt = yInt - (bounds.Bottom - worldRectangle.Bottom);
				hasEdgeAdjustments = true;
			}
		}
		
		// These values do not depend on position, so they are computed once for all passes.
		PlayerCollisionType myPlayerCollisionType = this.CalculatePlayerCollisionType();

		int myHalfWidthForCollisions = this.GetEffectiveCollisionWithActorHalfWidth();

		Tile tileThatUltimatelyBlockedUs = null;
		bool doWeWantToDieDueToCleavingTo = false;
		
		// newInt is scratch space shared by the angled-layer check and both entity push-outs.
		int newInt = -1;
		int minGridXInt = -1;
		int maxGridXInt = -1;
		int minGridYInt = -1;
		int maxGridYInt = -1;
		bool endEntireMovementIterationThanksToPathExhaustion = false;

		// Two limits apply. positionChecksUsed caps the number of passes, and
		// allowedPositionRechecks is a separate budget spent by random nudges and by blocked
		// non-shot passes. Either one running out sets
		// endEntireMovementIterationThanksToPathExhaustion.
		int allowedPositionRechecks = TypeData.NumberPositionRechecksAllowed;
		int positionChecksUsed = 0;
		//start doing the iterative collision solution
		if ( iCollisionType == CollisionType.SkipCollision )
		{
			bounds = this.TypeData.GetCollisionRectangle(xInt, yInt, this.CurrentScaleSim, this.CurrentHeightOnlyScaleSim, iCollisionType, CollisionFlavor.Regular);
			// Shifting right by 6 divides by the 64-pixel tile size, rounding toward negative
			// infinity. For example, 130 >> 6 = 2 and -1 >> 6 = -1, which the clamps below raise
			// to 0.
			minGridXInt = bounds.X >> 6;
			maxGridXInt = bounds.Right >> 6;
			minGridYInt = bounds.Y >> 6;
			maxGridYInt = bounds.Bottom >> 6;

			//might be off world bounds
			if ( minGridXInt < 0 ) minGridXInt = 0;
			else if ( minGridXInt >= Chunk.CurrentWidthInTiles ) minGridXInt = Chunk.CurrentWidthInTiles - 1;
			if ( maxGridXInt < 0 ) maxGridXInt = 0;
			else if ( maxGridXInt >= Chunk.CurrentWidthInTiles ) maxGridXInt = Chunk.CurrentWidthInTiles - 1;
			if ( minGridYInt < 0 ) minGridYInt = 0;
			else if ( minGridYInt >= Chunk.CurrentHeightInTiles ) minGridYInt = Chunk.CurrentHeightInTiles - 1;
			if ( maxGridYInt < 0 ) maxGridYInt = 0;
			else if ( maxGridYInt >= Chunk.CurrentHeightInTiles ) maxGridYInt = Chunk.CurrentHeightInTiles - 1;
			
			//recalc
			bounds = this.TypeData.GetCollisionRectangle(xInt, yInt, this.CurrentScaleSim, this.CurrentHeightOnlyScaleSim, iCollisionType, CollisionFlavor.Regular);
		}
		else
		{
			// keepTestingPosition drives the passes. adjustWithoutXChanging starts true in each
			// pass and is cleared by entity push-outs; while it stays true, the pass may end in a
			// random nudge or a budget charge.
			bool keepTestingPosition = true;
			bool adjustWithoutXChanging = true;
			// The strict > treats no horizontal movement as the negative direction. The >= treats
			// no vertical movement as the positive direction.
			bool positiveXDir = x > oldX;
			bool positiveYDir = y >= oldY;

			bool randomizedForThisAlready = false;
			int groundedNudgeCount = 0;
			// 100000000 is a sentinel. IsValidToCollideWithOtherEntity may lower it through the
			// ref parameter, and any smaller value is then used as a y position to snap to.
			int cleavingMonsterBonusLives = 100000000;
			while ( keepTestingPosition && !endEntireMovementIterationThanksToPathExhaustion )
			{
				positionChecksUsed++;
				// Running out of passes means the position still needed fixing after
				// NumberPositionRechecksAllowed tries. For example, with 3 allowed, a fourth pass
				// is reached only if the third changed the position again, and it stops the move.
				if ( positionChecksUsed > TypeData.NumberPositionRechecksAllowed )
				{
					endEntireMovementIterationThanksToPathExhaustion = true;
					break;
				}
				keepTestingPosition = false;
				adjustWithoutXChanging = true;
			
				// Each pass re-rounds x and y, because the tile and entity adjustments and the
				// nudges of the previous pass may have changed them.
				xInt = (int)System.Math.Round( x );
				yInt = (int)System.Math.Round( y );
				bounds = this.TypeData.GetCollisionRectangle(xInt, yInt, this.CurrentScaleSim, this.CurrentHeightOnlyScaleSim, iCollisionType, CollisionFlavor.Regular);
				// These shifts give the grid cells the rectangle covers. The clamps keep them
				// inside the tile arrays even when the rectangle is partly off the chunk.
				minGridXInt = bounds.X >> 6;
				maxGridXInt = bounds.Right >> 6;
				minGridYInt = bounds.Y >> 6;
				maxGridYInt = bounds.Bottom >> 6;

				//might be off world bounds
				if ( minGridXInt < 0 ) minGridXInt = 0;
				else if ( minGridXInt >= Chunk.CurrentWidthInTiles ) minGridXInt = Chunk.CurrentWidthInTiles - 1;
				if ( maxGridXInt < 0 ) maxGridXInt = 0;
				else if ( maxGridXInt >= Chunk.CurrentWidthInTiles ) maxGridXInt = Chunk.CurrentWidthInTiles - 1;
				if ( minGridYInt < 0 ) minGridYInt = 0;
				else if ( minGridYInt >= Chunk.CurrentHeightInTiles ) minGridYInt = Chunk.CurrentHeightInTiles - 1;
				if ( maxGridYInt < 0 ) maxGridYInt = 0;
				else if ( maxGridYInt >= Chunk.CurrentHeightInTiles ) maxGridYInt = Chunk.CurrentHeightInTiles - 1;

				//recalc
				bounds = this.TypeData.GetCollisionRectangle(xInt, yInt, this.CurrentScaleSim, this.CurrentHeightOnlyScaleSim, iCollisionType, CollisionFlavor.Regular);
				AttackStance myAttackStance = this.GetAttackStance();

				// The counter advances once per pass, and each entity checked below stores it. An
				// entity whose footprint spans several tiles is therefore tested only once per
				// pass. The counter wraps to 0 past 20000000.
				EntityToEntityCollisionCheckCycleNonSim ++;
				if ( EntityToEntityCollisionCheckCycleNonSim > 20000000 )
					EntityToEntityCollisionCheckCycleNonSim = 0;
				
				bool iAmAnExpensiveEntityToDoCollisionsForAgainstAll = false;
				
				// During chunk generation, entity collisions are allowed regardless of this
				// process's role.
				bool mayMyEntytiyRequestAbilityUse = this.GetRoleOfThisProcessInSimulatingThisEntity().GetMayInitiateCollisionsByThisEntityAgainstOtherEntities() || MapGenerator.IsGeneratingChunk;
				
				for ( int yIndex = minGridYInt; yIndex <= maxGridYInt; yIndex++ )
				{
					//watch the bounds checking
					if ( yIndex < 0 )
						continue;
					if ( yIndex >= Chunk.CurrentHeightInTiles )
						continue;
					
					// Once any adjustment happens, the rest of the grid is abandoned and the next
					// pass starts over from the new position.
					if ( keepTestingPosition )
						break;

					for ( int xIndex = minGridXInt; xIndex <= maxGridXInt; xIndex++ )
					{
						//watch the bounds checking
						if ( xIndex < 0 )
							continue;
						if ( xIndex >= Chunk.CurrentWidthInTiles )
							continue;

						Tile currentTile = Tiles[yIndex][xIndex];

						//looks dumb, but changed around, basically we want to keep testing if we can't find a collision posn
						if ( bounds.X < worldRectangle.Left )
							keepTestingPosition = true;
						else if ( bounds.Right > worldRectangle.Right )
							keepTestingPosition = true; //must keep testing
						if ( bounds.Y < worldRectangle.Top )
							keepTestingPosition = true;
						else if ( bounds.Bottom > worldRectangle.Bottom )
							keepTestingPosition = true; //must keep testing

						if ( keepTestingPosition )
						{
							//if it is outide the world border...
							if ( isCleaving && !cleavesOnlyAgainstActors )
								doWeWantToDieDueToCleavingTo = true;
							break;
						}

						bool wasAnyReasonForAdjustment = false;
						bool adjustRightIfNeeded;
						// The second argument asks for tile behaviors only in WithWorldNoOverlap
						// mode, unless the type opts out. adjustRightIfNeeded picks which axis the
						// slide below tries first.
						bool collidedAtAll = currentTile.CollidesWithLayersForEntityType(this.TypeData.CollisionProfile, this.nextCollisionType == CollisionType.WithWorldNoOverlap && ! this.TypeData.SkipsWithWorldFirstCollisionsWithTileBehaviors,
							xInt, yInt, this.GetEffectiveCollisionWithActorHalfWidth(), this.GetEffectiveCollisionWithActorHeight(), this, iCollisionType, myPlayerCollisionType, out adjustRightIfNeeded );
						if ( collidedAtAll )
						{
							wasAnyReasonForAdjustment = true;
							tileThatUltimatelyBlockedUs = currentTile;
							// During chunk generation, a tile hit in no-overlap placement ends the
							// whole move. The exhaustion branch further down then restores the old
							// position and may remove the entity.
							if ( this.nextCollisionType == CollisionType.WithWorldNoOverlap && ! this.CurrentChunk.HasFinishedBeingGenerated )
							{
								keepTestingPosition = true;
								endEntireMovementIterationThanksToPathExhaustion = true;
								doWeWantToDieDueToCleavingTo = true;
								break;
							}
						}
						if ( wasAnyReasonForAdjustment )
						{
							bool completelyBlocks = false;
							// The angled-layer check may return a y above the current one. For
							// example, yInt 300 with newInt 290 snaps to 290 and retests. An equal
							// value counts as no adjustment. When completelyBlocks is set and no
							// smaller y came back, no slide is tried for this tile.
							newInt = currentTile.CalculateCollisionYWithAngledCentralLayer(this.TypeData.CollisionProfile, xInt, yInt, myHalfWidthForCollisions, iCollisionType, myPlayerCollisionType, out completelyBlocks);
							if ( newInt >= 0 && newInt < yInt )
							{
								y = yInt = newInt;
								keepTestingPosition = true;
							}
							else if ( newInt >= 0 && newInt == yInt )
							{
								//nothing changed, which is not good
								wasAnyReasonForAdjustment = false;
							}
							else if ( ! completelyBlocks )
							{
								//if it is not a full block, then try to slide off of it
								ZenmevelRectangle intersection = bounds.GetIntersectionWith( currentTile.BoundsInWorldCoordinates );
								
								// When adjustRightIfNeeded is true, the entity slides vertically
								// out of the tile's overlap, against its direction of travel.
								if ( intersection.Height > 0 && intersection.Width > 0 && adjustRightIfNeeded ) 
								{
									//potentially change Y instead here
									int yCandidate;
									if ( positiveYDir )
									{
										// The slide never goes back past the start. For example,
										// old y 100, yInt 110 and an overlap height of 15 give 95,
										// which is clamped to 100.
										yCandidate = yInt - intersection.Height;
										if ( yCandidate < oldYInt ) //do not go back past where we came from
											yCandidate = oldYInt;
									}
									else
									{
										yCandidate = yInt + intersection.Height;
										if ( yCandidate > oldYInt ) //do not go back past where we came from
											yCandidate = oldYInt;
									}

									if ( yCandidate != yInt ) 
									{
										//actually move and recalc stuff before moving the other axis
										y = yInt = yCandidate;
										keepTestingPosition = true;

										// The rectangle and intersection are rebuilt so the next
										// slide only works on whatever overlap remains.
										bounds = this.TypeData.GetCollisionRectangle(xInt, yInt, this.CurrentScaleSim, this.CurrentHeightOnlyScaleSim, iCollisionType, CollisionFlavor.Regular);
										intersection = bounds.GetIntersectionWith( currentTile.BoundsInWorldCoordinates );
									}
								}
								
								//try to go off the width side of this tile
								if ( intersection.Width > 0 && intersection.Height > 0 && !adjustRightIfNeeded ) 
								{
									int xCandidate;
									if ( positiveXDir )
									{
										xCandidate = xInt - intersection.Width;
										if ( xCandidate < oldXInt ) //do not go back past where we came from
											xCandidate = oldXInt;
									}
									else
									{
										xCandidate = xInt + intersection.Width;
										if ( xCandidate > oldXInt ) //do not go back past where we came from
											xCandidate = oldXInt;
									}

									if ( xCandidate != xInt ) 
									{
										//actually move and recalc stuff before moving the other axis
										x = xInt = xCandidate;
										keepTestingPosition = true;

										bounds = this.TypeData.GetCollisionRectangle(xInt, yInt, this.CurrentScaleSim, this.CurrentHeightOnlyScaleSim, iCollisionType, CollisionFlavor.Regular);
										intersection = bounds.GetIntersectionWith( currentTile.BoundsInWorldCoordinates );
									}
								}
								
								//allow underneath smushing
								if ( intersection.Height > 0 && intersection.Width > 0 )
								{
									int yCandidate;
									if ( positiveYDir )
									{
										yCandidate = yInt - intersection.Height;
										if ( yCandidate < oldYInt ) //do not go back past where we came from
											yCandidate = oldYInt;
									}
									else
									{
										yCandidate = yInt + intersection.Height;
										if ( yCandidate > oldYInt ) //do not go back past where we came from
											yCandidate = oldYInt;
									}

									if ( yCandidate != yInt ) 
									{
										y = yInt = yCandidate;
										keepTestingPosition = true;
									}
								}
							}

							// A tile adjustment ends the scan of this pass. For a cleaving shot
							// that can hit the world, it also counts as hitting terrain and kills
							// the shot.
							if ( keepTestingPosition )
							{
								hasEdgeAdjustments = true;

								if ( isCleaving && !cleavesOnlyAgainstActors )
									doWeWantToDieDueToCleavingTo = true;

								break;
							}
						}
						
						if ( currentTile.GameEntitiesWithCollisionFootprintOnThisTile != null )
						{
							for ( int i = 0; i < currentTile.GameEntitiesWithCollisionFootprintOnThisTile.Count; i++ )
							{
								GameEntity entityStandingOnTile = currentTile.GameEntitiesWithCollisionFootprintOnThisTile[ i ];
								
								//each entity is only checked once per cycle
								if ( entityStandingOnTile.LastEntityToEntityCollisionCheckCycleNonSim == EntityToEntityCollisionCheckCycleNonSim )
									continue;
								entityStandingOnTile.LastEntityToEntityCollisionCheckCycleNonSim = EntityToEntityCollisionCheckCycleNonSim;
								
								// Entities this process may not collide against are ignored,
								// except while a chunk is being generated.
								if ( ! entityStandingOnTile.GetRoleOfThisProcessInSimulatingThisEntity().GetMayInitiateCollisionsByAnEntityAgainstThisEntity( 
									mayMyEntytiyRequestAbilityUse, entityStandingOnTile.TypeData.FinalType ) &&
									! MapGenerator.IsGeneratingChunk )
								{
									continue;
								}
								
								// The sentinel is reset before each call, so a y limit returned
								// for one entity is not carried over to the next.
								cleavingMonsterBonusLives = 100000000;
								if ( ! this.IsValidToCollideWithOtherEntity( entityStandingOnTile, ZenmevelPoint.Create( xInt, yInt ), true, this.nextCollisionType, iFlags, ref cleavingMonsterBonusLives ) )
									continue;
								
								// A y limit came back. It is taken, plus one, only if it lies
								// above yInt and the two entities overlap horizontally by half
								// widths. For example, a limit of 500 with yInt 520 snaps y to
								// 501. Otherwise the entity is skipped entirely.
								if ( cleavingMonsterBonusLives < 100000000 )
								{
									int otherHalfWidth = entityStandingOnTile.GetEffectiveCollisionWithActorHalfWidth();
									int ownHalfWidth = GetEffectiveCollisionWithActorHalfWidth();

									cleavingMonsterBonusLives ++;
									if ( (cleavingMonsterBonusLives < yInt
										&& (xInt + ownHalfWidth) > (entityStandingOnTile.CurrentLocation.X - otherHalfWidth)
										&& (xInt - ownHalfWidth) < (entityStandingOnTile.CurrentLocation.X + otherHalfWidth) ) )
									{
										y = yInt = cleavingMonsterBonusLives;
										cleavingMonsterBonusLives = 100000000;
										// A positive CurrentMovementRateY is zeroed together with
										// the snap; a negative one is kept.
										if ( this.ActorInstanceSubData != null )
										{
											if ( ActorInstanceSubData.CurrentMovementRateY > 0 )
												ActorInstanceSubData.CurrentMovementRateY = 0;
										}
										keepTestingPosition = true;
										adjustWithoutXChanging = false;
										bounds = this.TypeData.GetCollisionRectangle(xInt, yInt, this.CurrentScaleSim, this.CurrentHeightOnlyScaleSim, iCollisionType, CollisionFlavor.Regular);
									}
									else
										continue;
								}
								else
								{
									//now for the actual collision checks
									ZenmevelRectangle overlap = this.GetCollisionIntersectionWithEntity( iCollisionType, entityStandingOnTile );
									if ( overlap.Width > 0 && overlap.Height > 0 )
									{
										bool skipNextCleave = false;
										// An exploding or cleaving actor that touches a
										// destroyable entity records the hit. Unless the target is
										// a blocking floor, skipNextCleave lets the shot pass
										// through without being pushed.
										if ( ( willExplodeOnActorCollision || isCleaving ) && entityStandingOnTile.TypeData.CanBeDestroyed )
										{
											hasEdgeAdjustments = true;
											//explode after all collisions
											if ( ! workingEntitiesCollidedWith.Contains( entityStandingOnTile ) )
												workingEntitiesCollidedWith.Add ( entityStandingOnTile );

											// This target kills any cleaving shot, even one that
											// cleaves only against actors.
											if ( entityStandingOnTile.TypeData.CausesAnyCleavingShotsToDieOnCollision )
											{
												if ( isCleaving )
													doWeWantToDieDueToCleavingTo = true;
											}

											if ( entityStandingOnTile.TypeData.CollisionProfile.IsFloor && 
												!entityStandingOnTile.TypeData.DoesNotBlockCleavingShotsWhenHitDespiteBeingForeground &&
												( ! isPowerfulCleavingShot ||
													! entityStandingOnTile.TypeData.DoesNotBlockPowerfulCleavingShotsWhenHit ) )
											{
												if ( isCleaving && !cleavesOnlyAgainstActors )
													doWeWantToDieDueToCleavingTo = true;
											}
											else
												skipNextCleave = true;
										}
										
										if ( ! skipNextCleave )
										{
											// Push out horizontally by the overlap width, clamped
											// at the starting x, then rebuild the rectangle and
											// overlap so the vertical step only sees what remains.
											if ( positiveXDir )
											{
												newInt = xInt - overlap.Width;
												if ( newInt < oldXInt ) //do not go back past where we came from
													newInt = oldXInt;
											}
											else
											{
												newInt = xInt + overlap.Width;
												if ( newInt > oldXInt ) //do not go back past where we came from
													newInt = oldXInt;
											}

											if ( newInt != xInt )
											{
												x = xInt = newInt;
												keepTestingPosition = true;
												adjustWithoutXChanging = false;
												bounds = this.TypeData.GetCollisionRectangle(xInt, yInt, this.CurrentScaleSim, this.CurrentHeightOnlyScaleSim, iCollisionType, CollisionFlavor.Regular);
												overlap = this.GetCollisionIntersectionWithEntity( iCollisionType, entityStandingOnTile );
											}
										}
									}
									
									//if there's still a problem on Y, 
									//then see if Y help
									if ( overlap.Height > 0 && overlap.Width > 0 )
									{
										bool skipNextCleave = false;
										if ( ( willExplodeOnActorCollision || isCleaving ) && entityStandingOnTile.TypeData.CanBeDestroyed )
										{
											hasEdgeAdjustments = true;
											//explode after all collisions
											if ( ! workingEntitiesCollidedWith.Contains( entityStandingOnTile ) )
												workingEntitiesCollidedWith.Add ( entityStandingOnTile );

											if ( entityStandingOnTile.TypeData.CollisionProfile.IsFloor && 
												!entityStandingOnTile.TypeData.DoesNotBlockCleavingShotsWhenHitDespiteBeingForeground &&
												( ! isPowerfulCleavingShot ||
													! entityStandingOnTile.TypeData.DoesNotBlockPowerfulCleavingShotsWhenHit ) )
											{
												if ( isCleaving && !cleavesOnlyAgainstActors )
													doWeWantToDieDueToCleavingTo = true;
											}
											else
												skipNextCleave = true;
										}

										if ( ! skipNextCleave )
										{
											if ( positiveYDir )
											{
												// Moving in the positive y direction snaps to the
												// other entity's Top rather than subtracting the
												// overlap height. Both directions are clamped at the
												// starting y.
												newInt = entityStandingOnTile.GetCollisionRectangle(iCollisionType, CollisionFlavor.Regular ).Top;
												if ( newInt < oldYInt ) //do not go back past where we came from
													newInt = oldYInt;
											}
											else
											{
												newInt = yInt + overlap.Height;
												if ( newInt > oldYInt ) //do not go back past where we came from
													newInt = oldYInt;
											}
											
											if ( newInt != yInt )
											{
												y = yInt = newInt;
												keepTestingPosition = true;
												adjustWithoutXChanging = false;
											}
										}
									}
								}

								// Any push by this entity records it for melee after the move. It
								// also kills a cleaving shot, unless the entity lets this kind of
								// cleaving shot through.
								if ( keepTestingPosition )
								{
									hasEdgeAdjustments = true;
									//explode after all collisions
									if ( ! workingEntitiesCollidedWith.Contains( entityStandingOnTile ) )
										workingEntitiesCollidedWith.Add ( entityStandingOnTile );
									
									if ( isCleaving && !cleavesOnlyAgainstActors )
									{
										if ( entityStandingOnTile == null || 
											! entityStandingOnTile.TypeData.DoesNotBlockCleavingShotsWhenHitDespiteBeingForeground ||
											( ! isPowerfulCleavingShot ||
												! entityStandingOnTile.TypeData.DoesNotBlockPowerfulCleavingShotsWhenHit ) )
											doWeWantToDieDueToCleavingTo = true;
									}
									
									// Entities that explode on contact are recorded separately so
									// they can explode against this entity after the move.
									if ( entityStandingOnTile.TypeData.Category == GameEntityCategory.Actor && entityStandingOnTile.TypeData.ActorSubData.AbilityToApplyOnExplosion != null ) 
									{
										if ( ! workingExplosiveEntitiesCollidedWith.Contains( entityStandingOnTile ) )
											workingExplosiveEntitiesCollidedWith.Add ( entityStandingOnTile );
									}

									// In no-overlap mode, the first pushing entity ends the scan
									// of this tile.
									if ( iCollisionType == CollisionType.WithWorldNoOverlap )
										break;
								}
							}
						}
						if ( keepTestingPosition )
							break;
					}
					if ( keepTestingPosition )
						break;
				}
				// A random nudge is tried only when this pass adjusted against tiles or edges and
				// no entity push-out happened.
				if ( keepTestingPosition && adjustWithoutXChanging ) //can't do this if we're already adjusting like crazy
				{
					if ( iCollisionType == CollisionType.WithWorldNoOverlap )
					{
						if ( ! randomizedForThisAlready )
						{
							// The random source is seeded once per call from the position, so the
							// same starting position gives the same sequence of nudges.
							workingRandomForDirections.ReinitializeWithSeed( xInt + yInt );
							randomizedForThisAlready = true;
						}
						// A grounded actor is lifted by Next(20, 100) on its first two nudges
						// only. After that, nudges move nothing and just spend the budget.
						if ( this.TypeData.ActorSubData != null && ! this.GetEffectiveCanFly( false ) )
						{
							groundedNudgeCount ++;
							if ( groundedNudgeCount < 3 )
								y -= workingRandomForDirections.Next( 20, 100 );
						}
						else
						{
							// Other entities move on both axes about half the time, and on x alone
							// or y alone about a quarter of the time each.
							if ( workingRandomForDirections.NextBool() )
							{
								if ( workingRandomForDirections.NextBool() )
									x -= workingRandomForDirections.Next(20, 100);
								else
									x += workingRandomForDirections.Next(20, 100);
							
								
								if ( workingRandomForDirections.NextBool() )
									y -= workingRandomForDirections.Next(20, 100);
								else
									y += workingRandomForDirections.Next(20, 100);
							}
							else if ( workingRandomForDirections.NextBool() )
							{
								if ( workingRandomForDirections.NextBool() )
									x -= workingRandomForDirections.Next(20, 100);
								else
									x += workingRandomForDirections.Next(20, 100);
							}
							else
							{
								if ( workingRandomForDirections.NextBool() )
									y -= workingRandomForDirections.Next(20, 100);
								else
									y += workingRandomForDirections.Next(20, 100);
							}
						}
						
						
						// A nudge that leaves the allowed area is reflected back inside at three
						// times the overshoot. For example, X = 0 and x = -10 give 30, and Right =
						// 1000 with x = 1010 gives 970.
						if ( x < worldRectangle.X )
							x = worldRectangle.X + (worldRectangle.X - x) + (worldRectangle.X - x) + (worldRectangle.X - x);
						if ( y < worldRectangle.Y )
							y = worldRectangle.Y + (worldRectangle.Y - y) + (worldRectangle.Y - y) + (worldRectangle.Y - y);
						if ( x > worldRectangle.Right )
							x = worldRectangle.Right - (x - worldRectangle.Right) - (x - worldRectangle.Right) - (x - worldRectangle.Right);
						if ( y > worldRectangle.Bottom )
							y = worldRectangle.Bottom - (y - worldRectangle.Bottom) - (y - worldRectangle.Bottom) - (y - worldRectangle.Bottom);

						allowedPositionRechecks --;
						if ( allowedPositionRechecks <= 0 )
						{
							endEntireMovementIterationThanksToPathExhaustion = true;
							break;
						}
					}
					else
					{
						// Outside no-overlap mode, a blocked pass spends the budget unless the
						// entity is an exploding or cleaving shot that has already hit an entity.
						// Those passes are still limited by positionChecksUsed.
						if ( (! willExplodeOnActorCollision || (explodesOnlyAgainstActors && workingEntitiesCollidedWith.Count == 0 ) ) &&
							( ! isCleaving || (cleavesOnlyAgainstActors && workingEntitiesCollidedWith.Count == 0 ) ) )
						{
							allowedPositionRechecks --;
							if ( allowedPositionRechecks <= 0 )
							{
								endEntireMovementIterationThanksToPathExhaustion = true;
								break;
							}
						}
					}
				}
			}
		}
		
		//if something actually changed
		if ( this.CurrentChunk.HasRunFirstCycleSinceLoadingLocal == false && this.CurrentChunk.HasFinishedBeingGenerated && 
			(this.CurrentLocationF.X != x || this.CurrentLocationF.Y != y) )
		{
			Game.Instance.CenterOnDirectlyControlledEntity();
		}
		
		// Types that collisions cannot move keep their location. The end of the method still
		// rewrites oldX and oldY from that location.
		if ( ! this.TypeData.CannotBeMovedAsResultOfCollision )
		{
			// An exhausted move with no qualifying shot hits is reverted to the old position. A
			// no-overlap entity that cannot be an NPC is also removed.
			if ( endEntireMovementIterationThanksToPathExhaustion && (! willExplodeOnActorCollision || (explodesOnlyAgainstActors && workingEntitiesCollidedWith.Count == 0 ))
				&& ( ! isCleaving || (cleavesOnlyAgainstActors && workingEntitiesCollidedWith.Count == 0 )) )
			{
				this.ActuallySetLocation( oldX, oldY );
				if ( iCollisionType == CollisionType.WithWorldNoOverlap && ( this.TypeData.ActorSubData == null || !this.TypeData.ActorSubData.GetCanBeNPC(true, false, false) ) )
					this.DoNotDirectlyCall_SetToBeRemovedNow( true );
			}
			else
			{
				// For actors, the X fields are overwritten with this move, while the Y fields
				// below are added to. The adjusted value divides by GameDeltaTime; for example, 4
				// pixels with a delta of 0.02 gives 200.
				if ( this.CurrentLocationF.X != x )
				{
					if ( this.TypeData.Category == GameEntityCategory.Actor ) 
					{
						this.ActorInstanceSubData.LastMovedXUnadjusted = x - this.CurrentLocationF.X;
						this.ActorInstanceSubData.LastMovedXAdjusted = ( x - this.CurrentLocationF.X ) / Game.Instance.GameDeltaTime;
					}
					this.ActuallySetLocationX( x );
				}
				
				if ( this.CurrentLocationF.Y != y )
				{
					if ( this.TypeData.Category == GameEntityCategory.Actor ) 
					{
						this.ActorInstanceSubData.LastMovedYUnadjusted += y - this.CurrentLocationF.Y;
						this.ActorInstanceSubData.LastMovedYAdjusted += ( y - this.CurrentLocationF.Y ) / Game.Instance.GameDeltaTime;
					}
					this.ActuallySetLocationY( y );
				}
			}
		}
		
		// Collision effects run only if the move touched an edge, tile or entity. Melee is tried
		// in both directions for each entity hit.
		if ( hasEdgeAdjustments )
		{
			if ( workingEntitiesCollidedWith.Count > 0 )
			{
				for ( int i = 0; i < workingEntitiesCollidedWith.Count; i++ )
				{
					TryToMeleeOtherEntityAllInOneStep( workingEntitiesCollidedWith[i] );
					workingEntitiesCollidedWith[i].TryToMeleeOtherEntityAllInOneStep( this );
				}
			}
			// When no entity was hit, the explosion ability is queued with a null target instead,
			// as an explosion against the ground.
			if ( ( willExplodeOnActorCollision && ( ! explodesOnlyAgainstActors || workingEntitiesCollidedWith.Count > 0 ) ) && this.TypeData.ActorSubData.AbilityToApplyOnExplosion != null )
			{
				if ( this.GetRoleOfThisProcessInSimulatingThisEntity().GetMayRequestAbilityUsesForThisEntity() )
				{
					for ( int i = 0; i < workingEntitiesCollidedWith.Count; i++ )
						TryToExplodeAgainstOtherEntity( workingEntitiesCollidedWith[i] );
					if ( workingEntitiesCollidedWith.Count == 0 )
					{
						//explode against ground
						this.CurrentChunk.QueueAbilityUse( QueuedAbilityUse.Create( this, null, this.TypeData.ActorSubData.AbilityToApplyOnExplosion ) );
					}
				}
			}
			if ( isCleaving && this.TypeData.ActorSubData.AbilityToApplyOnCleave != null )
			{
				if ( this.GetRoleOfThisProcessInSimulatingThisEntity().GetMayRequestAbilityUsesForThisEntity() )
				{
					// After cleaving, each target movement delta is moved toward zero by
					// MovementDegradationOnCleave, and an overshoot past zero is halved. For
					// example, -10 with 4 becomes -6, while -3 with 4 becomes 1 and then halves.
					for ( int i = 0; i < workingEntitiesCollidedWith.Count; i++ )
						TryToCleaveOtherEntityAllInOneStep( workingEntitiesCollidedWith[i] );
					
					//move slower after hits if they slow down on cleave
					if ( this.ActorInstanceSubData != null && this.TypeData.ActorSubData != null && 
						this.TypeData.ActorSubData.MovementDegradationOnCleave != 0 )
					{
						if ( this.ActorInstanceSubData.TargetMovementDeltaX < 0 )
						{
							this.ActorInstanceSubData.TargetMovementDeltaX += this.TypeData.ActorSubData.MovementDegradationOnCleave;
							if ( this.ActorInstanceSubData.TargetMovementDeltaX > 0 )
								this.ActorInstanceSubData.TargetMovementDeltaX /= 2;
						}
						else if ( this.ActorInstanceSubData.TargetMovementDeltaX > 0 )
						{
							this.ActorInstanceSubData.TargetMovementDeltaX -= this.TypeData.ActorSubData.MovementDegradationOnCleave;
							if ( this.ActorInstanceSubData.TargetMovementDeltaX < 0 )
								this.ActorInstanceSubData.TargetMovementDeltaX /= 2;
						}

						if ( this.ActorInstanceSubData.TargetMovementDeltaY < 0 )
						{
							this.ActorInstanceSubData.TargetMovementDeltaY += this.TypeData.ActorSubData.MovementDegradationOnCleave;
							if ( this.ActorInstanceSubData.TargetMovementDeltaY > 0 )
								this.ActorInstanceSubData.TargetMovementDeltaY /= 2;
						}
						else if ( this.ActorInstanceSubData.TargetMovementDeltaY > 0 )
						{
							this.ActorInstanceSubData.TargetMovementDeltaY -= this.TypeData.ActorSubData.MovementDegradationOnCleave;
							if ( this.ActorInstanceSubData.TargetMovementDeltaY < 0 )
								this.ActorInstanceSubData.TargetMovementDeltaY /= 2;
						}
					}
				}
			}
			// Contact-explosive entities that pushed this one explode against it, provided this
			// process may request ability uses for this entity.
			if ( workingExplosiveEntitiesCollidedWith.Count > 0 )
			{
				if ( this.GetRoleOfThisProcessInSimulatingThisEntity().GetMayRequestAbilityUsesForThisEntity() )
				{
					for ( int i = 0; i < workingExplosiveEntitiesCollidedWith.Count; i++ )
						workingExplosiveEntitiesCollidedWith[i].TryToExplodeAgainstOtherEntity( this );
				}
			}
		}
		
		if ( isCleaving && ! cleavesOnlyAgainstActors )
		{
			// A cleaving shot that can hit the world dies when its move is exhausted.
			if ( endEntireMovementIterationThanksToPathExhaustion )
				doWeWantToDieDueToCleavingTo = true;
		}
		if ( doWeWantToDieDueToCleavingTo )
		{
			//if at least we are like a bullet
			if ( iCollisionType == CollisionType.WithWorldNoOverlap || this.TypeData.ActorSubData == null )
			{
				this.DoNotDirectlyCall_SetToBeRemovedNow( true );
			}
			else
			{
				if ( this.GetRoleOfThisProcessInSimulatingThisEntity().GetMayRequestAbilityUsesForThisEntity() )
				{
					if ( ! DoNotSetDirectly_ToBeRemovedNow && ! ToBeRemovedAfterShrinks &&
						! Game.Instance.GetAreThereAnyPendingAbilityUsesForEntity( this, AbilityType.SelfDestructNonImmediately ) )
						this.CurrentChunk.QueueAbilityUse( QueuedAbilityUse.Create( this.PrimaryKeyID, Ability.Create( AbilityType.SelfDestructNonImmediately ) ) );
					
					//move slower after hits if they slow down on cleave
					if ( this.ActorInstanceSubData != null && this.TypeData.ActorSubData != null && 
						this.TypeData.ActorSubData.MovementDegradationOnCleave != 0 && isCleaving )
					{
						if ( this.ActorInstanceSubData.TargetMovementDeltaX < 0 )
						{
							this.ActorInstanceSubData.TargetMovementDeltaX += this.TypeData.ActorSubData.MovementDegradationOnCleave;
							if ( this.ActorInstanceSubData.TargetMovementDeltaX > 0 )
								this.ActorInstanceSubData.TargetMovementDeltaX /= 2;
						}
						else if ( this.ActorInstanceSubData.TargetMovementDeltaX > 0 )
						{
							this.ActorInstanceSubData.TargetMovementDeltaX -= this.TypeData.ActorSubData.MovementDegradationOnCleave;
							if ( this.ActorInstanceSubData.TargetMovementDeltaX < 0 )
								this.ActorInstanceSubData.TargetMovementDeltaX /= 2;
						}

						if ( this.ActorInstanceSubData.TargetMovementDeltaY < 0 )
						{
							this.ActorInstanceSubData.TargetMovementDeltaY += this.TypeData.ActorSubData.MovementDegradationOnCleave;
							if ( this.ActorInstanceSubData.TargetMovementDeltaY > 0 )
								this.ActorInstanceSubData.TargetMovementDeltaY /= 2;
						}
						else if ( this.ActorInstanceSubData.TargetMovementDeltaY > 0 )
						{
							this.ActorInstanceSubData.TargetMovementDeltaY -= this.TypeData.ActorSubData.MovementDegradationOnCleave;
							if ( this.ActorInstanceSubData.TargetMovementDeltaY < 0 )
								this.ActorInstanceSubData.TargetMovementDeltaY /= 2;
						}
					}
				}
			}
		}
		
		// Runs after every move that reaches this point, including reverted and skipped ones.
		RefreshSpatialPartitioning();
		
		// Publishes the settled position to the caller and resets the mode. A later call therefore
		// skips collisions unless nextCollisionType is set again.
		oldX = CurrentLocationF.X;
		oldY = CurrentLocationF.Y;
		nextCollisionType = CollisionType.SkipCollision;

		workingEntitiesCollidedWith.Clear();
		workingExplosiveEntitiesCollidedWith.Clear();
	}

	private AttackStance GetAttackStance()
	{
		// The stance comes from the type's collision profile, so every entity of a type shares it.
		return this.TypeData.CollisionProfile.AttackStance;
	}

	public bool GetIsHostileTo( GameEntity OtherEntity )
	{
		// Compares this entity's stance against the other entity's stance. The result is not
		// symmetric: HatesEveryone toward IAmOnThePlayerTeam is hostile, but the reverse is not.
		return GetIsHostileTo( OtherEntity.GetAttackStance() );
	}

	public bool GetIsHostileTo( AttackStance OtherStance )
	{
		// None and LovesEveryone are hostile to nothing. HatesEveryone is hostile to any stance
		// other than None, HatesEveryone and LovesEveryone. The two teams are hostile only to each
		// other. Any other stance falls through to false.
		switch ( GetAttackStance() )
		{
			case AttackStance.None: 
			case AttackStance.LovesEveryone: 
				return false;
			
			case AttackStance.HatesEveryone:
				switch ( OtherStance )
				{
					case AttackStance.None: 
					case AttackStance.HatesEveryone:
					case AttackStance.LovesEveryone: 
						return false;

					default:
						return true;
				}
				break;
			
			case AttackStance.IAmOnTheMonsterTeam:
				switch ( OtherStance )
				{
					case AttackStance.None: 
					case AttackStance.LovesEveryone: 
						return false;

					//friendly
					case AttackStance.IAmOnTheMonsterTeam: 
						return false;
					case AttackStance.IAmOnThePlayerTeam:
						return true;

					default:
						return false;
				}
				break;
			
			case AttackStance.IAmOnThePlayerTeam:
				switch ( OtherStance )
				{
					case AttackStance.None: 
					case AttackStance.LovesEveryone: 
						return false;

					case AttackStance.IAmOnTheMonsterTeam:
						return true;

					//friendly
					case AttackStance.IAmOnThePlayerTeam: 
						return false;

					default:
						return false;
				}
		}
		return false;
	}

	public bool CalculateIsThisAPlayerControlledEntity()
	{
		// Linear scan over all player accounts. It matches by PrimaryKeyID rather than by
		// reference, and accounts with no controlled entity are skipped.
		for ( int i = 0; i < World.Instance.AllPlayerAccounts.Count; i++ )
		{
			PlayerAccount Account = World.Instance.AllPlayerAccounts[i];
			if ( Account.CurrentlyControlledEntity != null && Account.CurrentlyControlledEntity.PrimaryKeyID == this.PrimaryKeyID )
				return true;
		}
		return false;
	}

	public PlayerAccount GetAssociatedPlayerAccount()
	{
		// Same scan as above, returning the first matching account or null when none controls this
		// entity.
		for ( int i = 0; i < World.Instance.AllPlayerAccounts.Count; i++ )
		{
			PlayerAccount Account = World.Instance.AllPlayerAccounts[i];
			if ( Account.CurrentlyControlledEntity != null && Account.CurrentlyControlledEntity.PrimaryKeyID == this.PrimaryKeyID )
				return Account;
		}
		return null;
	}

	public ActorFacingDirection GetFacing()
	{
		// Entities without actor instance data report ActorFacingDirection.Length instead of a
		// facing.
		if ( this.ActorInstanceSubData == null )
			return ActorFacingDirection.Length;
		return this.ActorInstanceSubData.Facing;
	}

	public bool CalculateIsThisFallingFromAboveTile( ZenmevelPoint ProposedLocation, int OtherY )
	{
		// Forwards the point's X and Y to the coordinate overload.
		return CalculateIsThisFallingFromAboveTile( ProposedLocation.X, ProposedLocation.Y, OtherY );
	}
}

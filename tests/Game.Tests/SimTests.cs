/*
 * Tests movement, collision and ability use directly on the simulation objects, without menus or
 * the frame loop. MakeChunk runs the start-up data setup and creates an empty chunk. Spawn and
 * SpawnPlayer place entities in the chunk, and UseIn builds an ability use tied to it. xUnit
 * creates a new instance for each test and calls Dispose afterwards, which removes that test's
 * chunk from the world.
 */
using Xunit;
using Zenmevel.HotM.ExternalVis;

namespace Tests;

public class SimTests : IDisposable
{
	/// <summary>
	/// This is static so it outlives each per-test instance. Every chunk, and its region, gets an
	/// ID not used before in the process.
	/// </summary>
	private static int nextChunkID = 900;
	/// <summary>
	/// This is set by MakeChunk so that Dispose knows which chunk to drop. It stays null for a test
	/// that makes no chunk.
	/// </summary>
	private Chunk chunkMade;

	private static global::Game TheGame
	{
		get { return global::Game.Instance; }
	}

	/// <summary>
	/// What the start does before any chunk is made (Game.GameForm_Load's order), then an empty chunk.
	/// </summary>
	private Chunk MakeChunk(int WidthInTiles, int HeightInTiles)
	{
		TheGame.LoadFirstCriticalData();
		TheGame.InitializeGUIIfNotInitialized();
		TheGame.SetProcessMode(ProcessMode.SinglePlayer);
		MusicTypeData.Initialize();
		RegionTypeData.Initialize();
		WorldMapTileTypeData.Initialize();
		AbilityTypeData.Initialize();
		OngoingConditionTypeData.Initialize();
		TileLayerTypeData.Initialize();
		GameEntityTypeData.Initialize();
		DungeonNodeTypeData.Initialize();
		MageClassTypeData.Initialize();
		PerkTypeData.Initialize();
		// The region uses the same ID as the chunk that is about to be created in it.
		Region region = Region.CreateBrandNew(WorldMapTileType.Grassland, nextChunkID, 7);
		chunkMade = Chunk.CreateBrandNew(nextChunkID++, WidthInTiles, HeightInTiles, null, region, false);
		return chunkMade;
	}

	/// <summary>
	/// The chunk leaves the world's memory, so later frames of other tests don't simulate it.
	/// </summary>
	public void Dispose()
	{
		if (chunkMade != null)
			World.Instance.DumpChunkFromMemory(chunkMade, true);
	}

	private static GameEntity Spawn(Chunk Chunk, GameEntityType Type, int X, int Y)
	{
		// The primary key comes from the world's next ID for the type. Scale is 1 and the creation
		// collision test is skipped.
		return GameEntity.CreateNew(World.Instance.GetNextGameEntityPrimaryKeyID(Type), Type, ZenmevelPoint.Create(X, Y), 1f, null, Chunk, CreationCollision.SkipBecauseAlreadyTested, -1);
	}

	private static GameEntity SpawnPlayer(Chunk Chunk, int X, int Y)
	{
		GameEntity player = Spawn(Chunk, GameEntityType.Player1, X, Y);
		player.PlayerCharacterInstanceSubData = new GameEntityInstancePlayerCharacterSubData();
		// The new account controls the spawned entity and becomes the game's local player account.
		PlayerAccount account = PlayerAccount.CreateBrandNew(-1, "Sim");
		account.SetCurrentlyControlledEntity(player);
		TheGame.SetLocalPlayerAccount(account);
		return player;
	}

	private static QueuedAbilityUse UseIn(Chunk Chunk, GameEntity User, GameEntity Target, AbilityType Type)
	{
		QueuedAbilityUse use = QueuedAbilityUse.Create(User, Target, Ability.Create(Type));
		// The use records the chunk and region it runs in, taken from the chunk.
		use.ExecutionContextChunkID = Chunk.ChunkPrimaryKeyID;
		use.ExecutionContextRegionID = Chunk.RegionPrimaryKeyID;
		return use;
	}

	private static GameEntityType FindMonsterType()
	{
		// This returns the first type in the lookup from index 1 that is destructible, an actor of
		// at least Minor monster scale, and not a boss. It returns None if no type qualifies.
		for (int i = 1; i < GameEntityTypeData.Lookup.Length; i++)
		{
			GameEntityTypeData data = GameEntityTypeData.Lookup[i];
			if (data != null && data.ActorSubData != null && data.CanBeDestroyed && data.ActorSubData.MonsterScale >= MonsterScale.Minor
				&& data.CollisionProfile.BossType == BossType.None)
				return (GameEntityType)i;
		}
		return GameEntityType.None;
	}

	[Fact]
	public void PlayerMovesThroughOpenTilesAndIsStoppedByASolidTile()
	{
		Chunk chunk = MakeChunk(20, 10);
		GameEntity player = SpawnPlayer(chunk, 5 * 64, 8 * 64);
		int startX = player.CurrentLocation.X;

		// The first 64 px step shows open tiles let the player through.
		player.AddToCurrentLocation(64, 0, CollisionType.WithActor, MovementType.ActorMovement);
		Assert.True(player.CurrentLocation.X > startX);

		for (int row = 0; row < 10; row++)
			chunk.GetTileAtTileCoordinate(9, row).SetLayerTileType(TileLayerType.GrasslandGround);
		for (int i = 0; i < 10; i++)
			player.AddToCurrentLocation(64, 0, CollisionType.WithActor, MovementType.ActorMovement);

		// Ten more 64 px steps would take X from beyond 320 to beyond 960. Staying below 9 * 64 =
		// 576 shows the wall stopped the player.
		Assert.True(player.CurrentLocation.X < 9 * 64);
	}

	[Fact]
	public void APlayerWalkingIntoAMonsterIsStoppedByIt()
	{
		Chunk chunk = MakeChunk(20, 10);
		GameEntity player = SpawnPlayer(chunk, 5 * 64, 8 * 64);
		GameEntity monster = Spawn(chunk, GameEntityType.HenchmanFanzara, 9 * 64, 8 * 64);
		monster.ProcessSimStep();

		for (int i = 0; i < 10; i++)
			player.AddToCurrentLocation(64, 0, CollisionType.WithActor, MovementType.ActorMovement);

		Assert.True(player.CurrentLocation.X < monster.CurrentLocation.X);
	}

	[Fact]
	public void MeleeHitOnAnOverlappingMonsterLowersItsHealthAndAtZeroRemovesIt()
	{
		Chunk chunk = MakeChunk(20, 10);
		GameEntity player = SpawnPlayer(chunk, 5 * 64, 8 * 64);
		// The monster is 16 px from the player, so the two overlap for the melee hit.
		GameEntity monster = Spawn(chunk, FindMonsterType(), 5 * 64 + 16, 8 * 64);
		monster.ProcessSimStep();
		float before = monster.CurrentStamina;

		// The queue finds the chunk of a use only while a game is running.
		TheGame.SetRunStatus(RunStatus.Running);
		try
		{
			QueuedAbilityUse hit = UseIn(chunk, player, monster, AbilityType.MonsterMeleeHitBasic);
			Assert.True(hit.TryExecute());
			Assert.Equal(AbilityUseResultType.Success, hit.Result.ResultType);
			Assert.True(monster.CurrentStamina < before);

			// This leaves 0.001 stamina, so the next basic hit brings the monster to zero or
			// below.
			monster.AddToStamina(-(monster.CurrentStamina - 0.001f), StaminaChangeType.NormalEnemyAtack);
			UseIn(chunk, player, monster, AbilityType.MonsterMeleeHitBasic).TryExecute();
		}
		finally
		{
			// The game is returned to GameStart even if a check fails, so later tests don't find
			// it running.
			TheGame.SetRunStatus(RunStatus.GameStart);
		}

		Assert.True(monster.CurrentStamina <= 0);
		// Either flag is accepted: the monster is removed after shrinking or straight away.
		Assert.True(monster.ToBeRemovedAfterShrinks || monster.DoNotSetDirectly_ToBeRemovedNow);
	}

	[Fact]
	public void ShotWithoutEnoughAmmoOrOnCooldownIsRefusedAndChangesNothing()
	{
		Chunk chunk = MakeChunk(20, 10);
		GameEntity player = SpawnPlayer(chunk, 5 * 64, 8 * 64);
		// This gives the player character data, so ammo can be set on it.
		player.CharacterInstanceSubData = new GameEntityInstanceCharacterSubData();
		// The queue is emptied first, so the queue checks below reflect only this test's uses.
		TheGame.CancelAllQueuedAbilityUses();
		// A shot that costs two ammo and has a one-second cooldown.
		AbilityTypeData shotData = new AbilityTypeData(AbilityType.EmberShot);
		shotData.AmmoRequired = 2;
		shotData.Cooldowns = new AbilityTypeCooldownEntry[] { AbilityTypeCooldownEntry.Create(CooldownType.AbilityBarSpell, 1f) };
		Ability shot = Ability.Create(shotData);

		// With one ammo fewer than the two the shot needs, it is refused, no ammo is taken, and
		// nothing is queued.
		player.CharacterInstanceSubData.CurrentAmmo = shot.TypeData.AmmoRequired - 1;
		Assert.False(player.TryToUseAbility(shot, null));
		Assert.Equal(shot.TypeData.AmmoRequired - 1, player.CharacterInstanceSubData.CurrentAmmo);
		Assert.False(TheGame.GetHasQueuedAbilityUses());

		player.CharacterInstanceSubData.CurrentAmmo = shot.TypeData.AmmoRequired;
		// With enough ammo, only the one-second cooldown now blocks the shot.
		player.StartCooldownFor(shot, 1f);
		Assert.False(player.TryToUseAbility(shot, null));
		Assert.False(TheGame.GetHasQueuedAbilityUses());

		player.ActorInstanceSubData.Cooldowns.Clear();
		Assert.True(player.TryToUseAbility(shot, null));
		Assert.True(TheGame.GetHasQueuedAbilityUses());
		// Leaves the queue empty for later tests.
		TheGame.CancelAllQueuedAbilityUses();
	}
}

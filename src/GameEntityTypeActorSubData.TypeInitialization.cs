using System.Collections.Generic;
using UnityEngine;

public partial class GameEntityTypeActorSubData
{
    /// <summary>
    /// Fills in one actor type, the counterpart of GameEntityTypeStaticObjectSubData.InitializeType:
    /// collision and team, boss tier, multiplayer model, movement, and an image set (one image,
    /// named after the type, for every stance). Types that no group below names keep the plain
    /// defaults of the fields.
    /// </summary>
    public void InitializeType( GameEntityTypeData TypeData )
    {
        this.ImageSet = new ActorImageSet( TypeData.Type );
        CollisionProfile profile = TypeData.CollisionProfile;
        profile.IsEntityForCollisions = true;
        string imageFolder = "Objects/";

        switch ( TypeData.Type )
        {
            // The player's character before and after a character is picked. Player1 is also the
            // character type that new worlds roll their starting crew and picks from, in every
            // time period (LimitedToTimePeriod stays None).
            case GameEntityType.Player1:
            case GameEntityType.PlayerJustCreatedAccountIntermediateState:
                imageFolder = "Characters/";
                profile.IsCharacterForCollisions = true;
                profile.IsCharacterOrMonsterForCollisions = true;
                profile.IgnoresAllTopSolidConstraints = true;
                profile.SetBothStancesFromAttackStance( AttackStance.IAmOnThePlayerTeam );
                this.IsStandardSizeHuman = true;
                this.CanBeTargetedByMonsters = true;
                this.SetStandardJumpOptions( true );
                // Walks at 600 a second, reached in a fifth of a second and lost in less.
                this.MaximumMovementRate = 600f;
                this.MovementAcceleration = 3000f;
                this.MovementDeceleration = 4000f;
                this.MultiplayerModelType = EntityMultiplayerModelType.MustBeSpawnedOnServerSimmedOnEachClient;
                if ( TypeData.Type == GameEntityType.Player1 )
                {
                    // Monsters, lava and the cold can hurt and kill a character.
                    TypeData.CanBeDestroyed = true;
                    this.CanBeNPCAndPlayerCharacter = true;
                    AllNPCTypesRegardlessOfTimePeriod.Add( TypeData.Type );
                    for ( int i = (int)TimePeriod.None + 1; i < (int)TimePeriod.Length; i++ )
                    {
                        if ( AllNPCTypesByTimePeriod[i] == null ) AllNPCTypesByTimePeriod[i] = new List<GameEntityType>();
                        if ( RescuableNPCTypesByTimePeriod[i] == null ) RescuableNPCTypesByTimePeriod[i] = new List<GameEntityType>();
                        AllNPCTypesByTimePeriod[i].Add( TypeData.Type );
                        if ( this.CanBeChosenForNPCRescueIfNPC )
                            RescuableNPCTypesByTimePeriod[i].Add( TypeData.Type );
                    }
                }
                break;

            // The overlord's henchmen and their monster forms.
            case GameEntityType.HenchmanElder:
            case GameEntityType.HenchmanLilith:
            case GameEntityType.HenchmanWordrak:
            case GameEntityType.HenchmanFanzara:
            case GameEntityType.HenchmanVorgga:
            case GameEntityType.MonsterElder:
            case GameEntityType.MonsterBossLilith:
            case GameEntityType.MonsterBossFanzara:
            case GameEntityType.MonsterBossWordrak:
            case GameEntityType.MonsterBossVorgga:
                imageFolder = "Monsters/";
                profile.IsCharacterOrMonsterForCollisions = true;
                profile.SetBothStancesFromAttackStance( AttackStance.IAmOnTheMonsterTeam );
                profile.BossType = BossType.Henchman;
                profile.MonsterCollisionScale = MonsterCollisionScale.Large;
                this.MonsterScale = MonsterScale.Large;
                TypeData.CanBeDestroyed = true;
                this.SetStandardJumpOptions( false );
                this.MultiplayerModelType = EntityMultiplayerModelType.MustBeSpawnedOnServerAIOnServerCollidedOnEachClientAndOnServer;
                break;

            // The monster that regions seed on their enemy tiles (the chunk's population code
            // names it, and swaps it for a smaller one underground): a large walking melee monster
            // on the monster team that can be killed.
            case GameEntityType.Sphinx:
                imageFolder = "Monsters/";
                profile.IsCharacterOrMonsterForCollisions = true;
                profile.MonsterCollisionScale = MonsterCollisionScale.Large;
                profile.SetBothStancesFromAttackStance( AttackStance.IAmOnTheMonsterTeam );
                this.MonsterScale = MonsterScale.Large;
                TypeData.CanBeDestroyed = true;
                this.SetStandardJumpOptions( false );
                // Half the player's walking speed, so a player can outrun it.
                this.MaximumMovementRate = 300f;
                this.MovementAcceleration = 1500f;
                this.MovementDeceleration = 2000f;
                // Chases a player that comes within ten tiles and hits it on contact.
                this.AddBehaviorPattern( BehaviorPattern.CreateMelee( MonsterAIType.Pursuing, AbilityType.MonsterMeleeHitBasic, 1f ).SetPursuitRange( 640, 960 ) ).FinishSetup( TypeData );
                this.MultiplayerModelType = EntityMultiplayerModelType.MustBeSpawnedOnServerAIOnServerCollidedOnEachClientAndOnServer;
                break;

            // The overlord: invincible when met at the game's start, with a health bar in the final
            // fights.
            case GameEntityType.OverlordDemonaicaGameIntroPassive:
            case GameEntityType.OverlordDemonaicaFirstFinalFight:
            case GameEntityType.OverlordDemonaicaSecondFinalFight:
            case GameEntityType.OverlordDemonaicaThirdFinalFight:
            case GameEntityType.MonsterBossOverlord:
                imageFolder = "Monsters/";
                profile.IsCharacterOrMonsterForCollisions = true;
                profile.SetBothStancesFromAttackStance( AttackStance.IAmOnTheMonsterTeam );
                profile.BossType = TypeData.Type == GameEntityType.OverlordDemonaicaGameIntroPassive ? BossType.OverlordInvincible : BossType.OverlordWithHealthBar;
                profile.MonsterCollisionScale = MonsterCollisionScale.Large;
                this.MonsterScale = MonsterScale.Large;
                TypeData.CanBeDestroyed = profile.BossType == BossType.OverlordWithHealthBar;
                this.SetStandardJumpOptions( false );
                this.MultiplayerModelType = EntityMultiplayerModelType.MustBeSpawnedOnServerAIOnServerCollidedOnEachClientAndOnServer;
                break;

            // Things that drop and are picked up.
            case GameEntityType.MinorHealingAttractiveDrop:
            case GameEntityType.MinorAttractiveAmmoDrop:
            case GameEntityType.MercenaryCoin:
            case GameEntityType.PerkToken:
            case GameEntityType.DemonaicaRemains:
            case GameEntityType.OblivionCrystalMass:
                imageFolder = "Items/";
                profile.SetBothStancesFromAttackStance( AttackStance.Neutral );
                this.MultiplayerModelType = EntityMultiplayerModelType.MustBeSpawnedOnServerSimmedOnEachClient;
                break;

            // A generator of the spot where enemy resistance members hide: a mark in the chunk,
            // not a body, so nothing bumps into it.
            case GameEntityType.EnemyResistanceHideSpotGeneratorOneTime:
                profile.SetBothStancesFromAttackStance( AttackStance.Neutral );
                profile.IsImmuneToAllCollisions = true;
                this.MultiplayerModelType = EntityMultiplayerModelType.MustBeSpawnedOnServerSimmedOnEachClient;
                break;

            // Signposts and tombstones hold a message to read, and characters walk past them. Interact
            // at the armory's two opens the mage class or the perk choice.
            case GameEntityType.ArmorySignpostMageClass:
            case GameEntityType.ArmorySignpostPerks:
            case GameEntityType.MessageSignpost:
            case GameEntityType.MessageTombstone:
                profile.SetBothStancesFromAttackStance( AttackStance.Neutral );
                profile.IsImmuneToCharactersForCollisions = true;
                if ( TypeData.Type == GameEntityType.ArmorySignpostMageClass )
                    TypeData.PlayerInteractionInterfaceType = PlayerInteractionInterfaceType.MageClassSelection;
                else if ( TypeData.Type == GameEntityType.ArmorySignpostPerks )
                    TypeData.PlayerInteractionInterfaceType = PlayerInteractionInterfaceType.PerkSelection;
                this.MultiplayerModelType = EntityMultiplayerModelType.MustBeSpawnedOnServerSimmedOnEachClient;
                break;

            // Traps, stairs, the command flare and the other placed actors.
            default:
                profile.SetBothStancesFromAttackStance( AttackStance.Neutral );
                this.MultiplayerModelType = EntityMultiplayerModelType.MustBeSpawnedOnServerSimmedOnEachClient;
                break;
        }

        // Art is not required: a missing file loads as a blank placeholder.
        int mainImageSize = 128;
        GameImage mainImage = Game.Instance.LoadImage( imageFolder + TypeData.TypeAsString, mainImageSize, CompressionType.None, TextureWrapMode.Clamp );
        this.ImageSet.SetSingleImageToUseForEverything( mainImage );
        // Text interjections show the bosses' first portrait; a type with none set uses its image.
        if ( this.PortraitImages == null )
            this.PortraitImages = new GameImage[] { mainImage };

        // Sized from the image as static objects are, unless the external configuration sets it.
        if ( TypeData.BaseCollisionWithActorHalfWidth == 0 && TypeData.BaseCollisionWithActorHeight == 0 )
        {
            TypeData.BaseCollisionWithActorHalfWidth = mainImageSize / 2;
            TypeData.BaseCollisionWithActorHeight = TypeData.BaseCollisionWithActorHalfWidth;
        }
    }
}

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
                this.MultiplayerModelType = EntityMultiplayerModelType.MustBeSpawnedOnServerSimmedOnEachClient;
                if ( TypeData.Type == GameEntityType.Player1 )
                {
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
                this.SetStandardJumpOptions( false );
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

            // Traps, stairs, signposts, the command flare and the other placed actors.
            default:
                profile.SetBothStancesFromAttackStance( AttackStance.Neutral );
                this.MultiplayerModelType = EntityMultiplayerModelType.MustBeSpawnedOnServerSimmedOnEachClient;
                break;
        }

        // Art is not required: a missing file loads as a blank placeholder.
        int mainImageSize = 128;
        this.ImageSet.SetSingleImageToUseForEverything( Game.Instance.LoadImage( imageFolder + TypeData.TypeAsString, mainImageSize, CompressionType.None, TextureWrapMode.Clamp ) );

        // Sized from the image as static objects are, unless the external configuration sets it.
        if ( TypeData.BaseCollisionWithActorHalfWidth == 0 && TypeData.BaseCollisionWithActorHeight == 0 )
        {
            TypeData.BaseCollisionWithActorHalfWidth = mainImageSize / 2;
            TypeData.BaseCollisionWithActorHeight = TypeData.BaseCollisionWithActorHalfWidth;
        }
    }
}

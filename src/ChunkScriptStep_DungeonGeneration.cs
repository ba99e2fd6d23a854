/*
 * Builds the chunk layout of one dungeon for a given style. Execute supplies a new dungeon ID and
 * seed, and FillDungeon then puts a new DungeonMetadata in CurrentDungeon. For each style,
 * FillDungeon usually starts with AddHubChunk on its CreationData, follows with a chain of
 * AddAndLinkToLastHubChunk calls, and in most styles ends by setting HasExtraExit on LastChunk.
 * Layout choices come from a MersenneTwister seeded with the given seed, and GetRandomDirection
 * and SwapOutRandomNodesOfType draw from that same generator. The private search helpers read
 * CurrentDungeon.DungeonNodeList, so CurrentDungeon must be non-null before they run.
 */
using System;
using System.Collections.Generic;

public class ChunkScriptStep_DungeonGeneration
{
    /// <summary>
    /// Replaced by every FillDungeon call that gets past the GenData check; all the private node
    /// helpers dereference it and its DungeonNodeList.
    /// </summary>
    public DungeonMetadata CurrentDungeon = null;
    /// <summary>
    /// Read only by the OverlordKeep style, where it replaces that keep's three starting rooms with
    /// the two InteriorTesting rooms.
    /// </summary>
    public bool IsForTesting = false;
    /// <summary>
    /// Must be non-null before FillDungeon; when it is null FillDungeon returns at once and
    /// CurrentDungeon keeps whatever it held before.
    /// </summary>
    public DungeonGenerationData GenData = null;
    /// <summary>
    /// Starting chain length for the styles that read chunksToSeed. InteriorEW and InteriorNS use
    /// it when positive and draw their own count when it is zero or below, as with the default -1.
    /// UndergroundChain always overwrites it with its own draw.
    /// </summary>
    public int BaseNumberOfChunksToSeed = -1;
    public DungeonGenerationStyle CurrentDungeonDefault = DungeonGenerationStyle.DesertSalvageYardWindmill;

    #region Constructor


    public ChunkScriptStep_DungeonGeneration()
    {
    }

    #endregion Constructor

    #region Execute

    /// <summary>
    /// Takes the next primary key from World.Instance and a fresh seed from
    /// Configuration.PermanentRandom, so each call builds a new dungeon; to replay a layout, call
    /// FillDungeon directly with a known seed instead.
    /// </summary>
    public void Execute( DungeonGenerationStyle DungeonStyle )
    {
        FillDungeon( World.Instance.GetNextDungeonPrimaryKeyID(), DungeonStyle, Configuration.PermanentRandom.Next() );
    }

    #endregion

    #region FillDungeon

    /// <summary>
    /// Builds the layout for DungeonStyle into a new CurrentDungeon. RandomSeed feeds only
    /// mapRandom, which drives the layout draws. The value handed to DungeonMetadata comes from
    /// Configuration.PermanentRandom, so the same seed gives the same layout draws but not the same
    /// metadata value.
    /// </summary>
    public void FillDungeon( int DungeonID, 
                             DungeonGenerationStyle DungeonStyle,
                             int RandomSeed )
    {
        if( GenData == null )
            return;

        // Every layout draw below comes from this generator in program order, so adding, removing
        // or reordering a draw inside a case shifts all the choices after it for a given seed.
        MersenneTwister mapRandom = new MersenneTwister( RandomSeed );
        // Created before the switch, so even a style that reaches the default case leaves a new,
        // empty CurrentDungeon behind.
        CurrentDungeon = new DungeonMetadata( DungeonID, DungeonStyle, Configuration.PermanentRandom.Next(), true );
        // Copied into a local so a case can replace the count without changing the field for later
        // calls.
        int chunksToSeed = BaseNumberOfChunksToSeed;
        int interiorFloorsToSeed = GenData.InteriorFloors;

        switch( DungeonStyle )
        {
            #region Test: One Node

            // One hub chunk and nothing else, with no random draws and no extra exit.
            case DungeonGenerationStyle.GroundLevel:
            {
                CurrentDungeon.CreationData.AddHubChunk( DungeonNodeType.GroundLevel, FourDirection.West );
                break;
            }

            #endregion

            #region UndergroundChain
            case DungeonGenerationStyle.UndergroundChain:
            {
                // Overwrites chunksToSeed whatever BaseNumberOfChunksToSeed held, so this style
                // ignores that field.
                chunksToSeed = mapRandom.Next( 0, 2 );

                // The coin flip only picks the hub's type, horizontal or vertical; both options
                // pass North as the hub's direction.
                if( mapRandom.NextBool() )
                    CurrentDungeon.CreationData.AddHubChunk( DungeonNodeType.UndergroundHorizontal, FourDirection.North );
                else
                    CurrentDungeon.CreationData.AddHubChunk( DungeonNodeType.UndergroundVertical, FourDirection.North );

                // FourDirection.Length is not one of the three candidates passed below, so using
                // it as the excluded direction lets the first pick choose freely among North, East
                // and West.
                FourDirection lastChunkDirectionAdded = FourDirection.Length;
                FourDirection currentChunkDirection = FourDirection.North;
                for( int i = 0; i < chunksToSeed; i++ )
                {
                    // Excluding the reverse of the previous sideways step keeps the chain from
                    // turning straight back: after a West step East is excluded, so the next pick
                    // is North or West.
                    currentChunkDirection = GetRandomDirection( lastChunkDirectionAdded, mapRandom, FourDirection.North, FourDirection.East, FourDirection.West );
                    switch( currentChunkDirection )
                    {
                        case FourDirection.West:
                            lastChunkDirectionAdded = FourDirection.East;
                            CurrentDungeon.CreationData.AddAndLinkToLastHubChunk(
                                DungeonNodeType.UndergroundHorizontal, currentChunkDirection, true );
                            break;

                        case FourDirection.East:
                            lastChunkDirectionAdded = FourDirection.West;
                            CurrentDungeon.CreationData.AddAndLinkToLastHubChunk(
                                DungeonNodeType.UndergroundHorizontal, currentChunkDirection, true );
                            break;

                        // South is never among the candidates, so this branch is reached by North
                        // picks; it adds a vertical chunk and drops the exclusion.
                        case FourDirection.South:
                        default:
                            CurrentDungeon.CreationData.AddAndLinkToLastHubChunk(
                                DungeonNodeType.UndergroundVertical, currentChunkDirection, true );
                            lastChunkDirectionAdded = FourDirection.Length; // Let us go back the way we came
                            break;
                    }
                }

                // currentChunkDirection starts as North, so when chunksToSeed is 0 the loop never
                // runs and this check still applies; either way the reward is placed East or West,
                // never North.
                if( currentChunkDirection == FourDirection.North )
                    currentChunkDirection = mapRandom.NextBool() ? FourDirection.East : FourDirection.West;

                CurrentDungeon.CreationData.AddAndLinkToLastHubChunk(
                    DungeonNodeType.UndergroundMajorReward, currentChunkDirection, true );

                // Runs after the reward link, so LastChunk is read once the reward has been added.
                CurrentDungeon.CreationData.LastChunk.HasExtraExit = FourDirection.South;

                // A draw of 4 retypes one randomly chosen UndergroundHorizontal node as
                // UndergroundUnexpectedHenchmanBoss, while a draw of 5 leaves the chain as it is;
                // with no node of that type the swap changes nothing.
                int random = mapRandom.Next( 0, 100 );
                if( random < 5 ) // 5%
                    this.SwapOutRandomNodesOfType( mapRandom, DungeonNodeType.UndergroundHorizontal, DungeonNodeType.UndergroundUnexpectedHenchmanBoss, 1 );

                break;
            }

            #endregion

            #region Test: InteriorTiny
            case DungeonGenerationStyle.InteriorTinyWithBuildingExit:
            {
                // The direction is fixed at West in this style; only the chunk types are random.
                FourDirection randomDirection = FourDirection.West;
                // A draw below 40 selects one of the encounter layouts; otherwise a single
                // InteriorHorizontalNormal hub is built.
                bool willHaveUnexpectedEncounter = mapRandom.Next( 0, 100 ) < 40;
                if( willHaveUnexpectedEncounter )
                {
                    // The thresholds split the draw into bands: 0 to 2 puts the NPC meeting first,
                    // 3 to 5 puts it second, 6 to 8 gives the boss-and-treasure layout, and 9 or
                    // more gives two smaller rooms. A draw of 7, for example, takes the third
                    // band.
                    int random = mapRandom.Next( 0, 100 );
                    if( random < 3 )
                    {
                        CurrentDungeon.CreationData.AddHubChunk( DungeonNodeType.InteriorUnexpectedMeetingWithNPC, randomDirection );
                        CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.InteriorHorizontalSmaller, randomDirection, true );
                    }
                    else if( random < 6 )
                    {
                        CurrentDungeon.CreationData.AddHubChunk( DungeonNodeType.InteriorHorizontalSmaller, randomDirection );
                        CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.InteriorUnexpectedMeetingWithNPC, randomDirection, true );
                    }
                    else if( random < 9 )
                    {
                        // Only a second draw below 20 adds the boss hub; otherwise this band makes
                        // just the treasure link, with no AddHubChunk call in this band.
                        if( mapRandom.Next( 0, 100 ) < 20 )
                            CurrentDungeon.CreationData.AddHubChunk( DungeonNodeType.InteriorUnexpectedHenchmanBoss, randomDirection );
                        CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.InteriorTreasureChestReward, randomDirection, true );
                    }
                    else
                    {
                        CurrentDungeon.CreationData.AddHubChunk( DungeonNodeType.InteriorHorizontalSmaller, randomDirection );
                        CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.InteriorHorizontalSmaller, randomDirection, true );
                    }
                }
                else
                    CurrentDungeon.CreationData.AddHubChunk( DungeonNodeType.InteriorHorizontalNormal, randomDirection );

                CurrentDungeon.CreationData.LastChunk.HasExtraExit = FourDirection.South;
                break;
            }
            // Uses the same bands as the West-only style, but the hub side is drawn (below 20
            // gives East, else West) and every linked chunk is added North of the hub.
            case DungeonGenerationStyle.InteriorTinySouthWithBuildingExit:
            {
                FourDirection randomDirection = mapRandom.Next( 0, 100 ) < 20 ? FourDirection.East : FourDirection.West;
                bool willHaveUnexpectedEncounter = mapRandom.Next( 0, 100 ) < 40;
                if( willHaveUnexpectedEncounter )
                {
                    int random = mapRandom.Next( 0, 100 );
                    if( random < 3 )
                    {
                        CurrentDungeon.CreationData.AddHubChunk( DungeonNodeType.InteriorUnexpectedMeetingWithNPC, randomDirection );
                        CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.InteriorHorizontalSmaller, FourDirection.North, true );
                    }
                    else if( random < 6 )
                    {
                        CurrentDungeon.CreationData.AddHubChunk( DungeonNodeType.InteriorHorizontalSmaller, randomDirection );
                        CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.InteriorUnexpectedMeetingWithNPC, FourDirection.North, true );
                    }
                    else if( random < 9 )
                    {
                        if( mapRandom.Next( 0, 100 ) < 20 )
                            CurrentDungeon.CreationData.AddHubChunk( DungeonNodeType.InteriorUnexpectedHenchmanBoss, randomDirection );
                        CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.InteriorTreasureChestReward, FourDirection.North, true );
                    }
                    else
                    {
                        CurrentDungeon.CreationData.AddHubChunk( DungeonNodeType.InteriorHorizontalSmaller, randomDirection );
                        CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.InteriorHorizontalSmaller, FourDirection.North, true );
                    }
                }
                else
                    CurrentDungeon.CreationData.AddHubChunk( DungeonNodeType.InteriorHorizontalNormal, randomDirection );

                CurrentDungeon.CreationData.LastChunk.HasExtraExit = FourDirection.South;
                break;
            }
            // Uses the same bands without the 40 percent encounter gate, and every band ends with
            // an InteriorTreasureChestReward. The 3 to 5 band adds a smaller room, the NPC meeting
            // and the treasure, making three chunks.
            case DungeonGenerationStyle.InteriorTinySouthWithBuildingExitAndExtraTreasure:
            {
                FourDirection randomDirection = mapRandom.Next( 0, 100 ) < 20 ? FourDirection.East : FourDirection.West;
                int random = mapRandom.Next( 0, 100 );
                if( random < 3 )
                {
                    CurrentDungeon.CreationData.AddHubChunk( DungeonNodeType.InteriorUnexpectedMeetingWithNPC, randomDirection );
                    CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.InteriorTreasureChestReward, FourDirection.North, true );
                }
                else if( random < 6 )
                {
                    CurrentDungeon.CreationData.AddHubChunk( DungeonNodeType.InteriorHorizontalSmaller, randomDirection );
                    CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.InteriorUnexpectedMeetingWithNPC, FourDirection.North, true );
                    CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.InteriorTreasureChestReward, FourDirection.North, true );
                }
                else if( random < 9 )
                {
                    if( mapRandom.Next( 0, 100 ) < 20 )
                        CurrentDungeon.CreationData.AddHubChunk( DungeonNodeType.InteriorUnexpectedHenchmanBoss, randomDirection );
                    CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.InteriorTreasureChestReward, FourDirection.North, true );
                }
                else
                {
                    CurrentDungeon.CreationData.AddHubChunk( DungeonNodeType.InteriorHorizontalSmaller, randomDirection );
                    CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.InteriorTreasureChestReward, FourDirection.North, true );
                }

                CurrentDungeon.CreationData.LastChunk.HasExtraExit = FourDirection.South;
                break;
            }
            // Fixed West entry with two vertical pieces going South. A draw below 20 replaces the
            // second with an InteriorUnexpectedHenchmanBoss, and the chain ends in a perk token
            // reward whose extra exit faces West.
            case DungeonGenerationStyle.HouseAndWatchTower:
            {
                FourDirection randomDirection = FourDirection.West;
                CurrentDungeon.CreationData.AddHubChunk( DungeonNodeType.InteriorHorizontalNormal, randomDirection );
                CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.InteriorVertical, randomDirection, true );
                if( mapRandom.Next( 0, 100 ) < 20 )
                    CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.InteriorUnexpectedHenchmanBoss, FourDirection.South, true );
                else
                    CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.InteriorVertical, FourDirection.South, true );
                CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.InteriorPerkTokenReward, FourDirection.South, true );

                CurrentDungeon.CreationData.LastChunk.HasExtraExit = randomDirection;
                break;
            }
            case DungeonGenerationStyle.ChateauOrCityHall:
            {
                // NextBool swaps the two sides. normalDirection is used both for the first link,
                // made with false, and for the last three rooms, while hugeDirection is used once.
                FourDirection hugeDirection = FourDirection.West;
                FourDirection normalDirection = FourDirection.East;
                if( mapRandom.NextBool() )
                {
                    hugeDirection = FourDirection.East;
                    normalDirection = FourDirection.West;
                }
                CurrentDungeon.CreationData.AddHubChunk( DungeonNodeType.InteriorHorizontalTall, FourDirection.South );
                CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.InteriorHorizontalNormal, normalDirection, false );
                CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.InteriorHorizontalNormal, hugeDirection, true );
                CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.InteriorHorizontalNormal, FourDirection.South, true );
                if( mapRandom.Next( 0, 100 ) < 20 )
                    CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.InteriorUnexpectedHenchmanBoss, normalDirection, true );
                else
                    CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.InteriorHorizontalNormal, normalDirection, true );
                CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.InteriorPerkTokenReward, normalDirection, true );

                CurrentDungeon.CreationData.LastChunk.HasExtraExit = FourDirection.South;
                break;
            }
            // The side drawn by NextBool is reused for three links and for the extra exit, so the
            // exit faces the same way those links go.
            case DungeonGenerationStyle.Pyramid:
            {
                FourDirection randomDirection = FourDirection.West;
                if( mapRandom.NextBool() )
                    randomDirection = FourDirection.East;
                CurrentDungeon.CreationData.AddHubChunk( DungeonNodeType.InteriorHorizontalTall, FourDirection.South );
                CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.InteriorHorizontalCrazyDangerous, randomDirection, true );
                CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.UndergroundHorizontal, FourDirection.North, true );
                CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.ExteriorCourtyard, randomDirection, true );
                CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.UndergroundHorizontal, randomDirection, true );
                if( mapRandom.Next( 0, 100 ) < 20 )
                    CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.InteriorUnexpectedHenchmanBoss, FourDirection.South, true );
                else
                    CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.InteriorHorizontalCrazyDangerous, FourDirection.South, true );
                CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.InteriorPerkTokenReward, FourDirection.South, true );

                CurrentDungeon.CreationData.LastChunk.HasExtraExit = randomDirection;
                break;
            }
            // There are no random parts apart from the draw below, where only values under 3 turn
            // the fourth chunk into a boss room.
            case DungeonGenerationStyle.DeepMausoleum:
            {
                FourDirection randomDirection = FourDirection.West;
                CurrentDungeon.CreationData.AddHubChunk( DungeonNodeType.InteriorHorizontalCrazyDangerous, randomDirection );
                CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.InteriorVertical, FourDirection.North, true );
                CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.InteriorHorizontalCrazyDangerous, randomDirection, true );
                if( mapRandom.Next( 0, 100 ) < 3 )
                    CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.InteriorUnexpectedHenchmanBoss, randomDirection, true );
                else
                    CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.InteriorHorizontalCrazyDangerous, randomDirection, true );
                CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.UndergroundHorizontal, randomDirection, true );

                CurrentDungeon.CreationData.LastChunk.HasExtraExit = FourDirection.North;
                break;
            }
            // A draw below 3 makes the North link an UndergroundUnexpectedHenchmanBoss instead of
            // UndergroundHorizontal; the rest is fixed.
            case DungeonGenerationStyle.GroundedShip:
            {
                FourDirection randomDirection = FourDirection.West;
                CurrentDungeon.CreationData.AddHubChunk( DungeonNodeType.InteriorHorizontalCrazyDangerous, randomDirection );
                if( mapRandom.Next( 0, 100 ) < 3 )
                    CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.UndergroundUnexpectedHenchmanBoss, FourDirection.North, true );
                else
                    CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.UndergroundHorizontal, FourDirection.North, true );
                CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.UndergroundHorizontal, randomDirection, true );

                CurrentDungeon.CreationData.LastChunk.HasExtraExit = FourDirection.North;
                break;
            }
            case DungeonGenerationStyle.SkelebotWatchtower:
            {
                FourDirection randomDirection = FourDirection.West;
                CurrentDungeon.CreationData.AddHubChunk( DungeonNodeType.InteriorVertical, randomDirection );
                // The threshold here is 2, the lowest boss chance among the styles in this switch.
                if( mapRandom.Next( 0, 100 ) < 2 )
                    CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.InteriorUnexpectedHenchmanBoss, FourDirection.South, true );
                else
                    CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.InteriorVertical, FourDirection.South, true );
                CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.InteriorFreefall, randomDirection, true );

                CurrentDungeon.CreationData.LastChunk.HasExtraExit = FourDirection.North;
                break;
            }
            case DungeonGenerationStyle.EvilOutpost:
            {
                FourDirection randomDirection = FourDirection.West;
                CurrentDungeon.CreationData.AddHubChunk( DungeonNodeType.InteriorVertical, randomDirection );
                // flipThem only decides whether the InteriorHenchmanBoss comes before or after the
                // single InteriorVertical, since the loop runs exactly once; either way the chain
                // holds the same chunk types.
                bool flipThem = mapRandom.NextBool();
                if( flipThem )
                    CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.InteriorHenchmanBoss, FourDirection.South, true );
                for( int i = 0; i < 1; i++ )
                    CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.InteriorVertical, FourDirection.South, true );
                if( !flipThem )
                    CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.InteriorHenchmanBoss, FourDirection.South, true );
                CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.InteriorFreefall, randomDirection, true );

                CurrentDungeon.CreationData.LastChunk.HasExtraExit = FourDirection.North;
                break;
            }
            // As in ChateauOrCityHall, NextBool swaps the sides. Here the optional boss is
            // inserted rather than substituted (draw below 3), so the chain gains one chunk when
            // it appears.
            case DungeonGenerationStyle.DesertSalvageYardWindmill:
            {
                FourDirection topPieceDirection = FourDirection.West;
                FourDirection normalDirection = FourDirection.East;
                if( mapRandom.NextBool() )
                {
                    topPieceDirection = FourDirection.East;
                    normalDirection = FourDirection.West;
                }
                CurrentDungeon.CreationData.AddHubChunk( DungeonNodeType.InteriorHorizontalNormal, FourDirection.South );
                CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.InteriorVertical, normalDirection, false );
                CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.InteriorVertical, topPieceDirection, true );
                CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.InteriorFreefall, FourDirection.North, true );
                if( mapRandom.Next( 0, 100 ) < 3 )
                    CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.UndergroundUnexpectedHenchmanBoss, FourDirection.North, true );
                CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.UndergroundVertical, topPieceDirection, true );
                CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.UndergroundMajorReward, topPieceDirection, true );

                CurrentDungeon.CreationData.LastChunk.HasExtraExit = FourDirection.North;
                break;
            }

            #endregion

            #region Test: InteriorEW
            case DungeonGenerationStyle.InteriorEWHorizontalChain:
            {
                // A positive BaseNumberOfChunksToSeed is used as it is; zero or a negative value
                // draws mapRandom.Next(3, 5) instead.
                if( chunksToSeed <= 0 )
                    chunksToSeed = mapRandom.Next( 3, 5 );

                FourDirection randomDirection = mapRandom.Next( 0, 100 ) < 20 ? FourDirection.East : FourDirection.West;
                CurrentDungeon.CreationData.AddHubChunk( DungeonNodeType.InteriorHorizontalNormal, randomDirection );

                // Adds chunksToSeed middle rooms after the hub, so with 3 the chain is the hub,
                // three rooms and the reward, five chunks in all.
                for( int i = 0; i < chunksToSeed; i++ )
                    CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.InteriorHorizontalNormal, randomDirection, true );

                CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.InteriorMajorReward, randomDirection, true );

                // The swap runs after the reward is linked; the reward's type is not
                // InteriorHorizontalNormal, so only the middle rooms and the hub can be
                // candidates.
                int random = mapRandom.Next( 0, 100 );
                if( random < 3 ) // 3%
                    this.SwapOutRandomNodesOfType( mapRandom, DungeonNodeType.InteriorHorizontalNormal, DungeonNodeType.InteriorUnexpectedHenchmanBoss, 1 );

                // The extra exit faces away from the chain's direction, so an East chain gets a
                // West exit.
                if( randomDirection == FourDirection.East )
                    CurrentDungeon.CreationData.LastChunk.HasExtraExit = FourDirection.West;
                else
                    CurrentDungeon.CreationData.LastChunk.HasExtraExit = FourDirection.East;

                break;
            }
            #endregion

            #region Test: InteriorNS
            case DungeonGenerationStyle.InteriorNSHorizontalChain:
            {
                if( chunksToSeed <= 0 )
                    chunksToSeed = mapRandom.Next( 3, 5 );

                FourDirection randomDirection = mapRandom.Next( 0, 100 ) < 20 ? FourDirection.East : FourDirection.West;
                CurrentDungeon.CreationData.AddHubChunk( DungeonNodeType.InteriorHorizontalNormal, randomDirection );

                // The middle rooms and the reward stack South of the hub, while randomDirection
                // decides only the hub side, the freefall link and the exit.
                for( int i = 0; i < chunksToSeed; i++ )
                    CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.InteriorHorizontalNormal, FourDirection.South, true );

                CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.InteriorMajorReward, FourDirection.South, true );

                int random = mapRandom.Next( 0, 100 );
                if( random < 3 ) // 3%
                    this.SwapOutRandomNodesOfType( mapRandom, DungeonNodeType.InteriorHorizontalNormal, DungeonNodeType.InteriorUnexpectedHenchmanBoss, 1 );

                // Linked after the swap, so the freefall is never a swap candidate and does not
                // change how many InteriorHorizontalNormal nodes exist at that point.
                CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.InteriorFreefall, randomDirection, true );

                if( randomDirection == FourDirection.East )
                    CurrentDungeon.CreationData.LastChunk.HasExtraExit = FourDirection.West;
                else
                    CurrentDungeon.CreationData.LastChunk.HasExtraExit = FourDirection.East;

                break;
            }
            #endregion

            #region Test: InteriorVertical
            case DungeonGenerationStyle.InteriorVerticalWithExtraTreasure:
            {
                FourDirection randomDirection = mapRandom.Next( 0, 100 ) < 20 ? FourDirection.East : FourDirection.West;
                CurrentDungeon.CreationData.AddHubChunk( DungeonNodeType.InteriorHorizontalTall, randomDirection );

                CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.InteriorHorizontalCrazyDangerous, FourDirection.South, true );

                // Inserted, not substituted: a draw below 5 makes the chain four chunks instead of
                // three.
                if( mapRandom.Next( 0, 100 ) < 5 ) // 5%
                    CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.InteriorHenchmanBoss, FourDirection.South, true );

                CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.InteriorTreasureChestReward, FourDirection.South, true );

                CurrentDungeon.CreationData.LastChunk.HasExtraExit = randomDirection;
                break;
            }
            #endregion

            #region Test: Skelebot Research Facility
            // Ends without setting HasExtraExit, unlike most styles.
            case DungeonGenerationStyle.SkelebotResearchFacility:
            {
                FourDirection randomDirection = FourDirection.West;
                if( mapRandom.NextBool() )
                    randomDirection = FourDirection.East;
                CurrentDungeon.CreationData.AddHubChunk( DungeonNodeType.InteriorHorizontalTall, FourDirection.South );
                CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.InteriorHorizontalCrazyDangerous, randomDirection, true );
                CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.InteriorSkelebotMainframe, randomDirection, true );

                break;
            }
            #endregion

            #region Test: InteriorTower
            case DungeonGenerationStyle.LevelUpTower:
            {
                FourDirection randomDirection = mapRandom.Next( 0, 100 ) < 20 ? FourDirection.East : FourDirection.West;
                CurrentDungeon.CreationData.AddHubChunk( DungeonNodeType.InteriorHorizontalNormal, randomDirection );

                // Same before-or-after boss flip as EvilOutpost, followed by a level-up totem and
                // a freefall back toward randomDirection.
                bool flipThem = mapRandom.NextBool();
                if( flipThem )
                    CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.InteriorHenchmanBoss, FourDirection.South, true );
                for( int i = 0; i < 1; i++ )
                    CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.InteriorVertical, FourDirection.South, true );
                if( !flipThem )
                    CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.InteriorHenchmanBoss, FourDirection.South, true );

                CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.InteriorLevelUpTotem, FourDirection.South, true );
                CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.InteriorFreefall, randomDirection, true );

                CurrentDungeon.CreationData.LastChunk.HasExtraExit = FourDirection.North;
                break;
            }
            #endregion

            // A fixed sequence with no mapRandom draws, so the seed has no effect on this layout;
            // only IsForTesting changes it.
            case DungeonGenerationStyle.OverlordKeep:
            {
                CurrentDungeon.CreationData.AddHubChunk( DungeonNodeType.GroundLevel, FourDirection.West );
                CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.OverlordKeepAtrium, FourDirection.South, true );
                CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.OverlordKeepArmory, FourDirection.East, false ); // BRANCH
                // The testing path calls Pop once and the normal path twice before the shared
                // chain resumes, so the hub that chain links from depends on these pops; change
                // them together with the false links around them.
                if( this.IsForTesting )
                {
                    CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.InteriorTesting2, FourDirection.South, true );
                    CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.InteriorTesting1, FourDirection.South, false ); // BRANCH
                    CurrentDungeon.CreationData.LastHubChunk.Pop();
                }
                else
                {
                    CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.OverlordKeepInsurrectionMembers, FourDirection.South, true );
                    CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.OverlordKeepFirstCratesRoom, FourDirection.South, true );
                    CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.OverlordKeepGameStart, FourDirection.South, false ); // BRANCH
                    CurrentDungeon.CreationData.LastHubChunk.Pop();
                    CurrentDungeon.CreationData.LastHubChunk.Pop();
                }
                // Everything from here on is identical in both paths and ends at
                // OverlordKeepOverlordBoss3, with no extra exit set.
                CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.InteriorHorizontalWithVentIntake, FourDirection.West, true );
                CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.OverlordTotemBarricade1, FourDirection.South, true );
                CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.OverlordKeepHorizontal1, FourDirection.West, true );
                CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.InteriorHenchmanBoss, FourDirection.West, true );
                CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.OverlordKeepTier2MageClassCache, FourDirection.West, true );
                CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.InteriorVerticalWithVentOutflow, FourDirection.South, true );
                CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.OverlordTotemBarricade2, FourDirection.West, true );
                CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.OverlordKeepHorizontal2, FourDirection.West, true );
                CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.InteriorFreefall, FourDirection.North, true );
                CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.InteriorHenchmanBoss, FourDirection.West, true );
                CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.OverlordKeepTier3MageClassCache, FourDirection.West, true );
                CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.InteriorVerticalWithVentOutflow, FourDirection.North, true );
                CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.OverlordTotemBarricade3, FourDirection.West, true );
                CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.OverlordKeepHorizontal3Exterior, FourDirection.West, true );
                CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.InteriorHenchmanBoss, FourDirection.West, true );
                CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.InteriorWaterTrapRoomSmall, FourDirection.West, true );
                CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.OverlordKeepTier4MageClassCache, FourDirection.West, true );
                CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.InteriorVerticalWithVentOutflow, FourDirection.South, true );
                CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.OverlordTotemBarricade4, FourDirection.East, true );
                CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.OverlordKeepHorizontal4, FourDirection.East, true );
                CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.OverlordKeepHorizontal5, FourDirection.East, true );
                CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.InteriorWaterTrapRoomMidsize, FourDirection.East, true );
                CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.InteriorHenchmanBoss, FourDirection.South, true );
                CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.OverlordKeepTier5MageClassCache, FourDirection.East, true );
                CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.InteriorVerticalWithVentOutflow, FourDirection.East, true );
                CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.InteriorWaterTrapRoomLarge, FourDirection.South, true );
                CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.InteriorHenchmanBoss, FourDirection.South, true );
                CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.OverlordKeepOblivionCrystalBlockageRoom, FourDirection.East, true );
                CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.InteriorFreefallOpenAir, FourDirection.North, true );
                CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.OverlordKeepSwitchRoom1, FourDirection.East, true );
                CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.InteriorVerticalWithVentOutflow, FourDirection.East, true );
                CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.OverlordKeepOverlordBoss1, FourDirection.East, true );
                CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.OverlordKeepSwitchRoom2, FourDirection.East, true );
                CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.InteriorVerticalWithVentOutflow, FourDirection.East, true );
                CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.OverlordKeepOverlordBoss2, FourDirection.South, true );
                CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.OverlordKeepSwitchRoom3, FourDirection.East, true );
                CurrentDungeon.CreationData.AddAndLinkToLastHubChunk( DungeonNodeType.OverlordKeepOverlordBoss3, FourDirection.South, true );

                break;
            }

            #region Test: Nomad Hide Structure 2
            case DungeonGenerationStyle.NomadHide:
            {
                // The direction draw is the only randomness, and a single UndergroundNomadBurrow
                // hub is the whole layout.
                FourDirection randomDirection = mapRandom.Next( 0, 100 ) < 20 ? FourDirection.East : FourDirection.West;
                CurrentDungeon.CreationData.AddHubChunk( DungeonNodeType.UndergroundNomadBurrow, randomDirection );
                break;
            }
            #endregion

            default:
            {
                // Unknown styles only log; no chunks are added to the CurrentDungeon created
                // above.
                ZenmevelDebugging.ZenmevelDebugLogSingleLine( "No map logic defined for dungeon style " + DungeonStyle + "!", Verbosity.Displayed );
                break;
            }
        }
    }

    /// <summary>
    /// Copies Directions into workingDirections, skipping every entry equal to DirectionToExlude,
    /// then returns the entry at mapRandom.Next(0, Count). Duplicates in Directions stay, which
    /// gives that direction more slots. The only caller here passes North, East and West, so at
    /// least two candidates always remain.
    /// </summary>
    public FourDirection GetRandomDirection( FourDirection DirectionToExlude, MersenneTwister mapRandom, params FourDirection[] Directions )
    {
        workingDirections.Clear();
        FourDirection curDirection = FourDirection.Length;
        for( int i = 0; i < Directions.Length; i++ )
        {
            curDirection = Directions[i];
            if( curDirection == DirectionToExlude )
                continue;
            workingDirections.Add( curDirection );

        }
        return workingDirections[mapRandom.Next( 0, workingDirections.Count )];
    }

    /// <summary>
    /// Per-instance scratch list for GetRandomDirection, cleared at the start of each call so
    /// earlier picks never carry over.
    /// </summary>
    private List<FourDirection> workingDirections = new List<FourDirection>();

    /// <summary>
    /// Collects the nodes of TypeToFind from DungeonNodeList, then retypes up to NumberToSeed of
    /// them chosen at random. Each pick is removed from the candidates, so no node is retyped
    /// twice. With 4 matches and NumberToSeed 1 one node changes; with NumberToSeed 6 all 4 do.
    /// </summary>
    private void SwapOutRandomNodesOfType( MersenneTwister Random, DungeonNodeType TypeToFind, DungeonNodeType TypeToSeed, int NumberToSeed )
    {
        // Zero or negative counts return before the shared list is cleared or any draw is taken
        // from Random.
        if( NumberToSeed <= 0 )
            return;
        workingNodes.Clear();
        DungeonNode node = null;
        for( int i = 0; i < CurrentDungeon.DungeonNodeList.Count; i++ )
        {
            node = CurrentDungeon.DungeonNodeList[i];
            if( node.NodeType != TypeToFind )
                continue;
            workingNodes.Add( node );
        }

        // Stops at whichever runs out first, the candidates or the requested swaps, and each pass
        // takes one draw from Random.
        while( workingNodes.Count > 0 && NumberToSeed > 0 )
        {
            int index = Random.Next( 0, workingNodes.Count );
            workingNodes[index].NodeType = TypeToSeed;
            workingNodes.RemoveAt( index );
            NumberToSeed--;
        }
    }

    /// <summary>
    /// Linear count over DungeonNodeList of nodes whose NodeType equals TypeToFind; returns 0 for
    /// an empty list or no match.
    /// </summary>
    private int CountNodesOfType( DungeonNodeType TypeToFind )
    {
        int count = 0;

        DungeonNode node = null;
        for( int i = 0; i < CurrentDungeon.DungeonNodeList.Count; i++ )
        {
            node = CurrentDungeon.DungeonNodeList[i];
            if( node.NodeType != TypeToFind )
                continue;
            count++;
        }

        return count;
    }

    /// <summary>
    /// Returns the earliest node in list order whose type matches any of TypesToFind, so the order
    /// of TypesToFind does not matter; null when nothing matches or TypesToFind is empty.
    /// </summary>
    private DungeonNode FindFirstNodeOfType( params DungeonNodeType[] TypesToFind )
    {
        DungeonNode node = null;
        for( int i = 0; i < CurrentDungeon.DungeonNodeList.Count; i++ )
        {
            node = CurrentDungeon.DungeonNodeList[i];
            for( int j = 0; j < TypesToFind.Length; j++ )
            {
                if( node.NodeType == TypesToFind[j] )
                    return node;
            }
        }
        return null;
    }

    /// <summary>
    /// Same scan as FindFirstNodeOfType, returning only whether a match exists.
    /// </summary>
    private bool HasNodeOfType( params DungeonNodeType[] TypesToFind )
    {
        DungeonNode node = null;
        for( int i = 0; i < CurrentDungeon.DungeonNodeList.Count; i++ )
        {
            node = CurrentDungeon.DungeonNodeList[i];
            for( int j = 0; j < TypesToFind.Length; j++ )
            {
                if( node.NodeType == TypesToFind[j] )
                    return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Among nodes matching any of TypesToFind, keeps the one with the fewest SubChunks. A tie with
    /// the current pick is settled by Random.NextBool, and a true result lets the later node win.
    /// Draws happen only on ties, so how many values this takes from Random depends on the node
    /// list.
    /// </summary>
    private DungeonNode FindNodeOfTypeWithLowestSubNodes( MersenneTwister Random, params DungeonNodeType[] TypesToFind )
    {
        DungeonNode result = null;
        DungeonNode node = null;
        for( int i = 0; i < CurrentDungeon.DungeonNodeList.Count; i++ )
        {
            node = CurrentDungeon.DungeonNodeList[i];
            for( int j = 0; j < TypesToFind.Length; j++ )
            {
                if( node.NodeType == TypesToFind[j] )
                {
                    if( result == null )
                        result = node;
                    else if( node.SubChunks.Count < result.SubChunks.Count )
                        result = node;
                    else if( node.SubChunks.Count == result.SubChunks.Count )
                    {
                        if( Random.NextBool() )
                            result = node;
                    }
                    // Leaves the type loop after the first match, so each node is compared once
                    // even if TypesToFind lists its type more than once.
                    break;
                }
            }
        }
        return result;
    }

    #endregion FillDungeon

    /// <summary>
    /// Static, so one list is shared by every instance of this class; SwapOutRandomNodesOfType
    /// clears it at the start of each use.
    /// </summary>
    private static List<DungeonNode> workingNodes = new List<DungeonNode>();

    #region CountUsableChunks

    /// <summary>
    /// Every node increments result, so the value returned equals DungeonNodeList.Count.
    /// </summary>
    private int CountUsableChunks()
    {
        int result = 0;
        DungeonNode node;
        for( int i = 0; i < CurrentDungeon.DungeonNodeList.Count; i++ )
        {
            node = CurrentDungeon.DungeonNodeList[i];
            {
                    result++;
            }
        }
        return result;
    }

    #endregion CountUsableChunks
}

/*
 * Chooses a non-player entity's movement intent for the current frame from its MonsterAIType. Each
 * case turns the AI kind into flags and target deltas: pursue or wander, may change direction,
 * gravity per axis, homing, and a direct override. The cases read and update shared state in
 * ActorInstanceSubData, such as PursuingTarget and the poor-angular-turn timer. All but one case
 * then hand those values to CheckForAIMovementOrdersInner. The wall-crawler case probes the tiles
 * around its collision rectangle to pick a crawl direction, queues its own movement command and
 * returns early. The pathing cases keep a tile path refreshed on a timer, and a few cases queue
 * abilities instead of moving.
 */
using System;

public partial class GameEntity {
    #region Methods
    /// <summary>
    /// canFly relaxes the close-range stop rule in the pursuing cases and is passed on unchanged to
    /// the shared movement handler. Every local below starts at a default, and the switch overrides
    /// only the ones its AI kind cares about.
    /// </summary>
    private void CheckForAISpecificActionsInner(MonsterAIType monsterAI, bool canFly) {
        // Recorded before the switch, so the wall-crawler case stores its AI type too, even though
        // it returns early.
        ActorInstanceSubData.LastMonsterAIType = monsterAI;
        float targetMovementDeltaX = 0;
        float targetMovementDeltaY = 0;
        bool addLastStationaryMovementRate = true; //by default, use the position we're currently sitting at
        // Used as the size of every delta this method builds. Each axis is set to plus, minus or
        // zero times this rate. NPCGeneral can set it to 0 before it is passed on.
        float movementForEstimates = GetEffectiveBaseMaximumMovementRate();//get this early so we can make the estimates
        bool wanderAI = false;
        bool pursuingAI = false;
        bool mayChangeDirection = true;
        bool applyHorizontalGravityAsTargetDelta = true;
        bool applyVerticalGravityAsTargetDelta = true;
        float angleOverrideHorizontalMovementDelta = 0;
        float angleOverrideVerticalMovementDelta = 0;
        bool updateHomingMode = false;
        bool thisIsDirectOverride = false;
        bool ignorePoorAngularTurn = false;

        // With no target the distance stays at 100000. That is larger than both the 10 and 200
        // thresholds below, so the distance checks never fire without a target and only the
        // poor-turn timer can stop direction changes.
        int pursuingTargetDistance = 100000;
        if (ActorInstanceSubData.PursuingTarget != null) pursuingTargetDistance = Math.Abs(CurrentLocation.X - ActorInstanceSubData.PursuingTarget.CurrentLocation.X); //horizontal is fine, Y doesn't matter for this

        switch ( monsterAI ) {
            case MonsterAIType.Pursuing:
            case MonsterAIType.PursuingClosestHostileOnly: {
                    pursuingAI = true;
                    if (ActorInstanceSubData.PursuingTarget != null) {
                        // The && binds before ||, so this reads (distance under 10 and not flying)
                        // or poor-turn timer running. For example, a walker 5 pixels from its
                        // target stops turning, a flier at 5 pixels keeps pursuing, and any entity
                        // with the timer above 0 stops pursuing at any distance.
                        if (pursuingTargetDistance < 10 && !canFly || ActorInstanceSubData.SecondsRemainingForPoorAngularTurn > 0) { //a particular case with Zythers. Sort of a hack. Maybe they are actually intelligent? :D
                            mayChangeDirection = false;
                            pursuingAI = false;
                        }
                    }
                }
                break;

            case MonsterAIType.PursuingOrStationary: {
                    // Pursuit is turned on only when a target exists. It can then be turned off
                    // again by the same close-range or poor-turn rule used by Pursuing.
                    pursuingAI = false; //only if our target exists
                    if (ActorInstanceSubData.PursuingTarget != null) {
                        pursuingAI = true;
                        if (pursuingTargetDistance < 10 && !canFly || ActorInstanceSubData.SecondsRemainingForPoorAngularTurn > 0) { //a particular case with Zythers. Sort of a hack. Maybe they are actually intelligent? :D
                            mayChangeDirection = false;
                            pursuingAI = false;
                        }
                    }
                    // Without a target the entity stops homing and wanders, and it starts from
                    // zero deltas so no old intent carries into the handler.
                    if (ActorInstanceSubData.PursuingTarget == null) {
                        ActorInstanceSubData.IsCurrentlyHoming = false;
                        wanderAI = true;
                        targetMovementDeltaX = 0;
                        targetMovementDeltaY = 0;
                    }
                }
                break;

            case MonsterAIType.PursuingWithHoming: {
                    pursuingAI = true;
                    // Homing is updated whether or not a target exists. The close-range rule below
                    // only switches off pursuit and direction changes.
                    updateHomingMode = true;
                    if (ActorInstanceSubData.PursuingTarget != null) {
                        if (pursuingTargetDistance < 10 && !canFly || ActorInstanceSubData.SecondsRemainingForPoorAngularTurn > 0) { //a particular case with Zythers. Sort of a hack. Maybe they are actually intelligent? :D
                            mayChangeDirection = false;
                            pursuingAI = false;
                        }
                    }
                }
                break;

            case MonsterAIType.StaysNearCreator: {
                    // Pursuit is held off while the configured threshold is positive and
                    // TimeToLive is still above it. For example, with a threshold of 3, TimeToLive
                    // 5 does nothing and TimeToLive 2 pursues. A threshold of 0 or less never
                    // holds it off.
                    if ( TypeData.ActorSubData.NoTargetingUntilTimeToLiveLessThan > 0 &&
                         TypeData.ActorSubData.NoTargetingUntilTimeToLiveLessThan < ActorInstanceSubData.TimeToLive
                       ) {
                        //nothing
                    } else {
                        pursuingAI = true;
                        // Overlapping the target's actor collision rectangle counts as a hit. It
                        // clears the maximum-turn counter and starts the poor-turn timer from type
                        // data, which also trips the stop rule just below on this same frame.
                        if ( ActorInstanceSubData.PursuingTarget != null &&
                                GetCollisionRectangle( CollisionType.WithActor, CollisionFlavor.Regular ).IntersectsWith( ActorInstanceSubData.PursuingTarget.GetCollisionRectangle( CollisionType.WithActor, CollisionFlavor.Regular ) )
                           ) {
                            ActorInstanceSubData.SecondsDuringCurrentMaximumAngularTurn = 0;
                            ActorInstanceSubData.SecondsRemainingForPoorAngularTurn = TypeData.ActorSubData.SecondsRemainingForPoorAngularTurnAfterHit;
                            // Setting TimeToLive to 0 ends the entity's life on contact. This
                            // applies only to types flagged to expire when they return.
                            if ( TypeData.ActorSubData.TimeToLiveExpiresWhenHasReturnedToCreator )
                                ActorInstanceSubData.TimeToLive = 0; //immediately disappear
                        }
                        // This case uses a 200-pixel radius instead of 10. There is no null check
                        // on the target here because the 100000 default already fails the distance
                        // test.
                        if ( pursuingTargetDistance < 200 && !canFly || ActorInstanceSubData.SecondsRemainingForPoorAngularTurn > 0 ) { //a particular case with Zythers. Sort of a hack. Maybe they are actually intelligent? :D
                            mayChangeDirection = false;
                            pursuingAI = false;
                        }
                    }
                }
                break;

            case MonsterAIType.NonPursuing:
            case MonsterAIType.NonPursuingFiresAtSkyboundEnemiesOnly: {
                    // The entity pursues, so the handler's pursuit path runs, but it may not
                    // change direction and keeps facing the way it was already going.
                    pursuingAI = true;
                    mayChangeDirection = false;
                }
                break;

            case MonsterAIType.UnchangingDirection: {
                    pursuingAI = true;
                    mayChangeDirection = false;
                    // Pushing the wander timer far ahead keeps the entity from choosing a new
                    // wander point while its direction is fixed.
                    ActorInstanceSubData.aiTimeRemainingBeforePickNextWanderPoint = 10000; //just get rid of this, since it won't ever move
                }
                break;
                     
            case MonsterAIType.WallCrawler: {
                    // None of the shared pursuit or wander steering applies here. This case builds
                    // its own deltas and queues them itself.
                    pursuingAI = false; //we're setting our own movement
                    mayChangeDirection = false;

                    // Every probe below is built from this one rectangle: thin boxes cut from its
                    // edges, or the whole rectangle shifted or expanded.
                    ZenmevelRectangle orig = GetCollisionRectangle( CollisionType.WithActor, CollisionFlavor.Regular );

                    bool moveWest = false;
                    bool moveEast = false;
                    bool moveUp = false;
                    bool moveDown = false;

                    // One scratch rectangle is reused for the four thin probes. Each probe sets
                    // all four fields, so no value leaks from the previous probe.
                    ZenmevelRectangle checkArea = new ZenmevelRectangle();

                    // With these set to 1, each thin probe is 1 pixel wide and 2 pixels tall, or
                    // the other way around, and straddles one edge of the collider at its center
                    // line.
                    int width = 1;
                    int height = 1;
                    int sideCheck = 1;
                    // This is a local copy of the facing. It is changed through the decision logic
                    // below and written back only after all of it has run.
                    WallCrawlerFacing facing = ActorInstanceSubData.WallCrawlerFacing;
                    bool checkOn = false;
                    bool checkUnder = false;
                    // FourDirection.Length marks a base direction that has not been chosen yet.
                    // The first frame picks West or East at random and keeps it from then on.
                    if ( ActorInstanceSubData.WallCrawlerBaseDirection == FourDirection.Length )
                        ActorInstanceSubData.WallCrawlerBaseDirection = Configuration.PermanentRandom.NextBool() ? FourDirection.West : FourDirection.East;

                    // This only runs on ground-level chunks wider or taller than 4 tiles. Within
                    // 256 pixels of either side the base direction is forced back toward the
                    // middle. For example, in a 2048-pixel-wide chunk, X = 1900 is past 1792, so
                    // the crawler turns West.
                    if ( CurrentChunk.GetIsGroundLevelChunk() && ( CurrentChunk.CurrentWidthInTiles > 4 || CurrentChunk.CurrentHeightInTiles > 4 ) ) {//if we're on a ground level chunk, then we turn around when near the edge
                        if ( CurrentLocation.X < 256 )
                            ActorInstanceSubData.WallCrawlerBaseDirection = FourDirection.East;
                        else if ( CurrentLocation.X > CurrentChunk.CurrentWidthInPixels - 256 )
                            ActorInstanceSubData.WallCrawlerBaseDirection = FourDirection.West;
                    }

                    // The base direction flips how every circumvention rule and facing choice
                    // below is read. The same physical move maps to floor or ceiling depending on
                    // it.
                    bool weSeekLeft = ActorInstanceSubData.WallCrawlerBaseDirection == FourDirection.West; //otherwise, it's east, since that's the only other possible value

                    //these checks are for if we're not overlapping at all. i.e. the guy is a little right of a horizontally-aligned tunnel
                    checkArea.X = orig.CenterX - sideCheck;
                    // Y = Bottom - 1 with height 2, so this probe straddles the bottom edge at the
                    // center column. checkUnder is true when solid ground touches the underside.
                    checkArea.Y = orig.Bottom - height;
                    checkArea.Width = width;
                    checkArea.Height = height + sideCheck;
                    // Both flags are false for these thin probes. The shifted-rectangle probes
                    // below use other flag combinations, and the results are compared only between
                    // calls that differ in one flag.
                    checkUnder = CurrentChunk.GetDoesRectangleOverlapAnySolidGroundTiles( checkArea, false, false );

                    checkArea.X = orig.CenterX - sideCheck;
                    // This probe straddles the top edge at the center column, so checkOn is true
                    // when something solid touches the top.
                    checkArea.Y = orig.Top - sideCheck;
                    checkArea.Width = width;
                    checkArea.Height = height + sideCheck;
                    checkOn = CurrentChunk.GetDoesRectangleOverlapAnySolidGroundTiles( checkArea, false, false );

                    // This probe straddles the left edge at the center row. checkLeft blocks any
                    // circumvention to the left.
                    checkArea.X = orig.Left - sideCheck;
                    checkArea.Y = orig.CenterY - sideCheck;
                    checkArea.Width = width + sideCheck;
                    checkArea.Height = height;
                    bool checkLeft = CurrentChunk.GetDoesRectangleOverlapAnySolidGroundTiles( checkArea, false, false );

                    // This is the same kind of probe for the right side, starting one pixel inside
                    // Right. checkRight blocks circumvention to the right.
                    checkArea.X = orig.Right - height;
                    checkArea.Y = orig.CenterY - sideCheck;
                    checkArea.Width = width + sideCheck;
                    checkArea.Height = height;
                    bool checkRight = CurrentChunk.GetDoesRectangleOverlapAnySolidGroundTiles( checkArea, false, false );

                    //now for overlap cases. i.e. we have a foot in a ground tile, but that tile it's touching has space above it to move
                    DisplaySideType foundAngleAdd = DisplaySideType.None;
                    // angleFound is passed by reference to each angled-side lookup.
                    Tile angleFound = null;

                    // The whole collider is shifted 4 pixels in each direction with both flags
                    // true. These four results are the main signals for which side has something
                    // to crawl along.
                    bool checkCenterLeftDown = CurrentChunk.GetDoesRectangleOverlapAnySolidGroundTiles( orig.MoveDown( 4 ), true, true );
                    bool checkCenterLeftUp = CurrentChunk.GetDoesRectangleOverlapAnySolidGroundTiles( orig.MoveUp( 4 ), true, true );
                    bool checkCenterLeftLeft = CurrentChunk.GetDoesRectangleOverlapAnySolidGroundTiles( orig.MoveLeft( 4 ), true, true );
                    bool checkCenterLeftRight = CurrentChunk.GetDoesRectangleOverlapAnySolidGroundTiles( orig.MoveRight( 4 ), true, true );
                    // These repeat the left and right shifts with the first flag false. An overlap
                    // that shows up only when the first flag is true marks the overflow cases
                    // below.
                    bool checkCenterLeftNoAdvancedAngularsLeft = CurrentChunk.GetDoesRectangleOverlapAnySolidGroundTiles( orig.MoveLeft( 4 ), false, true );
                    bool checkCenterLeftNoAdvancedAngularsRight = CurrentChunk.GetDoesRectangleOverlapAnySolidGroundTiles( orig.MoveRight( 4 ), false, true );
                    bool checkOverflowLeft = checkCenterLeftLeft && !checkCenterLeftNoAdvancedAngularsLeft;
                    bool checkOverflowRight = checkCenterLeftRight && !checkCenterLeftNoAdvancedAngularsRight;
                    // Only the first angled side found is kept. The order is centre left, centre
                    // right, lower left, lower right, upper left, upper right, and each lookup is
                    // skipped once foundAngleAdd is no longer None.
                    if ( foundAngleAdd == DisplaySideType.None && checkOverflowLeft ) foundAngleAdd = CurrentChunk.GetSideTypeOverlappedByRectangleOverlapAngledGroundTiles( orig.MoveLeft( 4 ), ref angleFound );
                    if ( foundAngleAdd == DisplaySideType.None && checkOverflowRight ) foundAngleAdd = CurrentChunk.GetSideTypeOverlappedByRectangleOverlapAngledGroundTiles( orig.MoveRight( 4 ), ref angleFound );

                    // Despite the Up and Down in the names, these four probes are the collider
                    // moved down 4 and then left or right 4. The first pair uses both flags true,
                    // the second pair has the first flag false.
                    bool checkBottomLeftDown = CurrentChunk.GetDoesRectangleOverlapAnySolidGroundTiles( orig.MoveDown( 4 ).MoveLeft( 4 ), true, true );
                    bool checkBottomLeftUp = CurrentChunk.GetDoesRectangleOverlapAnySolidGroundTiles( orig.MoveDown( 4 ).MoveRight( 4 ), true, true );
                    bool checkBottomLeftLeft = CurrentChunk.GetDoesRectangleOverlapAnySolidGroundTiles( orig.MoveDown( 4 ).MoveLeft( 4 ), false, true );
                    bool checkBottomLeftRight = CurrentChunk.GetDoesRectangleOverlapAnySolidGroundTiles( orig.MoveDown( 4 ).MoveRight( 4 ), false, true );
                    // An overflow here is the same single-flag difference as at the centre,
                    // measured at the lower corners.
                    bool checkBottomLeftOverflowLeft = checkBottomLeftDown && !checkBottomLeftLeft;
                    bool checkBottomLeftOverflowRight = checkBottomLeftUp && !checkBottomLeftRight;
                    if ( foundAngleAdd == DisplaySideType.None && checkBottomLeftOverflowLeft ) foundAngleAdd = CurrentChunk.GetSideTypeOverlappedByRectangleOverlapAngledGroundTiles( orig.MoveDown( 4 ).MoveLeft( 4 ), ref angleFound );
                    if ( foundAngleAdd == DisplaySideType.None && checkBottomLeftOverflowRight ) foundAngleAdd = CurrentChunk.GetSideTypeOverlappedByRectangleOverlapAngledGroundTiles( orig.MoveDown( 4 ).MoveRight( 4 ), ref angleFound );

                    // This is the same set of four probes for the collider moved up 4 and left or
                    // right 4. They feed the upper-corner overflow checks and the up and down
                    // circumvention rules.
                    bool checkUpperLeftDown = CurrentChunk.GetDoesRectangleOverlapAnySolidGroundTiles( orig.MoveUp( 4 ).MoveLeft( 4 ), true, true );
                    bool checkUpperLeftUp = CurrentChunk.GetDoesRectangleOverlapAnySolidGroundTiles( orig.MoveUp( 4 ).MoveRight( 4 ), true, true );
                    bool checkUpperLeftLeft = CurrentChunk.GetDoesRectangleOverlapAnySolidGroundTiles( orig.MoveUp( 4 ).MoveLeft( 4 ), false, true );
                    bool checkUpperLeftRight = CurrentChunk.GetDoesRectangleOverlapAnySolidGroundTiles( orig.MoveUp( 4 ).MoveRight( 4 ), false, true );
                    bool checkUpperLeftOverflowLeft = checkUpperLeftDown && !checkUpperLeftLeft;
                    bool checkUpperLeftOverflowRight = checkUpperLeftUp && !checkUpperLeftRight;
                    if ( foundAngleAdd == DisplaySideType.None && checkUpperLeftOverflowLeft ) foundAngleAdd = CurrentChunk.GetSideTypeOverlappedByRectangleOverlapAngledGroundTiles( orig.MoveUp( 4 ).MoveLeft( 4 ), ref angleFound );
                    if ( foundAngleAdd == DisplaySideType.None && checkUpperLeftOverflowRight ) foundAngleAdd = CurrentChunk.GetSideTypeOverlappedByRectangleOverlapAngledGroundTiles( orig.MoveUp( 4 ).MoveRight( 4 ), ref angleFound );

                    bool foundCircumventionLeft = false;
                    bool foundCircumventionRight = false;
                    bool foundCircumventionUp = false;
                    bool foundCircumventionDown = false;

                    // A side is a candidate only when its thin edge probe is clear. Which shifted
                    // overlaps count as a reason to move that way depends on the base direction,
                    // so a west-seeking crawler reads left movement from the downward probes and
                    // an east-seeking one from the upward probes.
                    if ( !checkLeft ) {//moving left
                        if ( weSeekLeft ) {
                            if ( checkCenterLeftDown || checkBottomLeftDown )
                                foundCircumventionLeft = true;//we have SOMETHING stopping us of some sort. either the edge of the target surface, or an overlapping thing. try moving past
                        } else {
                            if ( checkCenterLeftUp || checkUpperLeftDown )
                                foundCircumventionLeft = true;//we have SOMETHING stopping us of some sort. either the edge of the target surface, or an overlapping thing. try moving past
                        }
                    }
                    if ( !checkRight ) {//moving right
                        if ( weSeekLeft ) {
                            if ( checkCenterLeftUp || checkUpperLeftUp )
                                foundCircumventionRight = true;//we have SOMETHING stopping us of some sort. either the edge of the target surface, or an overlapping thing. try moving past
                        } else {
                            if ( checkCenterLeftDown || checkBottomLeftUp )
                                foundCircumventionRight = true;//we have SOMETHING stopping us of some sort. either the edge of the target surface, or an overlapping thing. try moving past
                        }
                    }
                    // Up and down candidates use the probes with the first flag false, so only
                    // those overlaps justify turning vertically.
                    if ( !checkUnder ) {//moving down
                        if ( weSeekLeft ) {
                            if ( checkCenterLeftNoAdvancedAngularsRight || checkBottomLeftRight )
                                foundCircumventionDown = true;//we have SOMETHING stopping us of some sort. either the edge of the target surface, or an overlapping thing. try moving past
                        } else {
                            if ( checkCenterLeftNoAdvancedAngularsLeft || checkBottomLeftLeft )
                                foundCircumventionDown = true;//we have SOMETHING stopping us of some sort. either the edge of the target surface, or an overlapping thing. try moving past
                        }
                    }
                    if ( !checkOn ) {//moving up
                        if ( weSeekLeft ) {
                            if ( checkCenterLeftNoAdvancedAngularsLeft || checkUpperLeftLeft )
                                foundCircumventionUp = true;//we have SOMETHING stopping us of some sort. either the edge of the target surface, or an overlapping thing. try moving past
                        } else {
                            if ( checkCenterLeftNoAdvancedAngularsRight || checkUpperLeftRight )
                                foundCircumventionUp = true;//we have SOMETHING stopping us of some sort. either the edge of the target surface, or an overlapping thing. try moving past
                        }
                    }

                    // When no nearby surface justifies a move, the crawler searches 64 pixels out
                    // in the order up, left, right. If all of these fail it drops straight down
                    // with facing None, which the None case below handles on later frames.
                    if ( !foundCircumventionLeft && !foundCircumventionRight && !foundCircumventionDown && !foundCircumventionUp ) {//nothing right next to us, so look a bit farther out for a surface to crawl towards
                        if ( !checkOn && CurrentChunk.GetDoesRectangleOverlapAnySolidGroundTiles( orig.ExpandUp( 64 ), true, true ) )
                            moveUp = true;
                        else if ( !checkLeft && CurrentChunk.GetDoesRectangleOverlapAnySolidGroundTiles( orig.ExpandLeft( 64 ), true, true ) )
                            moveWest = true;
                        else if ( !checkRight && CurrentChunk.GetDoesRectangleOverlapAnySolidGroundTiles( orig.ExpandRight( 64 ), true, true ) )
                            moveEast = true;
                        else {
                            moveDown = true;
                            facing = WallCrawlerFacing.None;
                        }
                    } else {
                        // The previous direction is read from the stored deltas, and ties count as
                        // horizontal. For example, stored deltas of (0, 0) read as moving east,
                        // and (-3, 3) reads as moving west.
                        bool wasMovingHorizontally = Math.Abs( ActorInstanceSubData.TargetMovementDeltaX ) >= Math.Abs( ActorInstanceSubData.TargetMovementDeltaY );
                        bool wasMovingWest = wasMovingHorizontally && ActorInstanceSubData.TargetMovementDeltaX < 0;
                        bool wasMovingEast = wasMovingHorizontally && !wasMovingWest;
                        bool wasMovingUp = !wasMovingHorizontally && ActorInstanceSubData.TargetMovementDeltaY < 0;
                        bool wasMovingDown = !wasMovingHorizontally && !wasMovingUp;

                        //prefer to keep going the way we were already going
                        if ( wasMovingWest && foundCircumventionLeft )
                            moveWest = true;
                        else if ( wasMovingEast && foundCircumventionRight )
                            moveEast = true;
                        else if ( wasMovingUp && foundCircumventionUp )
                            moveUp = true;
                        else if ( wasMovingDown && foundCircumventionDown )
                            moveDown = true;
                        else {
                            // While descending a ceiling diagonal, up is removed as an option, so
                            // a turn from there cannot go back up.
                            switch ( ActorInstanceSubData.WallCrawlerFacing ) {
                                case WallCrawlerFacing.MovingDownWestOnCeiling:
                                case WallCrawlerFacing.MovingDownEastOnCeiling:
                                    foundCircumventionUp = false;
                                    break;
                            }
                            // From horizontal travel, a vertical turn is preferred, with up chosen
                            // over down when both exist. Only then does it fall back to right,
                            // then left.
                            if ( wasMovingWest || wasMovingEast ) {//we were going sideways, so turn onto a wall if we can
                                if ( foundCircumventionUp || foundCircumventionDown ) {
                                    if ( !foundCircumventionUp )
                                        moveDown = true;
                                    else
                                        moveUp = true;
                                } else if ( foundCircumventionRight )
                                    moveEast = true;
                                else if ( foundCircumventionLeft )
                                    moveWest = true;
                            } else {//we were going up or down, so turn onto a floor or ceiling if we can
                                if ( foundCircumventionLeft || foundCircumventionRight ) {
                                    // When both sides are candidates and the base direction is
                                    // East, the current facing decides. Coming down the west wall
                                    // or up-west on the floor goes west, and every other facing
                                    // goes east.
                                    if ( foundCircumventionLeft && foundCircumventionRight ) {
                                        if ( ActorInstanceSubData.WallCrawlerBaseDirection == FourDirection.East ) {
                                            switch ( ActorInstanceSubData.WallCrawlerFacing ) {
                                                case WallCrawlerFacing.MovingDownOnWestWall:
                                                case WallCrawlerFacing.MovingUpWestOnFloor:
                                                    moveWest = true;
                                                    break;
                                                default:
                                                    moveEast = true;
                                                    break;
                                            }
                                        }
                                    } else if ( !foundCircumventionLeft )
                                        moveEast = true;
                                    else
                                        moveWest = true;
                                } else if ( foundCircumventionUp )
                                    moveUp = true;
                                else if ( foundCircumventionDown )
                                    moveDown = true;
                            }
                        }

                        // Each chosen direction is turned into a facing, and the base direction
                        // decides which surface it is. Moving west reads as floor for a west
                        // seeker and as ceiling for an east seeker. This mapping must agree with
                        // the case lists in the angle switch below.
                        if ( moveWest ) {
                            if ( weSeekLeft )
                                facing = WallCrawlerFacing.MovingWestOnFloor;
                            else
                                facing = WallCrawlerFacing.MovingWestOnCeiling;
                        } else if ( moveEast ) {
                            if ( weSeekLeft )
                                facing = WallCrawlerFacing.MovingEastOnCeiling;
                            else
                                facing = WallCrawlerFacing.MovingEastOnFloor;
                        } else if ( moveUp ) {
                            if ( weSeekLeft )
                                facing = WallCrawlerFacing.MovingUpOnWestWall;
                            else
                                facing = WallCrawlerFacing.MovingUpOnEastWall;
                        } else if ( moveDown ) {
                            if ( weSeekLeft )
                                facing = WallCrawlerFacing.MovingDownOnEastWall;
                            else
                                facing = WallCrawlerFacing.MovingDownOnWestWall;
                        }
                    }

                    // Diagonal moves are tracked apart from cardinal ones. The delta step checks
                    // diagonals first, so a diagonal flag overrides any cardinal flag still set.
                    bool moveDownWest = false;
                    bool moveDownEast = false;
                    bool moveUpWest = false;
                    bool moveUpEast = false;

                    //see if it's just the case that we should follow an angled direction
                    switch ( foundAngleAdd ) {
                        case DisplaySideType.NWAngled: {
                                switch ( facing ) {
                                    case WallCrawlerFacing.MovingWestOnFloor:
                                    case WallCrawlerFacing.MovingDownOnEastWall:
                                    case WallCrawlerFacing.MovingDownOnWestWall: {
                                            facing = WallCrawlerFacing.MovingDownWestOnFloor;
                                            moveDownWest = true;
                                        }
                                        break;

                                    case WallCrawlerFacing.MovingEastOnFloor:
                                    case WallCrawlerFacing.MovingWestOnCeiling:
                                    case WallCrawlerFacing.MovingUpOnEastWall: {
                                            facing = WallCrawlerFacing.MovingUpEastOnFloor;
                                            moveUpEast = true;
                                        }
                                        break;

                                    case WallCrawlerFacing.MovingUpOnWestWall: {
                                            // Climbing the west wall onto an NW angle turns east
                                            // onto the floor, but only when both lower-corner
                                            // probes with the first flag false are clear.
                                            // Otherwise the climb continues.
                                            if ( !checkBottomLeftLeft && !checkBottomLeftRight ) {
                                                facing = WallCrawlerFacing.MovingEastOnFloor;
                                                moveEast = true;
                                                moveUp = false;
                                            }
                                        }
                                        break;
                                }
                            }
                            break;

                        case DisplaySideType.NEAngled: {
                                switch ( facing ) {
                                    case WallCrawlerFacing.MovingEastOnFloor:
                                    case WallCrawlerFacing.MovingDownOnEastWall:
                                    case WallCrawlerFacing.MovingDownOnWestWall: {
                                            facing = WallCrawlerFacing.MovingDownEastOnFloor;
                                            moveDownEast = true;
                                        }
                                        break;

                                    case WallCrawlerFacing.MovingEastOnCeiling:
                                    case WallCrawlerFacing.MovingWestOnFloor:
                                    case WallCrawlerFacing.MovingUpOnWestWall: {
                                            facing = WallCrawlerFacing.MovingUpWestOnFloor;
                                            moveUpWest = true;
                                        }
                                        break;

                                    case WallCrawlerFacing.MovingUpOnEastWall: {
                                            // This mirrors the NW wall case: climbing the east
                                            // wall onto an NE angle turns west onto the floor when
                                            // both lower-corner probes are clear.
                                            if ( !checkBottomLeftLeft && !checkBottomLeftRight ) {
                                                facing = WallCrawlerFacing.MovingWestOnFloor;
                                                moveWest = true;
                                                moveUp = false;
                                            }
                                        }
                                        break;
                                }
                            }
                            break;

                        case DisplaySideType.SWAngled: {
                                moveUp = false;
                                moveDown = false;
                                moveWest = false;
                                moveEast = false;
                                switch ( facing ) {
                                    case WallCrawlerFacing.MovingEastOnCeiling:
                                    case WallCrawlerFacing.MovingDownOnEastWall:
                                    case WallCrawlerFacing.MovingDownOnWestWall: {
                                            facing = WallCrawlerFacing.MovingDownEastOnCeiling;
                                            moveDownEast = true;
                                        }
                                        break;

                                    case WallCrawlerFacing.MovingEastOnFloor:
                                    case WallCrawlerFacing.MovingWestOnCeiling:
                                    case WallCrawlerFacing.MovingUpOnEastWall: {
                                            facing = WallCrawlerFacing.MovingUpWestOnCeiling;
                                            moveUpWest = true;
                                        }
                                        break;

                                    // On an SW angle, a crawler heading west along the floor
                                    // reverses to east on the ceiling. Both cardinal flags are set
                                    // explicitly because they were cleared above.
                                    case WallCrawlerFacing.MovingWestOnFloor: {
                                            facing = WallCrawlerFacing.MovingEastOnCeiling;
                                            moveWest = false;
                                            moveEast = true;
                                        }
                                        break;

                                    case WallCrawlerFacing.MovingUpOnWestWall: {
                                            // The upper-corner probes with the first flag false
                                            // decide whether a west-wall climber can step onto the
                                            // ceiling heading west.
                                            if ( !checkUpperLeftLeft && !checkUpperLeftRight ) {
                                                facing = WallCrawlerFacing.MovingWestOnCeiling;
                                                moveWest = true;
                                                moveUp = false;
                                            }
                                        }
                                        break;
                                }
                            }
                            break;

                        case DisplaySideType.SEAngled: {
                                moveUp = false;
                                moveDown = false;
                                moveWest = false;
                                moveEast = false;
                                switch ( facing ) {
                                    case WallCrawlerFacing.MovingWestOnCeiling:
                                    case WallCrawlerFacing.MovingDownOnEastWall:
                                    case WallCrawlerFacing.MovingDownOnWestWall: {
                                            facing = WallCrawlerFacing.MovingDownWestOnCeiling;
                                            moveDownWest = true;
                                        }
                                        break;

                                    case WallCrawlerFacing.MovingEastOnCeiling:
                                    case WallCrawlerFacing.MovingWestOnFloor:
                                    case WallCrawlerFacing.MovingUpOnWestWall: {
                                            facing = WallCrawlerFacing.MovingUpEastOnCeiling;
                                            moveUpEast = true;
                                        }
                                        break;

                                    // This mirrors the SW reversal: heading east on the floor over
                                    // an SE angle becomes heading west on the ceiling.
                                    case WallCrawlerFacing.MovingEastOnFloor: {
                                            facing = WallCrawlerFacing.MovingWestOnCeiling;
                                            moveWest = true;
                                            moveEast = false;
                                        }
                                        break;

                                    case WallCrawlerFacing.MovingUpOnEastWall: {
                                            if ( !checkUpperLeftLeft && !checkUpperLeftRight ) {
                                                facing = WallCrawlerFacing.MovingEastOnCeiling;
                                                moveEast = true;
                                                moveUp = false;
                                            }
                                        }
                                        break;
                                }
                            }
                            break;

                        // This branch runs when no angle was found this frame. Diagonal facings
                        // left over from an earlier angle are brought back to flat travel, and
                        // wall climbs keep going up.
                        default: {
                                switch ( facing ) {
                                    case WallCrawlerFacing.MovingUpOnEastWall:
                                    case WallCrawlerFacing.MovingUpOnWestWall:
                                    case WallCrawlerFacing.MovingDownEastOnFloor: 
                                    case WallCrawlerFacing.MovingDownWestOnFloor:
                                    case WallCrawlerFacing.MovingUpEastOnFloor:
                                    case WallCrawlerFacing.MovingUpWestOnFloor:
                                    case WallCrawlerFacing.MovingUpWestOnCeiling:
                                    case WallCrawlerFacing.MovingUpEastOnCeiling:
                                    case WallCrawlerFacing.MovingDownWestOnCeiling:
                                    case WallCrawlerFacing.MovingDownEastOnCeiling: { //clean these up
                                            // Every movement flag is cleared first, so earlier
                                            // choices for these facings do not combine with the
                                            // cleanup move below.
                                            moveUp = false;
                                            moveDown = false;
                                            moveWest = false;
                                            moveEast = false;
                                            moveDownWest = false;
                                            moveDownEast = false;
                                            moveUpWest = false;
                                            moveUpEast = false;
                                            switch ( facing ) {
                                                case WallCrawlerFacing.MovingDownEastOnFloor:
                                                case WallCrawlerFacing.MovingUpEastOnFloor: {
                                                        facing = WallCrawlerFacing.MovingEastOnFloor;
                                                        // The facing becomes flat, but this frame still
                                                        // moves diagonally down-east to finish leaving the
                                                        // slope. With a rate of 3, the deltas become (3, 3).
                                                        moveDownEast = true;
                                                        break;
                                                    }
                                                case WallCrawlerFacing.MovingDownEastOnCeiling: {
                                                        facing = WallCrawlerFacing.MovingEastOnCeiling;
                                                        moveUpEast = true;
                                                        break;
                                                    }
                                                case WallCrawlerFacing.MovingUpEastOnCeiling: {
                                                        // This probes 6 pixels up and right with flags
                                                        // (true, false). If there is still overlap, the
                                                        // crawler keeps going up-east and counts as on the
                                                        // ceiling. If that space is clear, it switches to
                                                        // climbing with the west-wall facing.
                                                        if ( CurrentChunk.GetDoesRectangleOverlapAnySolidGroundTiles( orig.MoveUp( 6 ).MoveRight( 6 ), true, false ) ) {//if we push up farther than the original, does this clear out?
                                                            moveUpEast = true;
                                                            facing = WallCrawlerFacing.MovingEastOnCeiling;
                                                        } else {
                                                            moveUp = true;
                                                            facing = WallCrawlerFacing.MovingUpOnWestWall;
                                                        }
                                                        break;
                                                    }
                                                case WallCrawlerFacing.MovingDownWestOnCeiling: {
                                                        facing = WallCrawlerFacing.MovingWestOnCeiling;
                                                        moveUpWest = true;
                                                        break;
                                                    }
                                                case WallCrawlerFacing.MovingUpWestOnCeiling: {
                                                        // This is the west-side version of the ceiling
                                                        // check. If the up-left probe still overlaps, the
                                                        // crawler keeps going up-west on the ceiling.
                                                        // Otherwise it climbs with the east-wall facing.
                                                        if ( CurrentChunk.GetDoesRectangleOverlapAnySolidGroundTiles( orig.MoveUp( 6 ).MoveLeft( 6 ), true, false ) ) {//if we push up farther than the original, does this clear out?
                                                            moveUpWest = true;
                                                            facing = WallCrawlerFacing.MovingWestOnCeiling;
                                                        } else {
                                                            moveUp = true;
                                                            facing = WallCrawlerFacing.MovingUpOnEastWall;
                                                        }
                                                        break;
                                                    }
                                                case WallCrawlerFacing.MovingDownWestOnFloor:
                                                case WallCrawlerFacing.MovingUpWestOnFloor: {
                                                        facing = WallCrawlerFacing.MovingWestOnFloor;
                                                        moveDownWest = true;
                                                        break;
                                                    }

                                                case WallCrawlerFacing.MovingUpOnEastWall:
                                                case WallCrawlerFacing.MovingUpOnWestWall: {
                                                        // Wall-climb facings keep moving up. This flag was
                                                        // cleared above, so it has to be set again here.
                                                        moveUp = true;
                                                        break;
                                                    }
                                            }
                                        }
                                        break;

                                    case WallCrawlerFacing.None: {//starting point cases
                                            // A crawler with facing None that last crossed an NW
                                            // or NE angle replaces the fall chosen earlier with a
                                            // diagonal descent, down-east after NW and down-west
                                            // after NE. Any other stored angle keeps the flags
                                            // already chosen.
                                            if ( ActorInstanceSubData.LastWallCrawlerAngle != DisplaySideType.None ) { //if we're 'transitioning', i.e. we've found a new path
                                                switch ( ActorInstanceSubData.LastWallCrawlerAngle ) {
                                                    case DisplaySideType.NWAngled:
                                                    case DisplaySideType.NEAngled: {
                                                            moveUp = false;
                                                            moveDown = false;
                                                            moveWest = false;
                                                            moveEast = false;
                                                            moveDownWest = false;
                                                            moveDownEast = false;
                                                            moveUpWest = false;
                                                            moveUpEast = false;

                                                            switch ( ActorInstanceSubData.LastWallCrawlerAngle ) {
                                                                case DisplaySideType.NWAngled: {
                                                                        moveDownEast = true;
                                                                        break;
                                                                    }
                                                                case DisplaySideType.NEAngled: {
                                                                        moveDownWest = true;
                                                                        break;
                                                                    }
                                                            }
                                                        }
                                                        break;
                                                }
                                            }
                                        }
                                        break;
                                }
                            }
                            break;
                    }

                    // The facing is written back only now, after the angle and cleanup switches
                    // may have changed it, so the next frame starts from the final value.
                    ActorInstanceSubData.WallCrawlerFacing = facing;

                    // The deltas are rebuilt from zero. If no flag is set, the crawler's intended
                    // deltas become (0, 0).
                    targetMovementDeltaX = 0;
                    targetMovementDeltaY = 0;
                    wanderAI = true;

                    // Diagonals are checked first and cardinals after, so exactly one move wins.
                    // For example, with a rate of 3 and both moveDownWest and moveWest set, the
                    // result is (-3, 3).
                    if ( moveDownWest ) {
                        targetMovementDeltaX = -movementForEstimates;
                        targetMovementDeltaY = movementForEstimates;
                    } else if ( moveDownEast ) {
                        targetMovementDeltaX = movementForEstimates;
                        targetMovementDeltaY = movementForEstimates;
                    } else if ( moveUpWest ) {
                        targetMovementDeltaX = -movementForEstimates;
                        targetMovementDeltaY = -movementForEstimates;
                    } else if ( moveUpEast ) {
                        targetMovementDeltaX = movementForEstimates;
                        targetMovementDeltaY = -movementForEstimates;
                    } else if ( moveWest ) targetMovementDeltaX = -movementForEstimates;
                    else if ( moveEast ) targetMovementDeltaX = movementForEstimates;
                    else if ( moveUp ) targetMovementDeltaY = -movementForEstimates;
                    else if ( moveDown ) targetMovementDeltaY = movementForEstimates;

                    // The stored angle is only ever replaced by a found angle and is never cleared
                    // here. It survives flat stretches and drives the None-facing transition
                    // above.
                    if ( foundAngleAdd != DisplaySideType.None )//if we're on an angle, keep track of this so we keep going the right way
                        ActorInstanceSubData.LastWallCrawlerAngle = foundAngleAdd;

                    // A command is queued only when the new deltas differ exactly from the stored
                    // ones. Repeating the same direction every frame does not queue duplicate
                    // commands.
                    if ( ActorInstanceSubData.TargetMovementDeltaX != targetMovementDeltaX ||
                         ActorInstanceSubData.TargetMovementDeltaY != targetMovementDeltaY ) { //if we're actually setting a different delta/direction, then queue the new command
                        QueueMovementCommand( targetMovementDeltaX, targetMovementDeltaY, false );
                    }

                    // The shared CheckForAIMovementOrdersInner is skipped for wall crawlers. None
                    // of the flags set earlier in this method affect them.
                    return;
                }

            case MonsterAIType.PureHorizontalUnchangingDirectionFlier: {
                    pursuingAI = true;
                    mayChangeDirection = false;
                    ActorInstanceSubData.aiTimeRemainingBeforePickNextWanderPoint = 10000; //just get rid of this, since it won't ever move
                    // Gravity is left out of the horizontal target delta only, so the entity keeps
                    // a fixed heading on that axis.
                    applyHorizontalGravityAsTargetDelta = false;
                }
                break;
                             
            case MonsterAIType.PureVerticalUnchangingDirectionFlier: {
                    pursuingAI = true;
                    mayChangeDirection = false;
                    ActorInstanceSubData.aiTimeRemainingBeforePickNextWanderPoint = 10000; //just get rid of this, since it won't ever move
                    // This is the vertical counterpart: gravity stays out of the vertical target
                    // delta.
                    applyVerticalGravityAsTargetDelta = false;
                }
                break;

            case MonsterAIType.UnchangingDirectionWithOnGroundNonAttacker: { //FwooFwoo uses this
                    // The entity takes the pursuit path only while it stands on solid ground, and
                    // it never changes direction.
                    pursuingAI = ActorInstanceSubData.IsStandingOnSolidGround;
                    mayChangeDirection = false;
                    ActorInstanceSubData.aiTimeRemainingBeforePickNextWanderPoint = 10000; //just get rid of this, since it won't ever move
                }
                break;

            case MonsterAIType.LinearFlying: { //The dummy-simple linear flyer that just moves straight across, in whatever direction it was last going
                    pursuingAI = true;
                    mayChangeDirection = false;
                    ActorInstanceSubData.aiTimeRemainingBeforePickNextWanderPoint = 10000; //just get rid of this, since it won't ever move
                    applyVerticalGravityAsTargetDelta = false;
                    applyHorizontalGravityAsTargetDelta = false;
                    // The collider is checked against the chunk's horizontal edges with a 10-pixel
                    // margin.
                    ZenmevelRectangle thisCollider = GetCollisionRectangle( CollisionType.WithActor, CollisionFlavor.Regular );

                    //make sure it stays inside the chunk
                    if ( thisCollider.X <= 10) {
                        // The sign is flipped only when still heading toward the edge. This keeps
                        // the entity from flipping back and forth while it is inside the margin.
                        // For example, a stored X delta of -2 becomes 2 at the left edge.
                        if ( ActorInstanceSubData.TargetMovementDeltaX < 0 ) ActorInstanceSubData.TargetMovementDeltaX = ActorInstanceSubData.TargetMovementDeltaX * -1;
                    } else if ( thisCollider.Right >=CurrentChunk.CurrentWidthInPixels - 10) {
                        if ( ActorInstanceSubData.TargetMovementDeltaX > 0 ) ActorInstanceSubData.TargetMovementDeltaX = ActorInstanceSubData.TargetMovementDeltaX * -1;
                    }
                }
                break;

            case MonsterAIType.LinearFlyingDiving: { //Like the above, but will also try to move to align with the chosen target's Y as quickly as it can
                    pursuingAI = true;
                    mayChangeDirection = false;
                    applyHorizontalGravityAsTargetDelta = false;
                    applyVerticalGravityAsTargetDelta = false;
                    // Marks these deltas as a direct override for the shared handler.
                    // angleOverrideHorizontalMovementDelta is signed from the target's vertical
                    // position and scaled by the type's OverridingDYYMovementMultiplier.
                    thisIsDirectOverride = true;
                    if ( ActorInstanceSubData.PursuingTarget != null ) {
                        // A target with a smaller Y gives a negative value and a larger Y gives a
                        // positive one. With no target, or an equal Y, the value stays 0.
                        if ( ActorInstanceSubData.PursuingTarget.CurrentLocation.Y < CurrentLocation.Y )
                            angleOverrideHorizontalMovementDelta = -movementForEstimates * TypeData.ActorSubData.OverridingDYYMovementMultiplier;
                        else if ( ActorInstanceSubData.PursuingTarget.CurrentLocation.Y > CurrentLocation.Y )
                            angleOverrideHorizontalMovementDelta = movementForEstimates * TypeData.ActorSubData.OverridingDYYMovementMultiplier;
                    }
                    ActorInstanceSubData.aiTimeRemainingBeforePickNextWanderPoint = 10000; //just get rid of this, since it won't ever move
                    ZenmevelRectangle thisCollider = GetCollisionRectangle( CollisionType.WithActor, CollisionFlavor.Regular );

                    //make sure it stays inside the chunk
                    if ( thisCollider.X <= 10) {
                        // This is the same edge bounce as LinearFlying, applied after the override
                        // value has been chosen.
                        if ( ActorInstanceSubData.TargetMovementDeltaX < 0 ) ActorInstanceSubData.TargetMovementDeltaX = ActorInstanceSubData.TargetMovementDeltaX * -1;
                    } else if ( thisCollider.Right >=CurrentChunk.CurrentWidthInPixels - 10) {
                        if ( ActorInstanceSubData.TargetMovementDeltaX > 0 ) ActorInstanceSubData.TargetMovementDeltaX = ActorInstanceSubData.TargetMovementDeltaX * -1;
                    }
                }
                break;

            case MonsterAIType.NonMovementSetting: { //AI that doesn't actually move, including melee mobs
                    // With this flag set the entity always takes the pursuit path.
                    if ( ActorInstanceSubData.aiNonMovementSettingMelee_MayDoCheckMoveUntilActuallyMoves ) { //basically, this is meant to be a sleep if we can't see anyone, and a wake up if we suddenly can; meleers have that logic elsewhere
                        pursuingAI = true;
                    } else {
                        // Otherwise pursuit is used only when
                        // CalculateCanWalkOrJumpUpInTargetDirection returns false for the current
                        // target direction.
                        pursuingAI = !CalculateCanWalkOrJumpUpInTargetDirection( false );
                    }
                    mayChangeDirection = false;
                    ActorInstanceSubData.aiTimeRemainingBeforePickNextWanderPoint = 10000; //just get rid of this, since it won't ever move
                }
                break;

            case MonsterAIType.NPCGeneral: {
                    bool oneOfFoundTargetIsNear = false;
                    // Every player account is scanned. Accounts with no controlled entity, in
                    // another chunk, invincible this frame, or counted as absent for targeting are
                    // skipped. The first one within 100 of Mat.VeryBasicWrongRange stops the scan.
                    for ( int i = 0; i < World.Instance.AllPlayerAccounts.Count; i++ ) {
                        PlayerAccount account = World.Instance.AllPlayerAccounts[i];
                        GameEntity creatureOfTarget = account.CurrentlyControlledEntity;
                        if ( creatureOfTarget == null )
                            continue;//this guy is dead, not sure we're in the right chunk with him
                        if ( creatureOfTarget.CurrentChunk != this.CurrentChunk )
                            continue; //different chunks. That's fine
                        if ( creatureOfTarget.ActorInstanceSubData.IsInvincibleThisFrame || creatureOfTarget.GetIsConsideredAbsentFromChunk( AbsenteeType.MostPessimisticForTargeting ) )
                            continue; //can't target this guy anyhow. he's eg invincible, not inside our game anymore, etc
                        double dist = Mat.VeryBasicWrongRange( CurrentLocation, creatureOfTarget.CurrentLocation );
                        if ( dist <= 100.0 ) {
                            oneOfFoundTargetIsNear = true;
                            break;
                        }
                    }
                    if ( oneOfFoundTargetIsNear ) {
                        // Colliding with an entity that offers an interaction cancels the "player
                        // is near" pause.
                        if ( GetCollidingEntityWithInteractionPossibility() != null ) {
                            oneOfFoundTargetIsNear = false;
                        }
                    }
                    if ( oneOfFoundTargetIsNear ) {
                        // Colliding with another NPC within 100 cancels the pause only while this
                        // entity is moving horizontally. This way the two do not both stop in an
                        // overlap.
                        if ( GetCollidingNPC( true, 100 ) != null ) {
                            if ( ActorInstanceSubData.CurrentMovementRateX != 0 ) {
                                oneOfFoundTargetIsNear = false;
                            }
                        }
                    }
                    if ( oneOfFoundTargetIsNear ) {//note: this WILL cause them to somewhat change direction as they stop walking
                        // A zero rate makes every delta the shared handler builds from it zero,
                        // while the direction the entity last chose stays as it was.
                        movementForEstimates = 0;
                        //below this, the guy will walk with whatever he is currently walking towards, but his animation will be standing
                    }
                    // This is set whether or not a player is near, so NPCGeneral always runs the
                    // shared pursuit logic.
                    pursuingAI = true;
                }
                break;

            case MonsterAIType.PathingFlying:
            case MonsterAIType.NPCPathingFollower: {
                    wanderAI = true;
                    // The path is rebuilt when it is missing, empty or its timer has run out, and
                    // only when there is a target. Without a target the old path is kept and the
                    // timer keeps counting down.
                    if ( ( ActorInstanceSubData.PathToTargetEntity == null || ActorInstanceSubData.PathToTargetEntity.Count == 0 ||
                         ActorInstanceSubData.TimeSinceLastPathToTargetEntityCheck <= 0 ) &&
                        ActorInstanceSubData.PursuingTarget != null ) {

                        // Resetting the timer to 1 spaces out rebuilds. The else branch subtracts
                        // GameDeltaTime each frame until it reaches 0 or less.
                        ActorInstanceSubData.TimeSinceLastPathToTargetEntityCheck = 1;

                        ZenmevelPoint selfCenter = CalculateCenterOfMass( 0 );
                        ZenmevelPoint targetCenter = ActorInstanceSubData.PursuingTarget.CalculateCenterOfMass( 0 );
                        // The goal point is raised above the target's centre of mass, by 20 for
                        // followers and 10 for fliers. Smaller Y is treated as up elsewhere in
                        // this method.
                        if ( monsterAI == MonsterAIType.NPCPathingFollower )
                            targetCenter.Y = targetCenter.Y - 20;
                        else
                            targetCenter.Y = targetCenter.Y - 10;
                        // The path is searched from the tile under this entity's centre of mass to
                        // the tile under the raised target point.
                        ActorInstanceSubData.FindShortestPathBetweenTilesNonSim( CurrentChunk.GetTileAtPoint( selfCenter.X, selfCenter.Y ), CurrentChunk.GetTileAtPoint( targetCenter.X, targetCenter.Y ), this, ActorInstanceSubData.PursuingTarget );
                    } else {//otherwise, decrement timer
                        ActorInstanceSubData.TimeSinceLastPathToTargetEntityCheck -= Game.Instance.GameDeltaTime;
                    }

                    // Without a usable path, or while the poor-turn timer runs, the case falls
                    // back to homing pursuit for this frame.
                    if ( ActorInstanceSubData.PathToTargetEntity == null || ActorInstanceSubData.PathToTargetEntity.Count == 0 ||
                         ActorInstanceSubData.SecondsRemainingForPoorAngularTurn > 0 ) { //we basically need to resort to another AI type right now?
                        pursuingAI = true;
                        updateHomingMode = true;
                    }

                    //if we have a path, force following that
                    if ( ActorInstanceSubData.PathToTargetEntity != null && ActorInstanceSubData.PathToTargetEntity.Count > 0 && ActorInstanceSubData.SecondsRemainingForPoorAngularTurn <= 0 ) {
                        // Following a path clears both the homing state and the lock on the chase
                        // target, so the shared handler does not steer against the path.
                        ActorInstanceSubData.IsLockedOntoChaseTargetUntilWeDie = false;
                        ActorInstanceSubData.IsCurrentlyHoming = false;
                        Tile nextTile = ActorInstanceSubData.PathToTargetEntity[0];
                        // The entity aims 32 pixels right and down from the next tile's top-left
                        // corner.
                        int wantX = nextTile.LeftInWorldCoordinates + 32;
                        int wantY = nextTile.TopInWorldCoordinates + 32;
                        ZenmevelPoint selfCenter = CalculateCenterOfMass( 0 );
                        // The arrival radius is 30 while more tiles remain and 10 for the final
                        // tile. For example, with 3 tiles left and a distance of 25, the first
                        // tile is removed and the next one becomes the aim.
                        if ( Mat.ApproxDistanceBetweenPointsFast( wantX, wantY, selfCenter.X, selfCenter.Y ) <= ( ActorInstanceSubData.PathToTargetEntity.Count > 1 ? 30 : 10 ) ) {
                            ActorInstanceSubData.PathToTargetEntity.RemoveAt( 0 );
                            if ( ActorInstanceSubData.PathToTargetEntity.Count > 0 ) {
                                nextTile = ActorInstanceSubData.PathToTargetEntity[0];
                                wantX = nextTile.LeftInWorldCoordinates + 32;
                                wantY = nextTile.TopInWorldCoordinates + 32;
                            } else
                                nextTile = null;
                        }
                        // When the final tile has just been reached, nextTile is null and no
                        // deltas or wander point are set this frame.
                        if ( nextTile != null ) {//it's important to recheck here in case we cleared the last tile
                            // Only the sign of the offset is used on each axis, so an off-axis
                            // goal moves at the full rate on both axes at once.
                            if ( wantX < selfCenter.X ) {
                                targetMovementDeltaX = -movementForEstimates;
                            } else if ( wantX > selfCenter.X ) {
                                targetMovementDeltaX = movementForEstimates;
                            } else {
                                targetMovementDeltaX = 0;
                            }
                            if ( wantY < selfCenter.Y ) {
                                targetMovementDeltaY = -movementForEstimates;
                            } else if ( wantY > selfCenter.Y ) {
                                targetMovementDeltaY = movementForEstimates;
                            } else {
                                targetMovementDeltaY = 0;
                            }
                            // The chosen tile point is also stored as the wander point.
                            ActorInstanceSubData.SetAIWanderPoint( this, ZenmevelPoint.Create( wantX, wantY ) );
                        }
                    }
                }
                break;

            case MonsterAIType.PursuingOrStationaryNonAttacker: { //like eg Increasers or Recruitables, will sit still until a target comes by, then run after them
                    updateHomingMode = true;
                    // The entity pursues when it has a target. Without one, it stops homing and
                    // wanders with zero deltas, as in PursuingOrStationary.
                    pursuingAI = (ActorInstanceSubData.PursuingTarget != null);
                    AbilityType useTouchRangeAbility = AbilityType.None;
                    // Both listed drop types keep AbilityType.None, and so does every other type
                    // through the default value.
                    switch ( this.TypeData.FinalType ) {
                        case GameEntityType.MinorHealingAttractiveDrop:
                            useTouchRangeAbility = AbilityType.None; //No longer healing kits
                            break;
                        case GameEntityType.MinorAttractiveAmmoDrop:
                            useTouchRangeAbility = AbilityType.None; //No longer ammo refill kits
                            break;
                    }
                    if ( AI_ShouldUseTouchRangeAbility( ActorInstanceSubData.PursuingTarget, useTouchRangeAbility ) ) {
                        // The ability is queued on the target's chunk, with the target and this
                        // entity as the two participants.
                        ActorInstanceSubData.PursuingTarget.CurrentChunk.QueueAbilityUse( QueuedAbilityUse.Create( ActorInstanceSubData.PursuingTarget,this, Ability.Create( useTouchRangeAbility ) ) );
                    }
                    if ( ActorInstanceSubData.PursuingTarget == null ) {
                        ActorInstanceSubData.IsCurrentlyHoming = false;
                        wanderAI = true;
                        targetMovementDeltaX = 0;
                        targetMovementDeltaY = 0;
                    }
                }
                break;

            case MonsterAIType.ChangeForm: {
                    // The form-change ability is built with the form from the current behavior and
                    // is tried at once instead of waiting in a queue.
                    QueuedAbilityUse queuedAbilityUse = QueuedAbilityUse.Create( PrimaryKeyID, Ability.Create( AbilityType.NonPlayerChangeForm ) );
                    queuedAbilityUse.TargetEntityType = ActorInstanceSubData.aiCurrentBehavior.ChangesIntoForm;
                    this.TryToUseAbility( queuedAbilityUse );
                    mayChangeDirection = false;
                    pursuingAI = false;
                }
                break;
        }
        // Arguments are passed by position, and ignorePoorAngularTurn comes before
        // angleOverrideVerticalMovementDelta. Any change to the callee's parameters has to keep
        // this order in step.
        CheckForAIMovementOrdersInner(targetMovementDeltaX, targetMovementDeltaY, addLastStationaryMovementRate, movementForEstimates, wanderAI, pursuingAI, mayChangeDirection, updateHomingMode, applyHorizontalGravityAsTargetDelta, applyVerticalGravityAsTargetDelta, thisIsDirectOverride, angleOverrideHorizontalMovementDelta, ignorePoorAngularTurn, angleOverrideVerticalMovementDelta, canFly, monsterAI);
    }
    #endregion
}

using System;
using UnityEngine;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.IO;

//VERY IMPORTANT: if you would like to save any current data on this object... alter functions in CampaignSaveData, especially the Similarity check

public partial class GameEntity
{
    public void CreateFloatingTextForMinorEventAtWeakspot( string Text, Color Color, float MovementSpeedY, float TimeToLive, int WeakspotIndex )
    {
        if ( Text == "" || Text == null || CurrentChunk == null ) return;
        // An out of range or missing weakspot falls back to ordinary floating text over the entity
        // instead of failing.
        if ( this.TypeData.ActorSubData == null || this.TypeData.ActorSubData.Weakspots == null || this.TypeData.ActorSubData.Weakspots.Count <= WeakspotIndex || WeakspotIndex < 0 )
        {
            this.CreateFloatingTextForMinorEvent( Text, Color, MovementSpeedY );
            return;
        }
        Weakspot ws = this.TypeData.ActorSubData.Weakspots[WeakspotIndex];
        NonSimFloatingText text = NonSimFloatingText.Create( Text, BitmapFontType.CasinoHandwriting, 12f, MovementSpeedY, TimeToLive, DrawLayer.PreGUI_IngameFloatingText );
        // Text is centred on the weakspot's rectangle as it applies to this entity.
        text.LocationCenter = ws.GetEffectiveRectangle( this ).CalculateCenterPoint().ToVector2();
        text.Color = Color;
        CurrentChunk.NonSimFloatingTexts.Add( text );
    }

    public int GetMainImageOffsetY()
    {
        int originalYToUse = GetMainImageOffsetYInternal();
        // Zero and an unscaled entity return the raw offset; otherwise scale then round, so an
        // offset of 7 at scale 1.5 becomes 10.5, which rounds to 10.
        if ( originalYToUse == 0 || CurrentScaleSim == 1f ) return originalYToUse;
        return Mathf.RoundToInt( ( ( float )originalYToUse ) * CurrentScaleSim );
    }
    private int GetMainImageOffsetYInternal()
    {
        int originalYToUse = this.TypeData.MainImageOffset.Y;
        // The extra inside offset applies only when the chunk belongs to a dungeon node that is
        // marked interior.
        if ( this.TypeData.ExtraImageOffsetWhenInside != 0 && this.CurrentChunk != null && this.CurrentChunk.Metadata != null && this.CurrentChunk.Metadata.DungeonNode != null && this.CurrentChunk.Metadata.DungeonNode.Dungeon != null && this.CurrentChunk.Metadata.DungeonNode.IsInterior )
            originalYToUse += this.TypeData.ExtraImageOffsetWhenInside;
        return originalYToUse;
    }

    public int GetMainImageOffsetX()
    {
        if ( this.TypeData.MainImageOffset.X == 0 ) return 0;
        if ( CurrentScaleSim == 1f )
        {
            // Without actor data there is no facing, so the type's plain X offset is used.
            if ( this.ActorInstanceSubData == null )
                return this.TypeData.MainImageOffset.X;
            else
                return TypeData.GetMainImageOffsetX( this.ActorInstanceSubData.Facing );
        }
        else

        {
            //note that because the coordinates here are in pixels, if they are odd then they'll tend to draw at offsets that aren't exactly round
            if ( this.ActorInstanceSubData == null )
                return Mathf.RoundToInt( (float)(this.TypeData.MainImageOffset.X * CurrentScaleSim ));
            else
                return Mathf.RoundToInt( ( (float)TypeData.GetMainImageOffsetX ( this.ActorInstanceSubData.Facing) )* CurrentScaleSim );
        }
    }
    public void ConstructNonSerializedData( MersenneTwister ReconstructionRandom, int BaseRandomSeedToUseToReconstructNonSerializedData )
    {
        if ( this.TypeData.Category == GameEntityCategory.StaticObject )
        {
            // Reseeding from the base seed plus this entity's key gives each static object the
            // same flips on every load without saving them.
            ReconstructionRandom.ReinitializeWithSeed( BaseRandomSeedToUseToReconstructNonSerializedData + (int) this.PrimaryKeyID );
            GameEntityInstanceStaticObjectSubData data = this.StaticObjectInstanceSubData;
            // A forced flip wins over a random one; when neither is set the saved value is left as
            // it is.
            if ( TypeData.StaticObjectSubData.AlwaysFlipHorizontally )
                data.MirrorOnXAxis = true;
            else if ( TypeData.StaticObjectSubData.AllowedToRandomlyFlipHorizontally )
                data.MirrorOnXAxis = ReconstructionRandom.NextBool();
            if ( TypeData.StaticObjectSubData.AlwaysFlipVertically )
                data.MirrorOnYAxis = true;
            else if ( TypeData.StaticObjectSubData.AllowedToRandomlyFlipVertically )
                data.MirrorOnYAxis = ReconstructionRandom.NextBool();
        }

        // These draws follow the flip draws on the same generator, so changing how many NextBool
        // calls run above changes the rotations that come out here.
        if ( TypeData.MaxAdditionalRandomRotationDegrees > 0 )
            AdditionalRotationDegrees = ReconstructionRandom.NextFloat( 0, TypeData.MaxAdditionalRandomRotationDegrees );

        // With equal min and max the stored RotationSpeed is left untouched and no random number
        // is consumed.
        if ( TypeData.MinRandomRotationSpeed != TypeData.MaxRandomRotationSpeed )
            RotationSpeed = ReconstructionRandom.NextFloat( TypeData.MinRandomRotationSpeed, TypeData.MaxRandomRotationSpeed );
    }

    private void SetCurrentLocationInner( double NewX, double NewY, CollisionType CollisionType, bool CanCenterCamera, MovementType MovementType )
    {
        if ( CurrentChunk == null ) return;
        if ( NewX == CurrentLocationF.X && NewY == CurrentLocationF.Y ) return;
        // A collision check in progress may move this entity again through this method; those
        // nested calls return here so they do not stack.
        if ( hasPendingCollisionCheck )
        {
            //we are IN a collision check that has sent a PLUME of Sets to this particular spot. Basically debounce them!
            return;
        }
        double oldX = CurrentLocationF.X;
        double oldY = CurrentLocationF.Y;

        if ( MovementType == MovementType.ActorMovement )
        {
            /*
             * OK, based on our RunCollisionCheck and such, it looks like an effective max speed for in world movement is about 7.0 tiles per tick.
    There's no strong reason to NOT move at that speed - in fact, for small moves it's desirable to have the iterative approach that locates the
    exact point we are perfectly nestled up next to the collision susbtance. HOWEVER for larger movements this iterative approach actually starts to
    cause sim-loss when the game is going at full speed, at which point it starts RUBBERBANDING on multiple points. So, the key is to have that
    faster movement only be apparent at low speeds.
             * 
             */
            //we want actor movement to happen slowly enough that we actually check it
            int numLoops = 0;
            double stepX = 0;
            bool hitCollisionInX = false;
            
            // Move at most 5 units per step so RunCollisionCheck sees each stretch instead of
            // tunnelling through thin obstacles; a move of 12 runs as 5, 5, 2.
            do
            {
                numLoops++;
                stepX = NewX - CurrentLocationF.X;
                if ( stepX > 5d )
                    this.ActuallySetLocationX( CurrentLocationF.X + 5d );
                else if ( stepX < -5d )
                    this.ActuallySetLocationX( CurrentLocationF.X - 5d );
                else
                    this.ActuallySetLocationX( NewX );
                // Taken after the step and before the check, so any difference afterward is the
                // distance the collision check pushed the entity back.
                double oldXBeforeThisIteration = CurrentLocationF.X;
                hasPendingCollisionCheck = true;
                nextCollisionType = CollisionType;
                // oldX and oldY are passed by reference and shared across every iteration of both
                // loops, so the check may update the reference point between steps.
                this.RunCollisionCheck( ref oldX, ref oldY );

                // A push-back of more than 0.1 on X ends the X loop, leaving the entity against
                // what it hit.
                if ( Math.Abs( oldXBeforeThisIteration - CurrentLocationF.X ) > 0.1f )
                    hitCollisionInX = true;

                stepX = NewX - CurrentLocationF.X;
                // Hard cap of 31 iterations per axis so a check that keeps pushing the entity
                // cannot loop forever; the target may then be left unreached.
                if ( numLoops > 30 )
                {
                    break;
                    /***
                     * 
                     * We have done the math, and with only .1 needed for triggering and .001f for moving 5 at a time, we'd need to hit 500 tiles
                     * of obstacle next to each other to trip this! An unlikely case indeed.
                     * 
                     * Not only that, but that's only if in the world - these Sim loops are usually not quite that long if they are doing the proper
                     * axis-snapping - and actually to be honest they usually only do a few loops in the world.
                     * 
                     */
                }

            } while ( Math.Abs( stepX ) > .1f && !hitCollisionInX );
            // Y is stepped only after X has settled, so horizontal movement resolves against
            // obstacles first.
            numLoops = 0;
            double stepY = 0;
            bool hitCollisionInY = false;
            do
            {
                numLoops++;
                stepY = NewY - CurrentLocationF.Y;
                if ( stepY > 5d )
                    this.ActuallySetLocationY( CurrentLocationF.Y + 5d );
                else if ( stepY < -5d )
                    this.ActuallySetLocationY( CurrentLocationF.Y - 5d );
                else
                    this.ActuallySetLocationY( NewY );
                double oldYBeforeThisIteration = CurrentLocationF.Y;
                hasPendingCollisionCheck = true;
                nextCollisionType = CollisionType;
                this.RunCollisionCheck( ref oldX, ref oldY );
                // On a Y push-back the target becomes the current spot, which makes stepY zero and
                // ends the loop.
                if ( Math.Abs( oldYBeforeThisIteration - CurrentLocationF.Y  ) > 0.1f )
                    NewY = CurrentLocationF.Y; //so that when we do the checks below we don't have any more movement in the second loop

                stepY = NewY - CurrentLocationF.Y;
                if ( numLoops > 30 )
                {
                    break;
                }
            } while ( Math.Abs( stepY ) > .1f && !hitCollisionInY );
        }
        else
        {
            // Non-actor movement jumps straight to the target with a single collision check.
            ActuallySetLocation( NewX, NewY );
            hasPendingCollisionCheck = true;
            nextCollisionType = CollisionType;
            this.RunCollisionCheck( ref oldX, ref oldY );
        }
        // The server neither has nor centres a local camera.
        if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerServer ) return;
        if ( CanCenterCamera && Game.Instance.RunStatus != RunStatus.GameStart && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity == this && this.CurrentChunk != null )
            Game.Instance.CenterOnDirectlyControlledEntity();
    }

    private void ActuallySetLocation( double NewX, double NewY )
    {
        this.CurrentLocationF.X = NewX;
        // Both the double and the rounded integer location are written together so the two never
        // disagree; 3.5 rounds to 4 and 2.5 to 2 under Math.Round's default banker's rounding.
        this.currentLocation.X = (int) Math.Round( NewX );
        this.CurrentLocationF.Y = NewY;
        this.currentLocation.Y = (int) Math.Round( NewY );
    }
    private void ActuallySetLocationX( double NewX )
    {
        this.CurrentLocationF.X = NewX;
        this.currentLocation.X = (int) Math.Round( NewX );
    }
    private void ActuallySetLocationY( double NewY )
    {
        this.CurrentLocationF.Y = NewY;
        this.currentLocation.Y = (int) Math.Round( NewY );
    }
    private void DebugCheckProposedPositionChange( float NewX, float NewY )
    {
        bool isEnabled = false;
        if ( !isEnabled ) return;
        bool hasChangedX = false;
        if ( NewX != CurrentLocationF.X )
            hasChangedX = true;
        if ( hasChangedX )
            ZenmevelDebugging.TellTheDeveloper( "DebugCheckProposedPositionChange:X:" + this.CurrentLocationF.X + " => " + NewX + " (" + this.PrimaryKeyID + ")" );
        bool hasChangedY = false;
        if ( NewY != CurrentLocationF.Y )
            hasChangedY = true;
        if ( hasChangedY )
            ZenmevelDebugging.TellTheDeveloper( "DebugCheckProposedPositionChange:Y:" + this.CurrentLocationF.Y + " => " + NewY + " (" + this.PrimaryKeyID + ")" );
    }

    public void RefreshSpatialPartitioning()
    {
        // Skip rebuilding when the rounded location has not moved since the last pass, but only
        // once the footprint list exists, so the first call always fills it.
        if ( lastSpatialPartitioningPoint == this.CurrentLocation && TilesUnderCollisionFootprint != null ) return;
        lastSpatialPartitioningPoint = this.CurrentLocation;
        if ( CurrentChunk == null )
        {
            // With no chunk, every tile that still lists this entity is told to drop it before the
            // list is cleared.
            if ( TilesUnderCollisionFootprint != null )
            {
                for ( int i = 0; i < TilesUnderCollisionFootprint.Count; i++ )
                    TilesUnderCollisionFootprint[i].RemoveFromGameEntitiesWithCollisionFootprintOnThisTile( this );
                TilesUnderCollisionFootprint.Clear();
            }
            TileBeingStoodJustOver = null;
        }
        else

        {
            // The tile one pixel below the current point is the one the entity stands on.
            this.TileBeingStoodJustOver = CurrentChunk.GetTileAtPoint( this.CurrentLocation.X, this.CurrentLocation.Y + 1 );
            int minTileX = -1;
            int maxTileX = -1;
            int minTileY = -1;
            int maxTileY = -1;
            Tile[][] rows = CurrentChunk.Tiles;

            ZenmevelRectangle rect = this.TypeData.GetCollisionRectangle( currentLocation.X, currentLocation.Y, 1f, 1f, CollisionType.WithWorldNoOverlap, CollisionFlavor.Regular );

            // Tiles are 64 pixels, so shifting right by 6 turns a pixel coordinate into a tile
            // index; a rect spanning pixels 130 to 200 covers tile columns 2 to 3.
            minTileX = rect.X >> 6;
            //available min
            maxTileX = rect.Right >> 6;
            //non-available max
            minTileY = rect.Y >> 6;
            //available min
            maxTileY = rect.Bottom >> 6;
            //non-available max

            if ( minTileX < 0 ) minTileX = 0; else if ( minTileX >= CurrentChunk.CurrentWidthInTiles ) minTileX = CurrentChunk.CurrentWidthInTiles - 1;
            // Indices are clamped into the chunk so a footprint hanging off an edge never indexes
            // outside Tiles; an entity entirely off one side collapses onto the edge row or
            // column.
            if ( maxTileX < 0 ) maxTileX = 0; else if ( maxTileX >= CurrentChunk.CurrentWidthInTiles ) maxTileX = CurrentChunk.CurrentWidthInTiles - 1;
            if ( minTileY < 0 ) minTileY = 0; else if ( minTileY >= CurrentChunk.CurrentHeightInTiles ) minTileY = CurrentChunk.CurrentHeightInTiles - 1;
            if ( maxTileY < 0 ) maxTileY = 0; else if ( maxTileY >= CurrentChunk.CurrentHeightInTiles ) maxTileY = CurrentChunk.CurrentHeightInTiles - 1;

            if ( this.TilesUnderCollisionFootprint == null )
                this.TilesUnderCollisionFootprint = new List<Tile>();

            // Walk backward so RemoveAt does not skip the next entry; tiles outside the new
            // min/max box are unregistered on both sides so the tile and this entity stay in
            // agreement.
            for ( int i = this.TilesUnderCollisionFootprint.Count - 1; i >= 0; i-- )
            {
                Tile curTile = this.TilesUnderCollisionFootprint[i];
                //NOTE: this is not a typo, or at least not in this part!
                if ( curTile.RowInChunk >= minTileY && curTile.RowInChunk <= maxTileY && curTile.ColumnInChunk >= minTileX && curTile.ColumnInChunk <= maxTileX )
                {
                    //this one stays
                }
                else
                {
                    curTile.RemoveFromGameEntitiesWithCollisionFootprintOnThisTile( this );
                    this.TilesUnderCollisionFootprint.RemoveAt( i );
                }
            }
            //NOTE: this is not a typo, or at least not in this part!
            //NOTE: rows not columns, because we are talking about our location on the grid!
            for ( int i = minTileY; i <= maxTileY; i++ )
                for ( int j = minTileX; j <= maxTileX; j++ )
                {
                    Tile curTile = rows[i][j];
                    // Contains keeps a tile from being added twice, which would register this
                    // entity on the tile a second time.
                    if ( !this.TilesUnderCollisionFootprint.Contains( curTile ) )
                    {
                        this.TilesUnderCollisionFootprint.Add( curTile );
                        curTile.AddToGameEntitiesWithCollisionFootprintOnThisTile( this );
                    }
                }
        }
    }
}

/*
 * Manages an entity's ongoing conditions, runs the first stage of its removal, clears its links
 * before it leaves a chunk, and swaps it to another entity type. Conditions are added under a
 * stacking rule taken from the new condition's type data, then queried or removed. When a
 * condition is removed, it is taken out of the list before its cleanup call, and each loop steps
 * its index back after RemoveAt. Removal state is shared through ToBeRemovedAfterShrinks and
 * DoNotSetDirectly_ToBeRemovedNow. Metamorphosis either builds a new entity when this process
 * generates the ability result, or replays entities the result already holds.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public partial class GameEntity {
    /// <summary>
    /// A null condition is ignored, and the list is created on first use. The new condition's
    /// StackingType decides what happens to existing conditions with the same TypeForStacking.
    /// NoStacking and ExtendDuration return early on a match, so ProcessConditionAddedLogic is
    /// never run for the new condition in those cases. Whatever the stacking type, the condition is
    /// stored only if ProcessConditionAddedLogic returns true.
    /// </summary>
    public void AddOngoingCondition(OngoingCondition NewCondition) {
        if (NewCondition == null) return;
        if (OngoingConditions == null) OngoingConditions = new List<OngoingCondition>();
        switch (NewCondition.TypeData.StackingType) {
            case OngoingConditionStackingType.NoStacking:
                for (int i = 0; i < OngoingConditions.Count; i++) {
                    if (OngoingConditions[i].TypeData.TypeForStacking == NewCondition.TypeData.TypeForStacking) {
                        return;
                    }
                }
                break;
            // Example: a condition of this stacking type is already on the entity and a second one
            // with the same TypeForStacking arrives. The existing one absorbs the newcomer through
            // ExtendDurationWith, and the newcomer is never added to the list.
            case OngoingConditionStackingType.ExtendDuration:
                for (int i = 0; i < OngoingConditions.Count; i++) {
                    if (OngoingConditions[i].TypeData.TypeForStacking == NewCondition.TypeData.TypeForStacking) {
                        OngoingConditions[i].ExtendDurationWith(NewCondition);
                        return;
                    }
                }
                break;
            // Every matching old condition is removed and cleaned up before
            // ProcessConditionAddedLogic runs. They stay gone even if that call then refuses the
            // new condition.
            case OngoingConditionStackingType.ReplaceOldEffect:
                for (int i = 0; i < OngoingConditions.Count; i++) {
                    OngoingCondition oc = OngoingConditions[i];
                    if (oc.TypeData.TypeForStacking == NewCondition.TypeData.TypeForStacking) {
                        OngoingConditions.RemoveAt(i);
                        oc.PerformCleanupBeforeRemovalFromAffectedEntity(this);
                        // Stepping back revisits the same index, which now holds the next element.
                        // Example: with [A, B] both matching, removing A at i=0 sets i to -1, the
                        // loop increments it to 0, and B is checked there.
                        i--;
                    }
                }
                break;
            case OngoingConditionStackingType.CreateSeparateEffect:
                //always just continue as normal
                break;
        }
        if (NewCondition.ProcessConditionAddedLogic(this))
            OngoingConditions.Add(NewCondition);
    }

    /// <summary>
    /// Matches on TypeData.Type rather than TypeForStacking and removes every instance, not just
    /// the first. Each one is taken out of the list before its cleanup runs.
    /// </summary>
    public void RemoveAnyInstancesOfCondition(OngoingConditionType OngoingConditionType) {
        if (OngoingConditions == null) return;
        OngoingCondition oc;
        for (int i = 0; i < OngoingConditions.Count; i++) {
            oc = OngoingConditions[i];
            if (oc.TypeData.Type == OngoingConditionType) {
                OngoingConditions.RemoveAt(i);
                oc.PerformCleanupBeforeRemovalFromAffectedEntity(this);
                i--;
            }
        }
    }

    /// <summary>
    /// Returns true on the first condition whose Type matches. A null list means false.
    /// </summary>
    public bool GetHasCondition(OngoingConditionType OngoingConditionType) {
        if (OngoingConditions == null) return false;
        OngoingCondition oc;
        for (int i = 0; i < OngoingConditions.Count; i++) {
            oc = OngoingConditions[i];
            if (oc.TypeData.Type == OngoingConditionType) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// A null list or a null argument gives false, and an empty argument array also gives false.
    /// The outer loop runs over the entity's conditions, so the order of the arguments does not
    /// matter.
    /// </summary>
    public bool GetHasConditionFromList(params OngoingConditionType[] OngoingConditionTypes) {
        if (OngoingConditions == null) return false;
        if (OngoingConditionTypes == null) return false;
        OngoingCondition oc;
        for (int i = 0; i < OngoingConditions.Count; i++) {
            oc = OngoingConditions[i];
            for (int j = 0; j < OngoingConditionTypes.Length; j++) {
                if (oc.TypeData.Type == OngoingConditionTypes[j]) return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the earliest matching condition in list order, or null when none matches or the list
    /// was never created.
    /// </summary>
    public OngoingCondition GetCondition(OngoingConditionType OngoingConditionType) {
        if (OngoingConditions == null) return null;
        OngoingCondition oc;
        for (int i = 0; i < OngoingConditions.Count; i++) {
            oc = OngoingConditions[i];
            if (oc.TypeData.Type == OngoingConditionType) {
                return oc;
            }
        }
        return null;
    }

    /// <summary>
    /// The outer loop runs over the entity's conditions, so the condition returned is the one
    /// earliest in the entity's list that matches any listed type, not the first listed type. Null
    /// or empty input gives null.
    /// </summary>
    public OngoingCondition GetConditionFromList(params OngoingConditionType[] OngoingConditionTypes) {
        if (OngoingConditions == null) return null;
        if (OngoingConditionTypes == null) return null;
        OngoingCondition oc;
        for (int i = 0; i < OngoingConditions.Count; i++) {
            oc = OngoingConditions[i];
            for (int j = 0; j < OngoingConditionTypes.Length; j++) {
                if (oc.TypeData.Type == OngoingConditionTypes[j]) return oc;
            }
        }
        return null;
    }

    /// <summary>
    /// Removes every condition whose type data marks it harmful to the entity itself, using the
    /// same remove-then-clean-up order and index step-back as the other removal loops.
    /// </summary>
    public void RemoveAnyHarmfulConditions() {
        if (OngoingConditions == null) return;
        OngoingCondition oc;
        for (int i = 0; i < OngoingConditions.Count; i++) {
            oc = OngoingConditions[i];
            if (oc.TypeData.IsHarmfulEffectToSelfEntity) {
                OngoingConditions.RemoveAt(i);
                oc.PerformCleanupBeforeRemovalFromAffectedEntity(this);
                i--;
            }
        }
    }

    /// <summary>
    /// Stops at the first harmful condition found; a null list means none.
    /// </summary>
    public bool GetHasAnyHarmfulConditions() {
        if (OngoingConditions == null) return false;
        OngoingCondition oc;
        for (int i = 0; i < OngoingConditions.Count; i++) {
            oc = OngoingConditions[i];
            if (oc.TypeData.IsHarmfulEffectToSelfEntity) {
                return true;
            }
        }
        return false;
    }

    public void ProcessFirstStageOfRemoval(RemovalData Data, bool RemoveImmediately) {
        //we never can double-process a removal, including by flipping the important booleans on this entity
        //since those are owned by the removal process and nothing else.
        //of note, sometimes the death animation step will be called twice. that is fine/intended,
        //and won't trigger the processing of certain logic a second time (like actor death effects)
        if (ToBeRemovedAfterShrinks) return;
        // Either flag means removal is already under way, so the visual effects, the debris and
        // the stored RemovalData are not redone.
        if (DoNotSetDirectly_ToBeRemovedNow) return;

        // Everything inside this block is visual: death effects, floating text and debris. Removal
        // bookkeeping further down runs whether or not this block runs.
        if (Data.ShouldTriggerExplosionAnimationsAndItemDrops) {
            bool skipEffectForReasonsOfLocalPlayerMonsterKills = false;
            // On a multiplayer client after game start, an entity immune to monster collisions
            // skips its death effects when its creator stamp belongs to another player. Stamps are
            // slot plus one, so a local slot of 2 matches stamp 3. A stamp of 0 never causes a
            // skip.
            if (Game.Instance.ProcessMode == ProcessMode.MultiplayerClient &&
                Game.Instance.RunStatus != RunStatus.GameStart) {      
                if (this.TypeData.CollisionProfile.IsImmuneToMonstersForCollisions) {
                    int creatorStamp = World.Instance.GetStampFromGameEntityID(this.PrimaryKeyID);
                    if (creatorStamp != 0 && creatorStamp != Game.Instance.LocalPlayerAccount.SlotOnServer + 1) skipEffectForReasonsOfLocalPlayerMonsterKills = true;
                }
            }
            //FLOATING TEXT
            //client won't know this except for self
            if (!skipEffectForReasonsOfLocalPlayerMonsterKills) {
                if (this.TypeData.OnDeathNonSimEffectSpawningProfiles != null) {
                    float totalDPSImpact = 10000; //this is unused in this context
                    for (int i = 0; i < this.TypeData.OnDeathNonSimEffectSpawningProfiles.Count; i++) {
                        NonSimEffectSpawningProfile toSpawn = this.TypeData.OnDeathNonSimEffectSpawningProfiles[i];
                        // Relative effects are attached to the entity with a zero offset. The
                        // others are placed in the chunk at the entity's current location.
                        if (toSpawn.ShouldStayRelativeToEntity) toSpawn.CreateEffect(this, ZenmevelPoint.Create(0, 0), 0, 0, ref totalDPSImpact);
                        else toSpawn.CreateEffect(this.CurrentChunk, this, this.CurrentLocation, 0, 0, ref totalDPSImpact);
                    }
                }
                if (this.TypeData.OnDeathNonSimFloatingTextTemplates != null) {
                    // The collision rectangle is computed once, and every floating text is centred
                    // on its centre point.
                    ZenmevelRectangle rect = GetCollisionRectangle(CollisionType.WithActor, CollisionFlavor.Regular);        
                    for (int i = 0; i < this.TypeData.OnDeathNonSimFloatingTextTemplates.Count; i++) {
                        NonSimFloatingTextTemplate toSpawn = this.TypeData.OnDeathNonSimFloatingTextTemplates[i];
                        NonSimFloatingText displa = NonSimFloatingText.Create(toSpawn.TextToDisplayOnHit, BitmapFontType.CasinoHandwriting, 12f, toSpawn.TextMovementSpeedY, toSpawn.TextTimeToLive, DrawLayer.PreGUI_IngameFloatingText);
                        displa.LocationCenter = rect.CalculateCenterPoint().ToVector2();
                        displa.Color = toSpawn.TextColor;
                        this.CurrentChunk.NonSimFloatingTexts.Add(displa);
                    }
                }
            }
            
            //STATIC DEBRIS
            if (this.TypeData.StaticObjectSubData != null || this.CalculateIsMonster()) {
                if (this.CurrentChunk != null) {
                    //copy the static effects since those would presumably be attached to the main image
                    this.Helper_CopyEntityNonSimEffectsToDyingDebris(this.CurrentChunk.NonSimEffectsBetweenParallax1And2);
                    this.Helper_CopyEntityNonSimEffectsToDyingDebris(this.CurrentChunk.NonSimEffectsBackground);
                    this.Helper_CopyEntityNonSimEffectsToDyingDebris(this.CurrentChunk.NonSimEffectsPreCentral);
                    this.Helper_CopyEntityNonSimEffectsToDyingDebris(this.CurrentChunk.NonSimEffectsPreForeground);
                    //and also copy the main image if an actor at least, typically? I think?
                    this.Helper_CopyMainImageToDebrisIfActor();
                }
                // Scale is zeroed even when there is no chunk, so no debris is made in that case
                // but the entity is still set to shrink away.
                this.CurrentScaleSim = 0; //so the normal routine just removes us entirely
            }
        }

        // The RemovalData is kept on the entity for the later stage. Immediate removal hands off
        // to it now. Otherwise the flag marks the entity for removal after shrinking, and the same
        // flag makes any repeat call return at the top.
        this.CurrentRemovalData = Data;
        if (RemoveImmediately) Data.ProcessRemovalNow(this);
        else {
            this.ToBeRemovedAfterShrinks = true;
        }
    }

    /// <summary>
    /// Only effects emitted by this entity, and already past their show delay, become debris. A
    /// partial alpha is folded into the diffuse colour through ColorMath. Spell actors get a slower
    /// 400 to 600 upward fling with no opacity or whiteness change. Others fly at 600 to 1200, at
    /// half opacity and whitened. The vertical position removes OffsetAboveForCenter so the debris
    /// starts where the effect was drawn.
    /// </summary>
    private void Helper_CopyEntityNonSimEffectsToDyingDebris(List<NonSimEffect> nonSimEffectList) {
        NonSimEffect nse;
        for (int i = 0; i < nonSimEffectList.Count; i++) {
            nse = nonSimEffectList[i];
            if (nse.EmittingEntityID != this.PrimaryKeyID) continue;
            if (nse.RemainingTimeToDelayBeforeShow > 0) continue;
            IGameImage img = nse.Animator.Image;
            ShaderType shader = nse.Shader;
            Color color;
            if (nse.CurrentAlpha >= 1.0f) color = nse.DiffuseColor;
            else color = ColorMath.FromAlphaAndColor(nse.DiffuseColor, nse.CurrentAlpha);

            if (this.TypeData.CollisionProfile.IsSpellActorForCollisions) {
                this.CurrentChunk.AddNonSimLargeDebris(new NonSimLargeDebris(img, nse.CurrentLocation.X, nse.CurrentLocation.Y - nse.OffsetAboveForCenter, nse.MirrorOnXAxis, nse.MirrorOnYAxis, nse.RotationDegrees, 0f, 0.5f, 0f, 999f))
                    .SetToFlyOffInAnUpwardsDirection(400f, 600f)
                    .SetScale(nse.CurrentScale);
            } else {
                this.CurrentChunk.AddNonSimLargeDebris(new NonSimLargeDebris(img, nse.CurrentLocation.X, nse.CurrentLocation.Y - nse.OffsetAboveForCenter, nse.MirrorOnXAxis, nse.MirrorOnYAxis, nse.RotationDegrees, 0f, 0.25f, 0f, 999f))
                    .SetToFlyOffInAnUpwardsDirection(600f, 1200f)
                    .SetScale(nse.CurrentScale)
                    .SetOpacity(0.5f)
                    .SetWhiteness(0.75f, 0.5f);
            }
            //this is used so that we can snap away spells as they expire before these can really go away, like for the teleporter
            nse.NeedsToDieImmediately = true;
        }
    }

    /// <summary>
    /// Static objects and actors each have a branch here; other categories produce no debris.
    /// </summary>
    private void Helper_CopyMainImageToDebrisIfActor() {
        if (this.TypeData.Category == GameEntityCategory.StaticObject) {
            // No animators means there is no image to copy.
            if (this.TypeData.StaticObjectSubData.AnimatorsByRegionStatus == null || this.TypeData.StaticObjectSubData.AnimatorsByRegionStatus.Length <= 0) return;
            RegionSpecialStatus type = RegionSpecialStatus.None;
            // The region's special status picks the animator set. A missing region uses None, and
            // a status with no animators falls back to the None set.
            if (this.CurrentChunk.Region != null) type = this.CurrentChunk.Region.SpecialStatus;
            if (this.TypeData.StaticObjectSubData.AnimatorsByRegionStatus[(int)type] == null) type = RegionSpecialStatus.None;
            OtherAnimator[] animators = this.TypeData.StaticObjectSubData.AnimatorsByRegionStatus[(int)type];

            GameEntityInstanceStaticObjectSubData statData = this.StaticObjectInstanceSubData;
            ShaderType shader = this.TypeData.StaticObjectSubData.Shader;
            Color diffuseColor = this.GetEntityDiffuseColor();

            // A single image becomes one debris piece. Its rotation is base plus additional plus
            // windstorm rotation, and a negative total is brought into range once, for example -30
            // becomes 330.
            if (animators.Length == 1) {
                float rotation = this.TypeData.BaseRotationDegrees + this.AdditionalRotationDegrees + statData.WindstormRotationDegrees;
                if (rotation < 0f) rotation += 360f;
                IGameImage img = animators[0].Image;
                int yOffset = 0;
                switch (this.TypeData.DrawFrom) {
                    // Center-drawn types are raised by half the sprite height; other DrawFrom
                    // values add no shift.
                    case DrawFrom.CenterGameUnits: yOffset -= img.SpriteHalfHeight; break;
                }

                // Half the collision height is found by shifting right one bit, so a height of 40
                // lifts the debris by 20.
                this.CurrentChunk.AddNonSimLargeDebris(new NonSimLargeDebris(img, this.CurrentLocation.X + this.GetMainImageOffsetX(), this.CurrentLocation.Y + this.LastExtraOffsetY + yOffset + this.GetMainImageOffsetY() - (this.TypeData.BaseCollisionWithActorHeight >> 1), statData.MirrorOnXAxis, statData.MirrorOnYAxis, rotation, 0.0f, 0.25f, 0f, 999f))
                    .SetToFlyOffInAnUpwardsDirection(600f, 1200f)
                    .SetScale(this.CurrentScaleSim)
                    .SetOpacity(0.5f)
                    .SetWhiteness(0.75f, 0.5f);
            } else {
                // Several animators form a grid, and AnimatorDict sets its total width and images
                // per row. Any other AnimatorDict leaves both values at 0, so the counter check
                // below passes after every image and each piece sits in its own row.
                int width = 0;
                int rowWidth = 0;
                switch (this.TypeData.StaticObjectSubData.AnimatorDict) {
                    case AnimatorDict.d1024_2PerRow:
                        width = 2048;
                        rowWidth = 2;
                        break;
                    case AnimatorDict.d512_1PerRow:
                        width = 512;
                        rowWidth = 1;
                        break;
                    case AnimatorDict.d1024_1PerRow:
                        width = 1024;
                        rowWidth = 1;
                        break;
                }
                int posY = this.CurrentLocation.Y + this.GetMainImageOffsetY();
                // x is the grid's right edge, at location plus offset plus half the total width.
                // Each piece's left edge is placed at pos minus its sprite width.
                int x = this.CurrentLocation.X + this.GetMainImageOffsetX() + (width >> 1);
                int pos = x;
                int counter = 0;
                // Animators are laid out from the last one backwards, right to left and then
                // upwards. Example, d1024_2PerRow with four 1024-wide images: image 3 ends at x
                // and image 2 ends 1024 to its left. pos then resets to x and posY rises by one
                // sprite height for images 1 and 0.
                for (int i = animators.Length - 1; i >= 0; i--) {
                    IGameImage img = animators[i].Image;
                    this.CurrentChunk.AddNonSimLargeDebris(new NonSimLargeDebris(img, pos - img.SpriteWidth, posY + this.LastExtraOffsetY - img.SpriteHeight - (this.TypeData.BaseCollisionWithActorHeight >> 1), statData.MirrorOnXAxis, statData.MirrorOnYAxis, 0.0f, 0.0f, 0.25f, 0f, 999f))
                        .SetToFlyOffInAnUpwardsDirection(600f, 1200f)
                        .SetScale(this.CurrentScaleSim)
                        .SetOpacity(0.5f)
                        .SetWhiteness(0.75f, 0.5f);
                    counter++;
                    if (counter >= rowWidth) {
                        pos = x;
                        posY -= img.SpriteHeight;
                        counter = 0;
                    } else {
                        pos -= img.SpriteWidth;
                    }
                }
            }
        } else if (this.TypeData.Category == GameEntityCategory.Actor) {
            // An actor facing West is mirrored on the X axis when its image is copied.
            GameEntityInstanceActorSubData actorData = this.ActorInstanceSubData;
            bool flipped = actorData.Facing == ActorFacingDirection.West;
            IGameImage img = this.TypeData.ActorSubData.ImageSet.GetActorMainImage(actorData.Stance, actorData.CurrentAnimationIndex);
            // With no image for the current stance and animation frame, no debris is created.
            if (img != null) {
                float rotation = this.ActorInstanceSubData.CurrentRotationFromStandingOnAngledSurface + this.ActorInstanceSubData.CurrentRotationFromBeingWallCrawler;
                if (actorData.SoftOutlineScaler != null && !actorData.SoftOutlineScaler.HasFinished)
                    rotation = this.ActorInstanceSubData.SoftOutlineRotation;
                if (actorData.Stance == ActorImageStance.Jump && this.TypeData.ActorSubData.SpinsWhileJumping) rotation = Game.Instance.CurrentNonSimJumpRotation;
                if (actorData.Stance == ActorImageStance.Fall && this.TypeData.ActorSubData.SpinsWhileFalling) rotation = Game.Instance.CurrentNonSimJumpRotation;
                // When the actor has a movement target, this recomputes and stores
                // CurrentRotationFromTargetMovementDegrees on the actor data. The delta is scaled
                // by 100 to give a distant point, West swaps the point order, 90 is added, and the
                // result is wrapped into 0 to 360. With no target delta the stored value is left
                // as it was.
                if (this.TypeData.ActorSubData.RotatesImageToMatchMovement) {
                    if (this.ActorInstanceSubData != null && (this.ActorInstanceSubData.TargetMovementDeltaX != 0 || this.ActorInstanceSubData.TargetMovementDeltaY != 0)) {
                        if (this.ActorInstanceSubData.Facing == ActorFacingDirection.West)
                            this.ActorInstanceSubData.CurrentRotationFromTargetMovementDegrees = 90 + (float)Mat.AngleBetweenPointsDegreesDouble(this.CurrentLocation.X + this.ActorInstanceSubData.TargetMovementDeltaX * 100, this.CurrentLocation.Y + this.ActorInstanceSubData.TargetMovementDeltaY * 100, (float)this.CurrentLocation.X, (float)this.CurrentLocation.Y);
                        else this.ActorInstanceSubData.CurrentRotationFromTargetMovementDegrees = 90 + (float)Mat.AngleBetweenPointsDegreesDouble((float)this.CurrentLocation.X, (float)this.CurrentLocation.Y, this.CurrentLocation.X + this.ActorInstanceSubData.TargetMovementDeltaX * 100, this.CurrentLocation.Y + this.ActorInstanceSubData.TargetMovementDeltaY * 100);
                        if (this.ActorInstanceSubData.CurrentRotationFromTargetMovementDegrees > 360f) this.ActorInstanceSubData.CurrentRotationFromTargetMovementDegrees -= 360f;
                        if (this.ActorInstanceSubData.CurrentRotationFromTargetMovementDegrees < 0) this.ActorInstanceSubData.CurrentRotationFromTargetMovementDegrees += 360f;
                    }
                    rotation = this.ActorInstanceSubData.CurrentRotationFromTargetMovementDegrees;
                }
                if (this.AdditionalRotationDegrees != 0) rotation += this.AdditionalRotationDegrees;
                if (Mathf.RoundToInt(this.ActorInstanceSubData.CurrentRotationFromStandingOnAngledSurface + this.ActorInstanceSubData.CurrentRotationFromBeingWallCrawler) == 0) {
                    if (this.ActorInstanceSubData.Facing == ActorFacingDirection.West) rotation = 360f - rotation;
                }
                while (rotation < 0f) rotation += 360f;

                int yOffset = 0;
                switch (this.TypeData.DrawFrom) {
                    case DrawFrom.CenterGameUnits: yOffset -= img.SpriteHalfHeight; break;
                }
                float effectiveScale = this.CurrentScaleSim;
                if (this.TypeData.ActorSubData.UsesMagicCastingScaling && this.ActorInstanceSubData != null && this.ActorInstanceSubData.Stance == ActorImageStance.Magic) {
                    effectiveScale -= 0.1f + Mathf.Sin(Game.Instance.NonSimTime * 8) * 0.1f;
                    if (effectiveScale < 0f) effectiveScale = 0f;
                }
                if(this.TypeData.ActorSubData.ScaleBlipsInAndOutByAmount > 0f) {
                    effectiveScale -= this.TypeData.ActorSubData.ScaleBlipsInAndOutByAmount + Mathf.Sin(Game.Instance.NonSimTime * this.TypeData.ActorSubData.ScaleBlipsInAndOutByAmountAtSpeed) * this.TypeData.ActorSubData.ScaleBlipsInAndOutByAmount;
                    if (effectiveScale < 0f) effectiveScale = 0f;
                }
                Color diffuseColor = this.GetEntityDiffuseColor();
                ShaderType shader = this.TypeData.ActorSubData.ImageSet.Shader;
                // The piece is placed at the location plus the main image offsets and the last
                // extra Y offset, raised by half the collision height. It gets the same upward
                // fling and half-opacity whitened look as static pieces.
                this.CurrentChunk.AddNonSimLargeDebris(new NonSimLargeDebris(img, this.CurrentLocation.X + this.GetMainImageOffsetX(), this.CurrentLocation.Y + this.GetMainImageOffsetY() + this.LastExtraOffsetY + yOffset - (this.TypeData.BaseCollisionWithActorHeight >> 1), flipped, false, 0f, 0.0f, 0.25f, 0f, 999f))
                    .SetToFlyOffInAnUpwardsDirection(600f, 1200f)
                    .SetScale(this.CurrentScaleSim)
                    .SetOpacity(0.5f)
                    .SetWhiteness(0.75f, 0.5f);
            }
        }
    }

    /// <summary>
    /// Setting the value it already has does nothing. Otherwise the chunk's removal list is kept in
    /// step without duplicates, and only the flags change when there is no chunk. Any real change
    /// also clears the shrink flag and both preemptive-death flags, so setting true ends the
    /// delayed shrink stage.
    /// </summary>
    public void DoNotDirectlyCall_SetToBeRemovedNow(bool NewValue) {
        if (this.DoNotSetDirectly_ToBeRemovedNow == NewValue) return;
        if (this.CurrentChunk != null) {
            if (NewValue) {
                if (!this.CurrentChunk.GameEntitiesToRemove.Contains(this)) this.CurrentChunk.GameEntitiesToRemove.Add(this);
            } else {
                this.CurrentChunk.GameEntitiesToRemove.Remove(this);
            }
        }
        this.DoNotSetDirectly_ToBeRemovedNow = NewValue;
        this.ToBeRemovedAfterShrinks = false;
        this.DoPreemptiveFadeoutDueToDetectedDeath = false;
        this.DoPreemptiveStopSimAndRenderDueToDetectedDeath = false;
    }

    /// <summary>
    /// Unregisters the entity from every tile under its collision footprint before emptying that
    /// list. It also clears any stored path and drops the parent reference. Each child's
    /// ParentEntity is nulled before the child list is cleared.
    /// </summary>
    public void PerformPreRemovalFromChunkLogic() {
        TileBeingStoodJustOver = null;
        #region CollisionFootprint
        if (TilesUnderCollisionFootprint != null) {
            for (int i = 0; i < TilesUnderCollisionFootprint.Count; i++) {
                TilesUnderCollisionFootprint[i].RemoveFromGameEntitiesWithCollisionFootprintOnThisTile(this);
            }
            TilesUnderCollisionFootprint.Clear();
        }
        #endregion CollisionFootprint
        if(ActorInstanceSubData != null) {
            if(ActorInstanceSubData.PathToTargetEntity != null) ActorInstanceSubData.PathToTargetEntity.Clear();
        }
        if (ParentEntity != null) ParentEntity = null;
        if (this.ChildEntities != null) {
            for (int i = 0; i < ChildEntities.Count; i++) {
                GameEntity childEntity = ChildEntities[i];
                if (childEntity != null) childEntity.ParentEntity = null;
            }
            ChildEntities.Clear();
        }
    }

    /// <summary>
    /// Here each condition is cleaned up while still in the list, and the list is emptied
    /// afterwards in one step.
    /// </summary>
    public void PerformPreRemovalFromExistenceLogic() {
        if (OngoingConditions != null) {
            for (int i = 0; i < OngoingConditions.Count; i++) OngoingConditions[i].PerformCleanupBeforeRemovalFromAffectedEntity(this);
            OngoingConditions.Clear();
        }
    }

    /// <summary>
    /// Requires actor sub-data, because ExplosionIntensity is read from it. The explosion-type
    /// collision rectangle at the current location and scale finds the overlapping tiles first,
    /// then the entities whose actor-collision rectangles overlap it.
    /// </summary>
    public void MakeNearbyThingsShake() {
        ZenmevelRectangle rect = this.TypeData.GetCollisionRectangle(this.CurrentLocation.X, this.CurrentLocation.Y, this.CurrentScaleSim, this.CurrentHeightOnlyScaleSim, CollisionType.Explosion, CollisionFlavor.Regular);

        List<Tile> tilesFine = this.CurrentChunk.GetAllTilesOverlappedByRectangle(rect);
        List<GameEntity> gesFine = this.CurrentChunk.GetAllEntitiesWhoseCollisionRectanglesOverlapRectangleOnly(rect, tilesFine, CollisionType.WithActor);
        
        // The cap is four times ExplosionIntensity, because the value is doubled twice. Each push
        // adds one intensity, clamped to the cap. Example: intensity 5 gives a cap of 20, and a
        // speed of 18 becomes 23, then 20. A speed already at 20 or above is left alone.
        float intensity = this.TypeData.ActorSubData.ExplosionIntensity + this.TypeData.ActorSubData.ExplosionIntensity;
        intensity += intensity; //make the actual spin better.
        GameEntity ge;
        for (int j = 0; j < gesFine.Count; j++) {
            ge = gesFine[j];
            if (ge.GetIsConsideredAbsentFromChunk(AbsenteeType.CollisionsWhereIShouldNotGoThroughSolidWallsAndStuff)) continue; //fix for a test
            // Only static objects that already rotate are affected; entities counted as absent
            // from the chunk for collisions are skipped.
            if (ge.TypeData.Category != GameEntityCategory.StaticObject) continue;
            if (ge.RotationSpeed == 0) continue;
            if (ge.StaticObjectInstanceSubData.ExplosionInducedExtraRotationSpeed < intensity) {
                ge.StaticObjectInstanceSubData.ExplosionInducedExtraRotationSpeed += this.TypeData.ActorSubData.ExplosionIntensity;
                if (ge.StaticObjectInstanceSubData.ExplosionInducedExtraRotationSpeed > intensity) ge.StaticObjectInstanceSubData.ExplosionInducedExtraRotationSpeed = intensity;
            }
        }
        // Both lists came from the chunk queries above and are emptied once the loop is done with
        // them.
        tilesFine.Clear();
        gesFine.Clear();
    }

    /// <summary>
    /// Replaces the controlling player's entity with one of the new type and returns it, or returns
    /// null after an assertion when no player controls this entity. Unlike
    /// PlayerEntityOnlyMetamorphoseInto, no stats, conditions or sub-data are moved across.
    /// </summary>
    public GameEntity PlayerEntityCreateCopyWithInventory(GameEntityType TypeToSwitchTo, AbilityUseResult Result) {
        ZenmevelPoint originalLocation = this.CurrentLocation;
        PlayerAccount myAccount = World.Instance.GetPlayerControllingEntity(this);
        if (myAccount == null) {
            ZenmevelDebugging.ProcessAssertionFailure("GameEntity.PlayerEntityOnlyMetamorphoseInto: called on entity with no corresponding player account!");
            return null;
        }

        // The new entity is registered at the player's world-map location, not at the in-chunk
        // location.
        int x = this.PlayerCharacterInstanceSubData.WorldMapLocationSim.X;
        int y = this.PlayerCharacterInstanceSubData.WorldMapLocationSim.Y;
        GameEntity asCharacter;
        // The generating process creates the entity through the account and records it in the
        // result. Other processes take the next recorded entity, add it to the chunk and assign it
        // to the account.
        if (Result.IsBeingGeneratedByThisProcess) {
            myAccount.WorldOwnerOnly_AssignNewEntity(TypeToSwitchTo, x, y, false);
            asCharacter = myAccount.CurrentlyControlledEntity;
            Result.AddNewlySpawnedEntity(asCharacter);
        } else {
            asCharacter = Result.GetNextNewlySpawnedEntityAndAddThemToChunk(this.CurrentChunk);
            //no critical entity reference on the message for this one, since the entity was a key part of it to begin with!
            myAccount.WorldOwnerOnly_AssignExistingEntity(asCharacter);
        }
        // With a chunk, the new entity is put in the same chunk and at the exact location the old
        // one held.
        if (this.CurrentChunk != null) {//in case of some kind of load edge case, preventing a crash
            asCharacter.SetCurrentChunk(this.CurrentChunk, false, false);
            asCharacter.SetCurrentLocation(originalLocation, CollisionType.WithActor, false);
        }

        return asCharacter;
    }

    /// <summary>
    /// This method does NOT do all of the safe pre-metamorphosis stuff - you need to call that separately, and BEFORE this! Look at how PlayerMetamorphosisAbilityEffectType calls this in its own method.
    /// </summary>
    /// <param name="TypeToSwitchTo"></param>
    /// <param name="CopyCharacterStats"></param>
    /// <param name="RemoveJustEnteredChunkInvincibility"></param>
    /// <param name="CopyInventory"></param>
    /// <param name="CopyDetailedStats"></param>
    /// <param name="Result"></param>
    /// <returns></returns>
    public GameEntity PlayerEntityOnlyMetamorphoseInto(GameEntityType TypeToSwitchTo, bool CopyCharacterStats, bool RemoveJustEnteredChunkInvincibility, bool CopyInventory, bool CopyDetailedStats, AbilityUseResult Result) {
        // The location is captured before anything else, and the new entity is moved back to it
        // once it has been placed in the chunk.
        ZenmevelPoint originalLocation = this.CurrentLocation;
        PlayerAccount myAccount = World.Instance.GetPlayerControllingEntity(this);
        if (myAccount == null) {
            ZenmevelDebugging.ProcessAssertionFailure("GameEntity.PlayerEntityOnlyMetamorphoseInto: called on entity with no corresponding player account!");
            return null;
        }

        int x = this.PlayerCharacterInstanceSubData.WorldMapLocationSim.X;
        int y = this.PlayerCharacterInstanceSubData.WorldMapLocationSim.Y;
        GameEntity newEntity;
        if (Result.IsBeingGeneratedByThisProcess) {
            // The last argument is false when detailed stats are about to be moved across below.
            myAccount.WorldOwnerOnly_AssignNewEntity(TypeToSwitchTo, x, y, !CopyDetailedStats);
            newEntity = myAccount.CurrentlyControlledEntity;
            Result.AddNewlySpawnedEntity(newEntity);
        } else {
            newEntity = Result.GetNextNewlySpawnedEntityAndAddThemToChunk(this.CurrentChunk);
            //no critical entity reference on the message for this one, since the entity was a key part of it to begin with!
            myAccount.WorldOwnerOnly_AssignExistingEntity(newEntity);
        }
        if (this.CurrentChunk != null) {//in case of some kind of load edge case, preventing a crash
            newEntity.SetCurrentChunk(this.CurrentChunk, false, false);
            newEntity.SetCurrentLocation(originalLocation, CollisionType.WithActor, false);
        }

        // Actor sub-data and the condition list are moved, not copied. The new entity receives the
        // old objects, and the old entity gets fresh ones, so no condition or actor state ends up
        // shared by both entities.
        if (CopyDetailedStats) {
            newEntity.lostStamina = this.lostStamina;

            if (newEntity.ActorInstanceSubData != null && this.ActorInstanceSubData != null) {
                //just take them right on over, and create a new one for ourselves to recieve
                newEntity.ActorInstanceSubData = this.ActorInstanceSubData;
                this.ActorInstanceSubData = new GameEntityInstanceActorSubData(newEntity);
            }

            //offset the sprite slightly if they now have a different height, to prevent them hanging weirdly out over water by their toes - if this looks dumb I can take it out
            if (newEntity.GetEffectiveCollisionWithActorHeight() < this.GetEffectiveCollisionWithActorHeight()) newEntity.AddToCurrentLocation(0, (newEntity.GetEffectiveCollisionWithActorHeight() - this.GetEffectiveCollisionWithActorHeight()) >> 1, CollisionType.WithActor, MovementType.ActorMovement);

            newEntity.OngoingConditions = this.OngoingConditions;
            this.OngoingConditions = new List<OngoingCondition>();
        }
        // Name and untransformed type are always carried over when both entities have character
        // data. The other character stats are carried only when CopyCharacterStats is true.
        if (this.CharacterInstanceSubData != null && newEntity.CharacterInstanceSubData != null) {
            if (CopyCharacterStats) {
                newEntity.CharacterInstanceSubData.MaxStamina = this.CharacterInstanceSubData.MaxStamina;
                newEntity.CharacterInstanceSubData.MaxAmmo = this.CharacterInstanceSubData.MaxAmmo;
                newEntity.CharacterInstanceSubData.CurrentAmmo = this.CharacterInstanceSubData.CurrentAmmo;
                newEntity.CharacterInstanceSubData.CurrentConcentration = this.CharacterInstanceSubData.CurrentConcentration;
                newEntity.CharacterInstanceSubData.CurrentConcentrationCounter = this.CharacterInstanceSubData.CurrentConcentrationCounter;
                newEntity.CharacterInstanceSubData.AttackPercentage = this.CharacterInstanceSubData.AttackPercentage;
                newEntity.CharacterInstanceSubData.PortraitIndex = this.CharacterInstanceSubData.PortraitIndex;
                newEntity.CharacterInstanceSubData.RandomSeed = this.CharacterInstanceSubData.RandomSeed;
            }
            newEntity.CharacterInstanceSubData.CharacterName = this.CharacterInstanceSubData.CharacterName;
            newEntity.CharacterInstanceSubData.TypeAsUntransformedCharacter = this.CharacterInstanceSubData.TypeAsUntransformedCharacter;
        }

        // Animation counters always restart. Jump counters reset only when the ability to fly
        // differs between the old and new entity.
        if (newEntity.ActorInstanceSubData != null) {
            //wipe these out so the next animation counter can continue properly
            newEntity.ActorInstanceSubData.AnimationCounters = null;

            if (newEntity.GetEffectiveCanFly(false) != this.GetEffectiveCanFly(false)) {
                //wipe jump data only if I now have wings where I did not before, or not now where I used to!
                newEntity.ActorInstanceSubData.NumberOfJumpsUsed = 0;
                newEntity.ActorInstanceSubData.ElapsedJumpTimeThisJump = 0;
            }
        }

        // When asked, any just-entered-chunk invincibility on the new entity, including any moved
        // across with the conditions, is stripped.
        if (RemoveJustEnteredChunkInvincibility) {
            if (newEntity.GetHasCondition(OngoingConditionType.JustEnteredChunkInvincibility))
                newEntity.RemoveAnyInstancesOfCondition(OngoingConditionType.JustEnteredChunkInvincibility);
        }

        return newEntity;
    }

    /// <summary>
    /// DO NOT USE THIS IN MOST CASES - JUST THE MOST LIMITED OF METAMORPHOSIS CASES.
    /// YOU ARE LIKELY MORE LOOKING FOR NonPlayerActorEntityOnly_MetamorphoseOnDeath
    /// </summary>
    public void ActorEntityOnly_MetamorphoseInto_Replace(GameEntityType TypeToSwitchTo) {
        // Swaps type data in place on the same object, so identity, chunk membership and all
        // instance data stay. The ability to fly is sampled under the old type so the jump reset
        // can compare it with the new one.
        GameEntityTypeData oldData = this.TypeData;
        bool wasAbleToFly = this.GetEffectiveCanFly(false);
        this.TypeData = GameEntityTypeData.Lookup[(int)TypeToSwitchTo];
        if (this.ActorInstanceSubData != null) {
            //wipe these out so the next animation counter can continue properly
            this.ActorInstanceSubData.AnimationCounters = null;

            if (this.GetEffectiveCanFly(false) != wasAbleToFly) {
                //wipe jump data only if I now have wings where I did not before, or not now where I used to!
                this.ActorInstanceSubData.NumberOfJumpsUsed = 0;
                this.ActorInstanceSubData.ElapsedJumpTimeThisJump = 0;
            }
        }
    }

    /// <summary>
    /// Non-player characters take the new type's inherent maximum stamina before the refill. Player
    /// characters keep their own maximum. Common cleanup comes last, once the type is switched.
    /// </summary>
    public void NonPlayerActorEntityOnly_MetamorphoseOnDeath(GameEntityType TypeToSwitchTo) {
        ActorEntityOnly_MetamorphoseInto_Replace(TypeToSwitchTo);
        if (this.CharacterInstanceSubData != null && this.PlayerCharacterInstanceSubData == null) {
            this.CharacterInstanceSubData.MaxStamina = this.TypeData.InherentMaxStamina;
        }
        this.SetStaminaToTrueMax();
        ActorOnly_DoPostTypeDataSwitchCleanup();
    }

    /// <summary>
    /// Requires actor sub-data. Clears AI behavior and animation counters. A non-negative
    /// StartingScaleRegardlessOfCreatedBy sets the scale; failing that, a Shrink death effect sets
    /// 0.4, and otherwise the scale is untouched.
    /// </summary>
    private void ActorOnly_DoPostTypeDataSwitchCleanup() {
        //wipe these out so the next animation counter can continue properly
        this.ActorInstanceSubData.aiCurrentBehavior = null;
        this.ActorInstanceSubData.AnimationCounters = null;

        if (this.TypeData.StartingScaleRegardlessOfCreatedBy >= 0f) this.CurrentScaleSim = this.TypeData.StartingScaleRegardlessOfCreatedBy;
        else if (this.TypeData.DeathEffect == DeathEffect.Shrink) this.CurrentScaleSim = 0.4f;
    }

    /// <summary>
    /// Same as the death form change but without stamina changes.
    /// </summary>
    public void NonPlayerActorEntityOnly_MetamorphoseDueToChangeFormAbility(GameEntityType TypeToSwitchTo) {
        ActorEntityOnly_MetamorphoseInto_Replace(TypeToSwitchTo);
        ActorOnly_DoPostTypeDataSwitchCleanup();
    }

    /// <summary>
    /// Chunk and location are captured first, and the old entity then runs the first removal stage
    /// with immediate removal. The generating process adds one new entity at that location with
    /// scale 1 and the old creator message ID. Others add every entity recorded in the result and
    /// return the last, or null if there were none.
    /// </summary>
    public GameEntity StaticEntityOnly_MetamorphoseInto(GameEntityType TypeToSwitchTo, AbilityUseResult Result) {
        Chunk chunk = this.CurrentChunk;
        ZenmevelPoint pos = this.CurrentLocation;
        this.ProcessFirstStageOfRemoval(new RemovalData(this, false, false), true);

        GameEntity newEntity = null;
        if (Result.IsBeingGeneratedByThisProcess) {
            newEntity = chunk.ResultGenerationOnly_AddNewEntity(TypeToSwitchTo, pos, 1f, Configuration.PermanentRandom, CreationCollision.DoNormalCollision, this.CreatedByOriginalMessageID);
            Result.AddNewlySpawnedEntity(newEntity);
        } else {
            while (Result.GetHasMoreNewlySpawnedEntities())
                newEntity = Result.GetNextNewlySpawnedEntityAndAddThemToChunk(this.CurrentChunk);
        }
        return newEntity;
    }
}

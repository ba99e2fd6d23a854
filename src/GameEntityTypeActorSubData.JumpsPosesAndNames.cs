/*
 * Sets up an actor type's jump tuning, its animation frames per stance, random names, NPC
 * eligibility and where magic is emitted from. The jump helpers start from a standard preset and
 * then scale the rates and jump time, so each result depends on which preset ran last. The pose
 * initializers build atlas paths from TypeFolder and ImageFolderForCharacter, load them through
 * Game.Instance.LoadImage, and fill ImageSet per stance, either from frame arrays or from one
 * GameImageIndexer per frame. Name lookup reads every .txt file in a names subdirectory into the
 * shared RandomNameTempList on each call, picks one line, and clears the list again.
 */
using System;
using UnityEngine;

public partial class GameEntityTypeActorSubData
{
    /// <summary>
    /// Resets every jump field to a fixed preset, so any earlier scaling is discarded. Players get
    /// a lower top rate (1000 vs 1100), a longer jump time (0.2 vs 0.16) and a 2-tile rather than
    /// 3-tile clearance check.
    /// </summary>
    private void SetStandardJumpOptions(bool IsForPlayer)
    {
        JumpAcceleration = 2000f; // when it's this high, then it goes up before falling, otherwise it just sits there when it levels out
        if ( IsForPlayer )
        {
            MinimumJumpRate = 600f;
            MaximumJumpRate = 1000f;
            MaximumElapsedJumpTime = 0.2f;
            NumberOfTilesHighToCheckForCanJump = 2;
        }
        else
        {
            MinimumJumpRate = 600f;
            MaximumJumpRate = 1100f;
            MaximumElapsedJumpTime = 0.16f;
            NumberOfTilesHighToCheckForCanJump = 3;
        }
    }

    /// <summary>
    /// Divides whatever MaximumElapsedJumpTime already holds, so it must run after a preset. Each
    /// repeat call shrinks it again: after the non-player preset 0.16 becomes 0.1. The rates are
    /// left as they are.
    /// </summary>
    private void SetThreeQuartersHeightOfExistingJump()
    {
        
        MaximumElapsedJumpTime /= 1.6f;
        NumberOfTilesHighToCheckForCanJump = 3;
    }
    /// <summary>
    /// Worked result from the non-player preset: rates 600/1100 become 400 and about 733.3, jump
    /// time 0.16 becomes about 0.107, and clearance drops to 2 tiles.
    /// </summary>
    private void SetHalfHeightJumpOptions()
    {
        SetStandardJumpOptions(false);
        SetHalfHeightOfExistingJump();
    }
    /// <summary>
    /// Scales the current values rather than a preset, so calling it twice cuts the rates and time
    /// to a quarter of the values divided by 2.25.
    /// </summary>
    private void SetHalfHeightOfExistingJump()
    {
        MinimumJumpRate /= 1.5f;
        MaximumJumpRate /= 1.5f;
        MaximumElapsedJumpTime /= 1.5f;
        NumberOfTilesHighToCheckForCanJump = 2;
    }
    /// <summary>
    /// Raises only the rates, to 840/1540; jump time stays 0.16. The clearance check grows to 6
    /// tiles to match.
    /// </summary>
    private void SetMuchHigherJumpOptions()
    {
        SetStandardJumpOptions(false);
        MinimumJumpRate *= 1.4f;
        MaximumJumpRate *= 1.4f;
        NumberOfTilesHighToCheckForCanJump = 6;
    }
    /// <summary>
    /// The only preset that also lengthens the jump time. The non-player values become 1200/2200
    /// and 0.224 seconds, with a 14-tile clearance check.
    /// </summary>
    private void SetVastlyHigherJumpOptions()
    {
        SetStandardJumpOptions(false);
        MinimumJumpRate *= 2.0f;
        MaximumJumpRate *= 2.0f;
        MaximumElapsedJumpTime *= 1.4f;
        NumberOfTilesHighToCheckForCanJump = 14;
    }

    /// <summary>
    /// Gives rates of 630/1155 from the non-player preset, with a 4-tile clearance check.
    /// </summary>
    private void SetSlightlyHigherJumpOptions()
    {
        SetStandardJumpOptions(false);
        MinimumJumpRate *= 1.05f;
        MaximumJumpRate *= 1.05f;
        NumberOfTilesHighToCheckForCanJump = 4;
    }

    /// <summary>
    /// Gives rates of 690/1265, with the same 6-tile clearance as the much-higher preset despite
    /// the smaller boost.
    /// </summary>
    private void SetSomewhatHigherJumpOptions()
    {
        SetStandardJumpOptions(false);
        MinimumJumpRate *= 1.15f;
        MaximumJumpRate *= 1.15f;
        NumberOfTilesHighToCheckForCanJump = 6;
    }

    /// <summary>
    /// Keeps the preset's jump time and clearance and only scales the rates. For a player, 600/1000
    /// becomes 420/700, with 0.2 seconds and 2 tiles unchanged.
    /// </summary>
    private void SetSlightlyLowerJumpOptions(bool IsForPlayer)
    {
        SetStandardJumpOptions(IsForPlayer);
        MinimumJumpRate *= 0.7f;
        MaximumJumpRate *= 0.7f;
    }
    
    /// <summary>
    /// Loads one atlas, Folder/Base/Base_Dict, and gives each of the seven stances its own frame
    /// array from it. The attack frames (Atk) fill the Magic stance. The flag set at the end marks
    /// the image set as using this array-driven layout.
    /// </summary>
    public void InitializeNewCharacterPoses( GameEntityTypeData TypeData, string TypeFolder, int MainImageSize, float AnimationSpeed, int[] Atk, int[] Stand, int[] Walk, int[] Run, int[] JumpHold, int[] Fall, int[] DuckHold)
    {
        string animationBaseName = ImageFolderForCharacter;
        string mainDictionaryPath = TypeFolder + "/" + animationBaseName + "/" + animationBaseName + "_Dict";
        // Every stance below indexes into this single atlas, so the arrays must hold frame
        // positions that exist in it.
        GameImage atlasMain = Game.Instance.LoadImage(mainDictionaryPath, MainImageSize, CompressionType.None, TextureWrapMode.Clamp);

        ImageSet.SetStanceDataFromArray(ActorImageStance.Magic, MainImageSize, Atk, AnimationSpeed, false, atlasMain);
        ImageSet.SetStanceDataFromArray(ActorImageStance.Standing, MainImageSize, Stand, AnimationSpeed, false, atlasMain);
        ImageSet.SetStanceDataFromArray(ActorImageStance.Walk, MainImageSize, Walk, AnimationSpeed, false, atlasMain);
        ImageSet.SetStanceDataFromArray(ActorImageStance.Run, MainImageSize, Run, AnimationSpeed, false, atlasMain);
        ImageSet.SetStanceDataFromArray(ActorImageStance.Jump, MainImageSize, JumpHold, AnimationSpeed, false, atlasMain);
        ImageSet.SetStanceDataFromArray(ActorImageStance.Fall, MainImageSize, Fall, AnimationSpeed, false, atlasMain);
        ImageSet.SetStanceDataFromArray(ActorImageStance.DuckHold, MainImageSize, DuckHold, AnimationSpeed, false, atlasMain);

        ImageSet.IsUsingNewStyleCharacterAnimations = true;
    }

    /// <summary>
    /// Same single-atlas layout as the character version, but the WalkRun array is reused for Walk,
    /// Run, Jump, Fall and DuckHold, so a monster shows its walk cycle while airborne or ducking.
    /// </summary>
    public void InitializeNewMonsterPoses(GameEntityTypeData TypeData, string TypeFolder, int MainImageSize, float AnimationSpeed, int[] Atk, int[] Stand, int[] WalkRun)
    {
        string animationBaseName = ImageFolderForCharacter;
        string mainDictionaryPath = TypeFolder + "/" + animationBaseName + "/" + animationBaseName + "_Dict";
        GameImage atlasMain = Game.Instance.LoadImage(mainDictionaryPath, MainImageSize, CompressionType.None, TextureWrapMode.Clamp);

        ImageSet.SetStanceDataFromArray(ActorImageStance.Magic, MainImageSize, Atk, AnimationSpeed, false, atlasMain);
        ImageSet.SetStanceDataFromArray(ActorImageStance.Standing, MainImageSize, Stand, AnimationSpeed, false, atlasMain);
        ImageSet.SetStanceDataFromArray(ActorImageStance.Walk, MainImageSize, WalkRun, AnimationSpeed, false, atlasMain);
        ImageSet.SetStanceDataFromArray(ActorImageStance.Run, MainImageSize, WalkRun, AnimationSpeed, false, atlasMain);
        ImageSet.SetStanceDataFromArray(ActorImageStance.Jump, MainImageSize, WalkRun, AnimationSpeed, false, atlasMain);
        ImageSet.SetStanceDataFromArray(ActorImageStance.Fall, MainImageSize, WalkRun, AnimationSpeed, false, atlasMain);
        ImageSet.SetStanceDataFromArray(ActorImageStance.DuckHold, MainImageSize, WalkRun, AnimationSpeed, false, atlasMain);
        
        ImageSet.IsUsingNewStyleCharacterAnimations = true;
    }

    /// <summary>
    /// Differs from the plain monster setup only in the Magic stance, which reads its Atk frames
    /// from a second atlas ending in Attack_Dict. The Atk indices therefore refer to positions in
    /// that atlas, not in the main one.
    /// </summary>
    public void InitializeNewMonsterPosesSeparateAttackDict(GameEntityTypeData TypeData, string TypeFolder, int MainImageSize, float AnimationSpeed, int[] Atk, int[] Stand, int[] WalkRun)
    {
        string animationBaseName = ImageFolderForCharacter;
        string mainDictionaryPath = TypeFolder + "/" + animationBaseName + "/" + animationBaseName + "_Dict";
        string attackDictionaryPath = TypeFolder + "/" + animationBaseName + "/" + animationBaseName + "Attack_Dict";
        GameImage atlasMain = Game.Instance.LoadImage(mainDictionaryPath, MainImageSize, CompressionType.None, TextureWrapMode.Clamp);
        GameImage atlasAttack = Game.Instance.LoadImage(attackDictionaryPath, MainImageSize, CompressionType.None, TextureWrapMode.Clamp);

        ImageSet.SetStanceDataFromArray(ActorImageStance.Magic, MainImageSize, Atk, AnimationSpeed, false, atlasAttack);
        ImageSet.SetStanceDataFromArray(ActorImageStance.Standing, MainImageSize, Stand, AnimationSpeed, false, atlasMain);
        ImageSet.SetStanceDataFromArray(ActorImageStance.Walk, MainImageSize, WalkRun, AnimationSpeed, false, atlasMain);
        ImageSet.SetStanceDataFromArray(ActorImageStance.Run, MainImageSize, WalkRun, AnimationSpeed, false, atlasMain);
        ImageSet.SetStanceDataFromArray(ActorImageStance.Jump, MainImageSize, WalkRun, AnimationSpeed, false, atlasMain);
        ImageSet.SetStanceDataFromArray(ActorImageStance.Fall, MainImageSize, WalkRun, AnimationSpeed, false, atlasMain);
        ImageSet.SetStanceDataFromArray(ActorImageStance.DuckHold, MainImageSize, WalkRun, AnimationSpeed, false, atlasMain);

        ImageSet.IsUsingNewStyleCharacterAnimations = true;
    }
    /// <summary>
    /// Standing, Walk and Run read from the WalkRun_Dict atlas, so the Stand and WalkRun indices
    /// are positions there. Magic, Jump, Fall and DuckHold read from the main atlas, yet Jump, Fall
    /// and DuckHold still use the WalkRun array as their indices.
    /// </summary>
    public void InitializeNewMonsterPosesSeparateWalkRunDict(GameEntityTypeData TypeData, string TypeFolder, int MainImageSize, float AnimationSpeed, int[] Atk, int[] Stand, int[] WalkRun)
    {
        string animationBaseName = ImageFolderForCharacter;
        string mainDictionaryPath = TypeFolder + "/" + animationBaseName + "/" + animationBaseName + "_Dict";
        string walkRunDictionaryPath = TypeFolder + "/" + animationBaseName + "/" + animationBaseName + "WalkRun_Dict";
        GameImage atlasWalkRun = Game.Instance.LoadImage(walkRunDictionaryPath, MainImageSize, CompressionType.None, TextureWrapMode.Clamp);
        GameImage atlasMain = Game.Instance.LoadImage(mainDictionaryPath, MainImageSize, CompressionType.None, TextureWrapMode.Clamp);

        ImageSet.SetStanceDataFromArray(ActorImageStance.Magic, MainImageSize, Atk, AnimationSpeed, false, atlasMain);
        ImageSet.SetStanceDataFromArray(ActorImageStance.Standing, MainImageSize, Stand, AnimationSpeed, false, atlasWalkRun);
        ImageSet.SetStanceDataFromArray(ActorImageStance.Walk, MainImageSize, WalkRun, AnimationSpeed, false, atlasWalkRun);
        ImageSet.SetStanceDataFromArray(ActorImageStance.Run, MainImageSize, WalkRun, AnimationSpeed, false, atlasWalkRun);
        ImageSet.SetStanceDataFromArray(ActorImageStance.Jump, MainImageSize, WalkRun, AnimationSpeed, false, atlasMain);
        ImageSet.SetStanceDataFromArray(ActorImageStance.Fall, MainImageSize, WalkRun, AnimationSpeed, false, atlasMain);
        ImageSet.SetStanceDataFromArray(ActorImageStance.DuckHold, MainImageSize, WalkRun, AnimationSpeed, false, atlasMain);

        ImageSet.IsUsingNewStyleCharacterAnimations = true;
    }
    /// <summary>
    /// Like the separate-walk-run layout, but Jump, Fall and DuckHold take their own arrays,
    /// indexed into the main atlas.
    /// </summary>
    public void InitializeNewMonsterPosesSeparateWalkRunDictWithExtras(GameEntityTypeData TypeData, string TypeFolder, int MainImageSize, float AnimationSpeed, int[] Atk, int[] Stand, int[] WalkRun, int[] DuckHold, int[] JumpHold, int[] FallHold)
    {
        string animationBaseName = ImageFolderForCharacter;
        string mainDictionaryPath = TypeFolder + "/" + animationBaseName + "/" + animationBaseName + "_Dict";
        string walkRunDictionaryPath = TypeFolder + "/" + animationBaseName + "/" + animationBaseName + "WalkRun_Dict";
        GameImage atlasWalkRun = Game.Instance.LoadImage(walkRunDictionaryPath, MainImageSize, CompressionType.None, TextureWrapMode.Clamp);
        GameImage atlasMain = Game.Instance.LoadImage(mainDictionaryPath, MainImageSize, CompressionType.None, TextureWrapMode.Clamp);

        ImageSet.SetStanceDataFromArray(ActorImageStance.Magic, MainImageSize, Atk, AnimationSpeed, false, atlasMain);
        ImageSet.SetStanceDataFromArray(ActorImageStance.Standing, MainImageSize, Stand, AnimationSpeed, false, atlasWalkRun);
        ImageSet.SetStanceDataFromArray(ActorImageStance.Walk, MainImageSize, WalkRun, AnimationSpeed, false, atlasWalkRun);
        ImageSet.SetStanceDataFromArray(ActorImageStance.Run, MainImageSize, WalkRun, AnimationSpeed, false, atlasWalkRun);
        ImageSet.SetStanceDataFromArray(ActorImageStance.Jump, MainImageSize, JumpHold, AnimationSpeed, false, atlasMain);
        ImageSet.SetStanceDataFromArray(ActorImageStance.Fall, MainImageSize, FallHold, AnimationSpeed, false, atlasMain);
        ImageSet.SetStanceDataFromArray(ActorImageStance.DuckHold, MainImageSize, DuckHold, AnimationSpeed, false, atlasMain);

        ImageSet.IsUsingNewStyleCharacterAnimations = true;
    }

    /// <summary>
    /// Walk, Run and DuckHold use the WalkRun frames from the Walk_Dict atlas. The Fly frames fill
    /// the Jump stance and Fall has its own array, both from the main atlas alongside Atk and
    /// Stand.
    /// </summary>
    public void InitializeNewHenchmanOrOverlordPoses(GameEntityTypeData TypeData, string TypeFolder, int MainImageSize, float AnimationSpeed, int[] Atk, int[] Stand, int[] WalkRun, int[] Fly, int[] Fall)
    {
        string animationBaseName = ImageFolderForCharacter;
        string mainDictionaryPath = TypeFolder + "/" + animationBaseName + "/" + animationBaseName + "_Dict";
        string walkDictionaryPath = TypeFolder + "/" + animationBaseName + "/" + animationBaseName + "Walk_Dict";

        GameImage atlasMain = Game.Instance.LoadImage(mainDictionaryPath, MainImageSize, CompressionType.None, TextureWrapMode.Clamp);
        GameImage atlasWalk = Game.Instance.LoadImage(walkDictionaryPath, MainImageSize, CompressionType.None, TextureWrapMode.Clamp);

        ImageSet.SetStanceDataFromArray(ActorImageStance.Magic, MainImageSize, Atk, AnimationSpeed, false, atlasMain);
        ImageSet.SetStanceDataFromArray(ActorImageStance.Standing, MainImageSize, Stand, AnimationSpeed, false, atlasMain);
        ImageSet.SetStanceDataFromArray(ActorImageStance.Walk, MainImageSize, WalkRun, AnimationSpeed, false, atlasWalk);
        ImageSet.SetStanceDataFromArray(ActorImageStance.Run, MainImageSize, WalkRun, AnimationSpeed, false, atlasWalk);
        ImageSet.SetStanceDataFromArray(ActorImageStance.Jump, MainImageSize, Fly, AnimationSpeed, false, atlasMain);
        ImageSet.SetStanceDataFromArray(ActorImageStance.Fall, MainImageSize, Fall, AnimationSpeed, false, atlasMain);
        ImageSet.SetStanceDataFromArray(ActorImageStance.DuckHold, MainImageSize, WalkRun, AnimationSpeed, false, atlasWalk);

        ImageSet.IsUsingNewStyleCharacterAnimations = true;
    }

    /// <summary>
    /// Every stance gets the same frame count, the sum of FramesPerDictionary. Stand, Hit, Magic,
    /// Jump and Fall are each loaded as one image over the whole frame range, while the walk cycle
    /// is cut per frame from one or more numbered walk atlases. The PoseFlags decide which sheets
    /// are loaded and which stances borrow another stance's frames.
    /// </summary>
    public void InitializeStandardCharacterPoses(GameEntityTypeData TypeData, string TypeFolder, float AnimationSpeed, int[] FramesPerDictionary, int MainImageSize, PoseFlags PoseFlags, CompressionType Compression)
    {
        // For example, FramesPerDictionary {3, 2} gives 5 frames for every stance set up below.
        int totalFrameCount = 0;
        for ( int i = 0; i < FramesPerDictionary.Length; i++ )
            totalFrameCount += FramesPerDictionary[i];

        // Only these four stances get frame counts up front; Jump and Fall are sized later, and
        // only when their flags are on.
        ImageSet.SetNumberOfAnimationFramesForStance(ActorImageStance.Standing, totalFrameCount, AnimationSpeed, false);
        ImageSet.SetNumberOfAnimationFramesForStance(ActorImageStance.Magic, totalFrameCount, AnimationSpeed, false);
        ImageSet.SetNumberOfAnimationFramesForStance(ActorImageStance.Walk, totalFrameCount, AnimationSpeed, false);
        ImageSet.SetNumberOfAnimationFramesForStance(ActorImageStance.Run, totalFrameCount, AnimationSpeed, false);
        
        bool usesWalkingStandAnimations = (PoseFlags & PoseFlags.UsesWalkingAnimationsWhileStanding) == PoseFlags.UsesWalkingAnimationsWhileStanding;
        bool useStandingAnimationForHit = (PoseFlags & PoseFlags.UseStandingAnimationForHit) == PoseFlags.UseStandingAnimationForHit;
        bool useWalkingAnimationForHit = (PoseFlags & PoseFlags.UseWalkingAnimationForHit) == PoseFlags.UseWalkingAnimationForHit;
        bool useWalkingAnimationForMagic = (PoseFlags & PoseFlags.UseWalkingAnimationForMagic) == PoseFlags.UseWalkingAnimationForMagic;
        bool useStandingAnimationForMagic = (PoseFlags & PoseFlags.UseStandingAnimationForMagic) == PoseFlags.UseStandingAnimationForMagic;
        bool useHitAnimationForMagic = (PoseFlags & PoseFlags.UseHitAnimationForMagic) == PoseFlags.UseHitAnimationForMagic;
        // The full-player flag turns on both the jump and fall sheets below, whatever their own
        // flags say.
        bool useFullPlayerAnimations = (PoseFlags & PoseFlags.UseFullPlayerAnimations) == PoseFlags.UseFullPlayerAnimations;
        bool usesJumpAnimation = useFullPlayerAnimations || (PoseFlags & PoseFlags.UseJumpAnimation) == PoseFlags.UseJumpAnimation;
        bool usesFallAnimation = useFullPlayerAnimations || (PoseFlags & PoseFlags.UseFallAnimation) == PoseFlags.UseFallAnimation;
        bool usesWalkingAnimationsForEverything = (PoseFlags & PoseFlags.UsesWalkingAnimationsForEverything) == PoseFlags.UsesWalkingAnimationsForEverything;

        string animationBaseName = ImageFolderForCharacter;
        // With this flag no separate sheets load at all; the walk loop below fills Standing and
        // Magic from the walk frames instead.
        if ( usesWalkingAnimationsForEverything )
        {
            //nothing to set
        }
        else
        {
            // When standing borrows the walk frames, the walk loop fills Standing one frame at a
            // time instead.
            if (!usesWalkingStandAnimations)
            {
                string standingBaseName = TypeFolder + "/" + animationBaseName + "/" + animationBaseName + "Stand";
                GameImage standingMainImage = Game.Instance.LoadImage(standingBaseName, MainImageSize, Compression, TextureWrapMode.Clamp);
                // Passes the hit and magic flags so the Magic stance can reuse this stand sheet.
                SetStandingImage(0, totalFrameCount-1, standingMainImage, useStandingAnimationForHit, useStandingAnimationForMagic);
            }

            // The hit sheet is loaded only when neither standing nor walking stands in for it, and
            // it is stored under the Magic stance.
            if ( !useStandingAnimationForHit && !useWalkingAnimationForHit )
            {
                string hitBaseName = TypeFolder + "/" + animationBaseName + "/" + animationBaseName + "Hit";
                GameImage hitMainImage = Game.Instance.LoadImage(hitBaseName, MainImageSize, Compression, TextureWrapMode.Clamp);
                ImageSet.SetImage(ActorImageStance.Magic, 0, totalFrameCount - 1, hitMainImage);

                if (useHitAnimationForMagic)
                {
                    ImageSet.SetImage( ActorImageStance.Magic, 0, totalFrameCount - 1, hitMainImage);
                }
            }
           
            // Runs after the hit block, so when both sheets load, the Magic sheet overwrites the
            // hit frames. Setting UseHitAnimationForMagic skips this load and keeps the hit
            // frames.
            if (!useStandingAnimationForMagic && !useHitAnimationForMagic && !useWalkingAnimationForMagic)
            {
                string shootBaseName = TypeFolder + "/" + animationBaseName + "/" + animationBaseName + "Magic";
                GameImage shootMainImage = Game.Instance.LoadImage(shootBaseName, MainImageSize, Compression, TextureWrapMode.Clamp);
                ImageSet.SetImage(ActorImageStance.Magic, 0, totalFrameCount - 1, shootMainImage);
            }

            if (usesJumpAnimation)
            {
                ImageSet.SetNumberOfAnimationFramesForStance(ActorImageStance.Jump, totalFrameCount, AnimationSpeed, false);

                string jumpTwoPhoneBaseName = TypeFolder + "/" + animationBaseName + "/" + animationBaseName + "Jump";
                GameImage jumpTwoPhoneImage = Game.Instance.LoadImage(jumpTwoPhoneBaseName, MainImageSize, Compression, TextureWrapMode.Clamp);

                ImageSet.SetImage(ActorImageStance.Jump, 0, totalFrameCount - 1, jumpTwoPhoneImage);
                // Spinning is tied to the full-player flag, not to UseJumpAnimation alone.
                if ( useFullPlayerAnimations )
                    SpinsWhileJumping = true;
            }

            if (usesFallAnimation)
            {
                ImageSet.SetNumberOfAnimationFramesForStance(ActorImageStance.Fall, totalFrameCount, AnimationSpeed, false);

                string fallBaseName = TypeFolder + "/" + animationBaseName + "/" + animationBaseName + "Fall";
                GameImage fallImage = Game.Instance.LoadImage(fallBaseName, MainImageSize, Compression, TextureWrapMode.Clamp);
                ImageSet.SetImage(ActorImageStance.Fall, 0, totalFrameCount - 1, fallImage);
            }
        }

        // The walk atlases live in their own subfolder: Folder/Base/BaseWalk/BaseWalk_Dict for the
        // first, then _Dict2, _Dict3 and so on.
        string walkBaseName = TypeFolder + "/" + animationBaseName + "/" + animationBaseName + "Walk/" + animationBaseName + "Walk";
        GameImage mainImage = Game.Instance.LoadImage(walkBaseName + "_Dict", MainImageSize, Compression, TextureWrapMode.Clamp);
        
        // dictionaryIndex picks the walk atlas and currentFrameInDictionary is the frame inside
        // it. With {3, 2}, frames 0 to 2 come from _Dict at positions 0 to 2, and frames 3 and 4
        // from _Dict2 at positions 0 and 1.
        int dictionaryIndex = 0;
        int currentFrameInDictionary = 0;
        for (int i = 0; i < totalFrameCount; i++ )
        {
            // Walk and Run always share the same walk frame.
            ImageSet.SetImage(ActorImageStance.Walk, i, new GameImageIndexer(mainImage, MainImageSize, currentFrameInDictionary));
            ImageSet.SetImage(ActorImageStance.Run, i, new GameImageIndexer(mainImage, MainImageSize, currentFrameInDictionary));
            if ( usesWalkingAnimationsForEverything || usesWalkingStandAnimations )
            {
                SetStandingImage(i, new GameImageIndexer(mainImage, MainImageSize, currentFrameInDictionary), useStandingAnimationForHit, useStandingAnimationForMagic);
            }

            if ( usesWalkingAnimationsForEverything || useWalkingAnimationForMagic )
            {
                ImageSet.SetImage( ActorImageStance.Magic, i, new GameImageIndexer(mainImage, MainImageSize, currentFrameInDictionary));
            }

            currentFrameInDictionary++;
            // When the current atlas runs out of frames, move to the next atlas and restart at its
            // first frame.
            if ( currentFrameInDictionary >= FramesPerDictionary[dictionaryIndex] )
            {
                dictionaryIndex++;
                currentFrameInDictionary = 0;
            }
            // Once past the first atlas, the numbered atlas (index plus one) is fetched again on
            // every remaining frame, so the indexers built on the next pass point at it.
            if (dictionaryIndex > 0)
            {
                mainImage = Game.Instance.LoadImage(walkBaseName + "_Dict" + (dictionaryIndex + 1), MainImageSize, Compression, TextureWrapMode.Clamp);
            }

        }

        // Cleared after every stance is filled, so this image set does not mirror a missing
        // opposite-facing set.
        ImageSet.InvertsOnMissingOppositeSet = false;
    }

    /// <summary>
    /// Range form, used with one full sheet: Standing always gets the image, and Magic gets the
    /// same frames when either flag asks standing to stand in for it.
    /// </summary>
    private void SetStandingImage( int StartFrameIndex, int EndFrameIndex, IGameImage MainImage, bool UseStandingAnimationForHit, bool UseStandingAnimationForMagic )
    {
        ImageSet.SetImage(ActorImageStance.Standing, StartFrameIndex, EndFrameIndex, MainImage);
        if (UseStandingAnimationForHit)
            ImageSet.SetImage(ActorImageStance.Magic, StartFrameIndex, EndFrameIndex, MainImage);
        if (UseStandingAnimationForMagic)
            ImageSet.SetImage(ActorImageStance.Magic, StartFrameIndex, EndFrameIndex, MainImage);
    }
    /// <summary>
    /// Single-frame form of the same rule, used by the walk loop for each borrowed frame.
    /// </summary>
    private void SetStandingImage(int FrameIndex, IGameImage MainImage, bool UseStandingAnimationForHit, bool UseStandingAnimationForMagic)
    {
        ImageSet.SetImage(ActorImageStance.Standing, FrameIndex, MainImage);
        if (UseStandingAnimationForHit)
            ImageSet.SetImage(ActorImageStance.Magic, FrameIndex, MainImage);
        if (UseStandingAnimationForMagic)
            ImageSet.SetImage(ActorImageStance.Magic, FrameIndex, MainImage);
    }

    /// <summary>
    /// One frame sequence drives six stances. DuckHold is not set here. CountsUpAndDown is passed
    /// through for every stance, and the atlas stepping works as in the standard pose setup, with
    /// files named BaseFilename_Dict, _Dict2 and so on.
    /// </summary>
    public void InitializeSingleAnimationForEverything(string BaseFilename, float AnimationSpeed, int[] FramesPerDictionary, int MainImageSize, CompressionType Compression, bool CountsUpAndDown)
    {
        int totalFrameCount = 0;
        for (int i = 0; i < FramesPerDictionary.Length; i++)
            totalFrameCount += FramesPerDictionary[i];

        ImageSet.SetNumberOfAnimationFramesForStance(ActorImageStance.Standing, totalFrameCount, AnimationSpeed, CountsUpAndDown);
        ImageSet.SetNumberOfAnimationFramesForStance(ActorImageStance.Jump, totalFrameCount, AnimationSpeed, CountsUpAndDown);
        ImageSet.SetNumberOfAnimationFramesForStance(ActorImageStance.Magic, totalFrameCount, AnimationSpeed, CountsUpAndDown);
        ImageSet.SetNumberOfAnimationFramesForStance(ActorImageStance.Fall, totalFrameCount, AnimationSpeed, CountsUpAndDown);
        ImageSet.SetNumberOfAnimationFramesForStance(ActorImageStance.Walk, totalFrameCount, AnimationSpeed, CountsUpAndDown);
        ImageSet.SetNumberOfAnimationFramesForStance(ActorImageStance.Run, totalFrameCount, AnimationSpeed, CountsUpAndDown);
        

        GameImage mainImage = Game.Instance.LoadImage(BaseFilename + "_Dict", MainImageSize, Compression, TextureWrapMode.Clamp);

        int dictionaryIndex = 0;
        int currentFrameInDictionary = 0;
        for (int i = 0; i < totalFrameCount; i++)
        {
            // One indexer is shared by all six stances, so each stance shows the same frame at the
            // same index.
            GameImageIndexer indexer = new GameImageIndexer(mainImage, MainImageSize, currentFrameInDictionary);

            ImageSet.SetImage(ActorImageStance.Standing, i, indexer);
            ImageSet.SetImage(ActorImageStance.Jump, i, indexer);
            ImageSet.SetImage(ActorImageStance.Magic, i, indexer);
            ImageSet.SetImage(ActorImageStance.Fall, i, indexer);
            ImageSet.SetImage(ActorImageStance.Walk, i, indexer);
            ImageSet.SetImage(ActorImageStance.Run, i, indexer);
            
            currentFrameInDictionary++;
            if (currentFrameInDictionary >= FramesPerDictionary[dictionaryIndex])
            {
                dictionaryIndex++;
                currentFrameInDictionary = 0;
            }
            if (dictionaryIndex > 0)
            {
                mainImage = Game.Instance.LoadImage(BaseFilename + "_Dict" + (dictionaryIndex + 1), MainImageSize, Compression, TextureWrapMode.Clamp);
            }
        }

        ImageSet.InvertsOnMissingOppositeSet = false;
    }
    
    public void InitializeStandardCharacterDeathAnimation( GameEntityTypeData TypeData, bool IsForNPCPlayerCharacter, int ImageSize )
    {
    }
    
    public string GetRandomFirstName()
    {
        return GetRandomNameInner(true);
    }
    public string GetRandomLastName()
    {
        return GetRandomNameInner(false);
    }
    /// <summary>
    /// Works in this order: last names for first-name-only types give an empty string, as do an
    /// empty subdirectory and a missing folder; otherwise a random line is picked from every .txt
    /// file under Logic/Names. The folder is read again from disk on every call.
    /// </summary>
    private string GetRandomNameInner(bool IsForFirstName)
    {
        string subDirectory = IsForFirstName ? FirstNameSubdirectory : LastNameSubdirectory;
        if (ShouldOnlyHaveFirstNames && !IsForFirstName)
            return "";
        if ( subDirectory == "" )
            return "";

        // Cleared before filling and again after picking, so the shared list never carries names
        // from one call into the next.
        RandomNameTempList.Clear();
        string nameDirectory = Configuration.CurrentDirectory + "Logic/Names/" + subDirectory;
        if (!System.IO.Directory.Exists(nameDirectory))
            return "";
        string[] files = System.IO.Directory.GetFiles(nameDirectory, "*.txt");
        for (int i = 0; i < files.Length; i++)
        {
            string file = files[i];
            string[] lines = System.IO.File.ReadAllLines(file);
            for ( int j = 0; j < lines.Length; j++ )
            {
                string line = lines[j];
                // Each line is added exactly as read, so every line of the files becomes a
                // possible result.
                RandomNameTempList.Add(line);
            }
        }
        string toReturn;
        // With no files or only empty files the list stays empty and the result is an empty
        // string.
        if (RandomNameTempList.Count > 0)
            toReturn = RandomNameTempList[Configuration.PermanentRandom.Next(0, RandomNameTempList.Count)];
        else
            toReturn = "";

        RandomNameTempList.Clear();
        return toReturn;
    }

    /// <summary>
    /// A type that can be both an NPC and a player character passes every check. When a playable
    /// character is required, that is the only way to pass. Otherwise the non-playable NPC type
    /// decides: it must be Full when MustBeFullNPC is true, and anything other than None when it is
    /// false.
    /// </summary>
    public bool GetCanBeNPC(bool MustBeFullNPC, bool MustBePlayableCharacter, bool NoLongerUsed)
    {
        if (MustBePlayableCharacter)
            return CanBeNPCAndPlayerCharacter;

        return (CanBeNPCAndPlayerCharacter || (MustBeFullNPC ? NonPlayableNPCType == NonPlayableNPCType.Full : NonPlayableNPCType != NonPlayableNPCType.None));
    }

    /// <summary>
    /// Starts from the base offset, mirrors X when facing West, scales both axes by CurrentSimScale
    /// with rounding, then scales Y again by HeightOnlyScale. For example, base (20, 40) facing
    /// West with scale 1.5 and height 0.5 gives X -30 and Y 60, then 30.
    /// </summary>
    public ZenmevelPoint GetEffectiveMagicEmissionPointOffset(ActorFacingDirection Facing, float CurrentSimScale, float HeightOnlyScale, ZenmevelPoint CurrentLocation, ZenmevelPoint TargetPoint)
    {
        var toReturn = BaseMagicEmissionPointOffset;
        if (Facing == ActorFacingDirection.West)
            toReturn.X = -toReturn.X;
        // Skipped at scale 1 so the base values are kept without rounding.
        if ( CurrentSimScale != 1f )
        {
            toReturn.X = Mathf.RoundToInt(toReturn.X*CurrentSimScale);
            toReturn.Y = Mathf.RoundToInt(toReturn.Y*CurrentSimScale);
        }
        if (HeightOnlyScale != 1f)
            toReturn.Y = Mathf.RoundToInt(toReturn.Y * HeightOnlyScale);

        // Only types that can be both NPC and player character are affected. When the target lies
        // within 10 units horizontally of the actor, X becomes 0 so the emission starts centred: a
        // target at X 105 with the actor at 100 gives X 0.
        if ( CanBeNPCAndPlayerCharacter )
        {
            if (TargetPoint.X >= CurrentLocation.X - 10 &&
                TargetPoint.X <= CurrentLocation.X + 10)
            {
                toReturn.X = 0;
            }
        }
        return toReturn;
    }
}

/*
 * Draws the floating overlays above a GameEntity (name and health bar, time-to-live bar, the local
 * player's own health bar, player name plates), decides whether its sounds are audible, writes its
 * stats into a text buffer, and turns the percentage totals gathered from ongoing conditions into
 * effective multipliers for damage, shot speed, cooldowns, gravity, jumps, swimming and ammo. Most
 * methods first return early on a server process, during GameStart or when a sub-data object is
 * null, then read CurrentStamina, CurrentLocation and the Total...FromOngoingConditions fields of
 * CharacterInstanceSubData. RenderHealthBar and RenderLocalPlayerHealthAndManaBar split one job
 * between them: the first skips the entity the local account controls and the second draws only
 * for that entity. The static scratch lists and random generators are shared by every GameEntity.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class GameEntity
{
    private static int EntityToEntityCollisionCheckCycleNonSim = 0;

    /// <summary>
    /// Both generators are seeded with 0, so each starts from the same fixed sequence on every run;
    /// being static, one instance of each serves all entities.
    /// </summary>
    private static MersenneTwister workingRandom = new MersenneTwister(0);
    private static MersenneTwister workingRandomForDirections = new MersenneTwister(0);

    //everything beyond this point will never be block scope and i'm tired of preallocating it.
    #region not block scope
    private static List<GameEntity> workingEntitiesCollidedWith = new List<GameEntity>();
    /// <summary>
    /// Like the list above, these are static lists reused across calls rather than allocated per
    /// use, so every GameEntity shares the same instances.
    /// </summary>
    private static List<GameEntity> workingExplosiveEntitiesCollidedWith = new List<GameEntity>();

    private static List<GameEntity> workingPotentialPursuitTargets = new List<GameEntity>();
    private static List<GameEntity> workingPotentialFiringTargets = new List<GameEntity>();
    #endregion

    /// <summary>
    /// Pairs an Ability with the time left before it may be sent again; as a struct it is copied by
    /// value, so a changed copy taken from a collection must be stored back for the change to
    /// stick.
    /// </summary>
    private struct ResendThresholdEntry
    {
        public Ability Ability;
        public float RemainingTimeUntilResendIsAllowed;
    }

    /// <summary>
    /// Draws the name and, unless damage passes to a parent, a percentage bar in screen units above
    /// the collision box; returns true only when the name was drawn, and false on any early exit
    /// (dead player, hidden type, zero scale, locally controlled entity, character picker open,
    /// shield-bar request, fully faded bar, or offscreen culling).
    /// </summary>
    public bool RenderHealthBar(UnityRenderer R, bool RenderSmaller, bool RenderForShieldBar, DrawLayer Layer)
    {
        if (IsDeadPlayer)
            return false;
        if (!TypeData.CanShowHealthBar)
            return false;
        if (CurrentScaleSim <= 0)
            return false;

        //no bar at all if this *is* the local player
        if (Game.Instance.ProcessMode != ProcessMode.MultiplayerServer && Game.Instance.RunStatus != RunStatus.GameStart && Game.Instance.LocalPlayerAccount != null && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity == this)
            return false;

        if (PickNewCharacterMenu.Instance.ShouldBeDrawnNextGUIFrame)
            return false;

        ZenmevelPoint loc = CurrentLocation;

        // Ratio of current to effective max stamina, clamped to 0..1 below; e.g. 750 of 1000 gives
        // 0.75 and a green bar, 300 of 1000 gives 0.3 and a red one.
        float healthPercentage = CurrentStamina / GetEffectiveMaxStamina(HealthMaxType.Normal);
        // Rounded up for the numeric label, so 12.2 stamina shows as 13 and a sliver of health
        // never reads as 0.
        int currentStamina = Mathf.CeilToInt(CurrentStamina);

        if (RenderForShieldBar)
            return false;

        if (healthPercentage < 0)
            healthPercentage = 0;
        if (healthPercentage > 1)
            healthPercentage = 1;

        // The enum size and the width and height ints must stay in step, since the ints drive
        // positioning and culling while the enum picks the drawn bar.
        PercentageBarSize barSize = PercentageBarSize.s100_12;
        int barWidth = 100;
        int barHeight = 12;
        if (RenderSmaller)
        {
            barSize = PercentageBarSize.s75_12;
            barWidth = 75;
            barHeight = 12;
        }

        // Top edge is the location Y minus collision height, an 8-unit gap and the bar height; X
        // is centered by subtracting half the width (barWidth >> 1), e.g. X 500 with width 100
        // starts at 450.
        int startY = loc.Y - GetEffectiveCollisionWithActorHeight() - 8 - barHeight;

        int startX = CurrentLocation.X - (barWidth >> 1);

        Color healthColorOuter = ColorMath.HealthGreenOuter;
        Color healthColorInner = ColorMath.HealthGreenInner;

        // Checked in order: empty or indestructible is black, below 0.33 red, below 0.66 yellow,
        // otherwise the green set above stays; e.g. 0.5 is yellow and exactly 0.66 stays green.
        if (healthPercentage <= 0 || !TypeData.CanBeDestroyed)
        {
            healthColorOuter = ColorMath.HealthBlackOuter;
            healthColorInner = ColorMath.HealthBlackInner;
        }
        else if (healthPercentage < 0.33f)
        {
            healthColorOuter = ColorMath.HealthRedNormalOuter;
            healthColorInner = ColorMath.HealthRedNormalInner;
        }
        else if (healthPercentage < 0.66f)
        {
            healthColorOuter = ColorMath.HealthYellowOuter;
            healthColorInner = ColorMath.HealthYellowInner;
        }

        // Boss actors switch the outer color to black while the HUD is shifting up.
        if (TypeData.ActorSubData != null && TypeData.CollisionProfile.BossType != BossType.None && ChunkNonGUIHUD.IsShiftingUp)
        {
            healthColorOuter = ColorMath.Black;
        }

        Color deadPlayerColor = ColorMath.AlmostBlack;
        Color nameColor = ColorMath.White;
        Color shieldColor = ColorMath.White;
        if (TypeData.ActorSubData != null && TypeData.CollisionProfile.BossType != BossType.None)
            deadPlayerColor = ColorMath.DarkRed;
        // Small non-boss bars fade as RemainingTimeToShowHealthBarSim drops below 1, that value
        // being passed to ColorMath.FromAlphaAndColor for every color, and disappear at 0 or
        // below. An actor that has lost stamina and can be an NPC skips the fade and stays fully
        // opaque. E.g. 0.4 remaining draws all colors with 0.4 as alpha.
        if (RenderSmaller && RemainingTimeToShowHealthBarSim < 1 && (TypeData.ActorSubData == null || TypeData.CollisionProfile.BossType == BossType.None) && !(GetLostStamina() > 0 && TypeData.ActorSubData != null && TypeData.ActorSubData.GetCanBeNPC(true, true, false)))
        {
            if (RemainingTimeToShowHealthBarSim <= 0)
                return false;

            healthColorOuter = ColorMath.FromAlphaAndColor(healthColorOuter, RemainingTimeToShowHealthBarSim);
            healthColorInner = ColorMath.FromAlphaAndColor(healthColorInner, RemainingTimeToShowHealthBarSim);
            deadPlayerColor = ColorMath.FromAlphaAndColor(deadPlayerColor, RemainingTimeToShowHealthBarSim);
            nameColor = ColorMath.FromAlphaAndColor(nameColor, RemainingTimeToShowHealthBarSim);
            shieldColor = ColorMath.FromAlphaAndColor(shieldColor, RemainingTimeToShowHealthBarSim);
        }

        // Converts the game-space corner into the screen coordinates that the bounds check and the
        // ScreenUnits drawing below use.
        ZenmevelPoint inParentSpace = Game.Instance.PointToCursor(startX, startY);

        // Bars of bosses or of entities any player has damaged are always drawn; all others are
        // culled once the bar lies more than 20 units outside the screen on any side.
        bool goAheadAndDisplay = HasBeenDamagedByAnyPlayerSim || (TypeData.ActorSubData != null && TypeData.CollisionProfile.BossType != BossType.None);
        if (!goAheadAndDisplay)
        {
            //bounds check
            //this buffer is bigger than strictly needed because some things have
            //such large ActorSprites that they are still visible even though their center point is offscreen
            if (inParentSpace.Y < -20)
                return false;
            if (inParentSpace.Y > Game.Instance.ActualHeight + 20)
                return false;

            if (inParentSpace.X + barWidth < -20)
                return false;
            if (inParentSpace.X > Game.Instance.ActualWidth + 20)
                return false;
        }

        inParentSpace = Game.SnapPointToScreen(barWidth, barHeight, inParentSpace);

        string name = GetEffectiveEntityName();

        // The name sits 13 units above the bar's top edge at font size 11.
        R.DrawSpriteText(name, inParentSpace.X, inParentSpace.Y - 13, 11, nameColor, BitmapFontType.SommetBlackOutline, DrawIn.ScreenUnits, Layer);

        // Entities whose health changes go to a parent draw only the name and still return true;
        // indestructible ones pass -1 in place of the stamina number for the label.
        if (!TypeData.PassesAllHealthChangesToParentEntity && !TypeData.IgnoresDamageBecauseParentTakesIt)
            ChunkNonGUIHUD.RenderPercentageBar(inParentSpace.X, inParentSpace.Y, barSize, healthPercentage, R, healthColorOuter, healthColorInner, !TypeData.CanBeDestroyed ? -1 : currentStamina, false, DrawIn.ScreenUnits, Layer);

        return true;
    }

    #region RenderTransparentOverlay
    /// <summary>
    /// Draws a 75x6 green bar in game units showing remaining over starting time-to-live, e.g. 3 of
    /// 12 fills 0.25; nothing is drawn without actor data, when the type does not show time to
    /// live, or when the entity counts as absent from its chunk for display.
    /// </summary>
    public void RenderTimeToLiveBar(UnityRenderer R, DrawLayer Layer)
    {
        if (ActorInstanceSubData == null)
            return;

        if (TypeData.ActorSubData == null)
            return;
        if (!TypeData.ActorSubData.ShowTimeToLive)
            return;

        if (GetIsConsideredAbsentFromChunk(AbsenteeType.Display))
            return;
        
        ZenmevelPoint loc = CurrentLocation;

        float percentage = ActorInstanceSubData.TimeToLive / CalculateStartingTimeToLive(CurrentChunk);

        if (percentage < 0)
            percentage = 0;
        if (percentage > 1)
            percentage = 1;

        PercentageBarSize barSize = PercentageBarSize.s75_6;
        int barWidth = 75;
        int barHeight = 6;

        // Same placement rule as the health bar, shifted by the type's vertical offset and then 10
        // units down; with zero offset its top lands 4 units above the collision height, below
        // where the health bar sits.
        int startY = loc.Y - GetEffectiveCollisionWithActorHeight() - 8 - barHeight + TypeData.ActorSubData.VerticalOffsetForShowingTimeToLive;
        startY += 10;

        int startX = CurrentLocation.X - (barWidth >> 1);

        Color colorOuter = ColorMath.MagicGreenOuter;
        Color colorInner = ColorMath.MagicGreenInner;

        ChunkNonGUIHUD.RenderPercentageBar(startX, startY, barSize, percentage, R, colorOuter, colorInner, -1, false, DrawIn.GameUnits, Layer);
    }

    /// <summary>
    /// Draws a 50x6 bar in game units only for the entity the local account controls, on clients
    /// outside GameStart, which is exactly the case RenderHealthBar skips.
    /// </summary>
    public void RenderLocalPlayerHealthAndManaBar(UnityRenderer R, DrawLayer Layer)
    {
        if (Game.Instance.ProcessMode == ProcessMode.MultiplayerServer || Game.Instance.RunStatus == RunStatus.GameStart || Game.Instance.LocalPlayerAccount == null || Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity != this)
            return;
        if (IsDeadPlayer)
            return;

        ZenmevelPoint loc = CurrentLocation;

        PercentageBarSize barSize = PercentageBarSize.s50_6;
        int barWidth = 50;
        int barHeight = 6;

        int startX = CurrentLocation.X - (barWidth >> 1);

        int startY = loc.Y - GetEffectiveCollisionWithActorHeight() - 8 - barHeight;//brought up higher
        startY -= 10;

        float healthPercentage = CurrentStamina / GetEffectiveMaxStamina(HealthMaxType.Normal);

        if (healthPercentage < 0)
            healthPercentage = 0;
        if (healthPercentage > 1)
            healthPercentage = 1;


        // At full health (ratio 1 after clamping) nothing is drawn; colors follow the same
        // thresholds as RenderHealthBar, and -1 suppresses the numeric label.
        if (healthPercentage < 1)
        {
            Color healthColorOuter = ColorMath.HealthGreenOuter;
            Color healthColorInner = ColorMath.HealthGreenInner;

            if (healthPercentage <= 0 || !TypeData.CanBeDestroyed)
            {
                healthColorOuter = ColorMath.HealthBlackOuter;
                healthColorInner = ColorMath.HealthBlackInner;
            }
            else if (healthPercentage < 0.33f)
            {
                healthColorOuter = ColorMath.HealthRedNormalOuter;
                healthColorInner = ColorMath.HealthRedNormalInner;
            }
            else if (healthPercentage < 0.66f)
            {
                healthColorOuter = ColorMath.HealthYellowOuter;
                healthColorInner = ColorMath.HealthYellowInner;
            }

            ChunkNonGUIHUD.RenderPercentageBar(startX, startY, barSize, healthPercentage, R, healthColorOuter, healthColorInner, -1, false, DrawIn.GameUnits, Layer);
        }
    }

    /// <summary>
    /// Centers the account's display name above the collision box by measuring the text and
    /// subtracting half its width, e.g. a 60-wide name at X 300 starts at 270; non-players and
    /// entities without an account draw nothing.
    /// </summary>
    public void RenderNamePlate(UnityRenderer R)
    {
        if (PlayerCharacterInstanceSubData == null)
            return;
        PlayerAccount account = GetAssociatedPlayerAccount();
        if (account == null)
            return;

        string name = account.GetNameForShowingToOtherPlayers();
        ZenmevelSize size = R.MeasureSpriteText(name, BitmapFontType.SommetBlackOutline, 11);

        int startX = CurrentLocation.X - (size.Width >> 1);
        int startY = CurrentLocation.Y - GetEffectiveCollisionWithActorHeight() - 8 - size.Height;

        R.DrawSpriteText(account.GetNameForShowingToOtherPlayers(), startX, startY, 11, ColorMath.White, BitmapFontType.SommetBlackOutline, DrawIn.GameUnits, DrawLayer.PreGUI_IngameHealthBars);
    }
    #endregion RenderTransparentOverlay

    /// <summary>
    /// Servers load no images; otherwise the type's images, each ongoing condition type's images
    /// and the account's mage class images are preloaded.
    /// </summary>
    public void PreloadAllImages()
    {
        if (Game.Instance.ProcessMode == ProcessMode.MultiplayerServer)
            return;
        this.TypeData.PreloadAllImages();
        if (this.OngoingConditions != null)
        {
            for (int i = 0; i < this.OngoingConditions.Count; i++)
            {
                this.OngoingConditions[i].TypeData.PreloadAllImages();
            }
        }
        PlayerAccount account = this.GetAssociatedPlayerAccount();
        if (account != null && account.MageClass != null)
            account.MageClass.PreloadAllImages();
    }

    /// <summary>
    /// The controlled entity always hears itself; nothing plays on servers, during GameStart,
    /// without a local controlled entity, or from another chunk. After that comes the optional
    /// on-screen or near-screen test.
    /// </summary>
    public bool GetShouldPlaySounds(bool MustBeOnscreenToPlay, bool MustBeNearScreenIfNotOnscreen)
    {
        if (Game.Instance.ProcessMode == ProcessMode.MultiplayerServer || Game.Instance.RunStatus == RunStatus.GameStart)
            return false;

        // Sounds are only played when there is a local account with a controlled entity.
        if (Game.Instance.LocalPlayerAccount == null)
            return false;
        GameEntity localPlayer = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity;
        if (localPlayer == null)
            return false;
        if (localPlayer == this)
            return true;

        // A local entity with no chunk hears no entity but itself.
        if (localPlayer.CurrentChunk == null)
        {
            if (localPlayer == this)
                return true;
            return false;
        }

        if (localPlayer.CurrentChunk != this.CurrentChunk)
            return false;

        // The horizontal test pads by the collision half-width, so an entity only partly inside
        // the view still counts.
        if (MustBeOnscreenToPlay)
        {
            if (CurrentLocation.X + TypeData.BaseCollisionWithActorHalfWidth < Game.Instance.ViewportX)
                return false;
            if (CurrentLocation.X - TypeData.BaseCollisionWithActorHalfWidth > Game.Instance.ViewportX + Game.Instance.ViewportBaseWidth)
                return false;
            if (CurrentLocation.Y < Game.Instance.ViewportY)
                return false;//note asymettry from above and below: this is because we want to hear the sound start while it's still in the air
            if (CurrentLocation.Y - TypeData.BaseCollisionWithActorHeight > Game.Instance.ViewportY + Game.Instance.ViewportBaseHeight)
                return false;
        }
        else if (MustBeNearScreenIfNotOnscreen)
        {
            // Accepts a box reaching one full viewport width and height from the view center in
            // each direction, twice the viewport size; e.g. width 1920 centered at X 1000 allows X
            // from -920 to 2920.
            if (CurrentLocation.X < Game.Instance.ViewportCenterX - Game.Instance.ViewportBaseWidth)
                return false;
            if (CurrentLocation.X > Game.Instance.ViewportCenterX + Game.Instance.ViewportBaseWidth)
                return false;
            if (CurrentLocation.Y < Game.Instance.ViewportCenterY - Game.Instance.ViewportBaseHeight)
                return false;
            if (CurrentLocation.Y > Game.Instance.ViewportCenterY + Game.Instance.ViewportBaseHeight)
                return false;
        }


        return true;
    }

    //statistics

    public enum StatisticsOutputMode
    {
        Normal,
        ForRescuableNPCTooltip,
        PickNewCharacterMenu,
        ForAlongsideProfessionStatistics,
        ForEscapeMenu
    }

    /// <summary>
    /// Appends a stat block using bracketed color tags: the name in yellow (omitted for
    /// ForAlongsideProfessionStatistics), then health and attack for characters, then ally or minor
    /// actor details; ForEscapeMenu also appends equipment and both difficulty names, even for
    /// entities without character data.
    /// </summary>
    public void WriteStatisticsToBuffer(ZenmevelCharacterDoubleBuffer Buffer, StatisticsOutputMode OutputMode, bool IncludeNewlineAtStart)
    {
        if (CharacterInstanceSubData != null)
        {
            if (IncludeNewlineAtStart)
                Buffer.Add('\n');
            if (OutputMode != StatisticsOutputMode.ForAlongsideProfessionStatistics)
            {
                Buffer.Add("[#fffc26]");
                Buffer.Add(GetEffectiveEntityName());
                Buffer.Add('\n');
            }

            float currentStamina = CurrentStamina;
            float maxStamina = GetEffectiveMaxStamina(HealthMaxType.Normal);

            // Stamina is shown divided by 100, so 2550 of 3000 prints 25.5 / 30; the max is
            // appended only while current is below it.
            Buffer.Add("\n[#999999]").Add(Language.Current.GetValue("CharacterStats_CurrentHealth")).Add(": [#ffffff]").Add((currentStamina / 100f).ToString("#,##0.#"));

            if (currentStamina < maxStamina)
                Buffer.Add(" / ").Add((maxStamina / 100f).ToString("#,##0"));

            // The attack strength is a fraction, so 1.25 prints as 125%.
            Buffer.Add("\n[#999999]").Add(Language.Current.GetValue("CharacterStats_Attack")).Add(": [#ffffff]").Add((GetEffectiveAttackStrengthPercentage() * 100).ToString("0")).Add("%");

            // A descriptor with AllyData gets the NPC-flagged minor stats and, unless the caller
            // writes profession stats alongside, the dispatch mission counts.
            NPCStateDescriptor npcData = World.Instance.FindDescriptorForNPC(this.PrimaryKeyID);

            if (npcData != null && npcData.AllyData != null)
            {
                WriteMinorActorStatisticsToBuffer(Buffer, OutputMode, true, true);

                if (OutputMode != StatisticsOutputMode.ForAlongsideProfessionStatistics)
                    WriteProfessionStatisticsToBuffer(Buffer, npcData, true, false);
            }
            else
            {
                WriteMinorActorStatisticsToBuffer(Buffer, OutputMode, true, false);
            }
        }

        if (OutputMode == StatisticsOutputMode.ForEscapeMenu)
        {
            if (PlayerCharacterInstanceSubData != null)
            {
                PlayerAccount account = GetAssociatedPlayerAccount();
                if (account != null && account.CurrentEquipment != null)
                {
                    // GetName receives the negation of the actor type's IsFemale flag.
                    Buffer.Add("\n").Add(String.Format(Language.Current.GetValue("CharacterStats_CurrentEquipment"), account.CurrentEquipment.GetName(!TypeData.ActorSubData.IsFemale)));
                }
            }
            Buffer.Add('\n');
            // Difficulty names come from language keys built by appending the current combat
            // difficulty, and the strategic difficulty's Type, to fixed prefixes.
            Buffer.Add("\n").Add(Language.Current.GetValue("CombatDifficulty")).Add(Language.Current.GetValue("CombatDifficulty_JustTheName_" + World.Instance.CurrentCombatDifficulty));
            Buffer.Add("\n").Add(Language.Current.GetValue("CitybuildingDifficulty")).Add(Language.Current.GetValue("CitybuildingDifficulty_JustTheName_" + World.Instance.CurrentStrategicDifficulty.Type));
        }
    }

    /// <summary>
    /// Nothing is written, not even the leading newline, without AllyData; each count line appears
    /// only when nonzero unless IncludeExtraStats forces it.
    /// </summary>
    public void WriteProfessionStatisticsToBuffer(ZenmevelCharacterDoubleBuffer Buffer, NPCStateDescriptor npcData, bool IncludeNewlineAtStart, bool IncludeExtraStats)
    {
        if (npcData.AllyData == null)
            return;

        if (IncludeNewlineAtStart)
            Buffer.Add('\n');

        if (npcData.AllyData.NumberOfSuccessfulDispatchMissions > 0 || IncludeExtraStats)
            Buffer.Add("\n[#999999]").Add(Language.Current.GetValue("CharacterStats_SuccessfulDispatchMissions")).Add(": [#ffffff]").Add(npcData.AllyData.NumberOfSuccessfulDispatchMissions);
        if (npcData.AllyData.NumberOfFailedDispatchMissions > 0 || IncludeExtraStats)
            Buffer.Add("\n[#999999]").Add(Language.Current.GetValue("CharacterStats_FailedDispatchMissions")).Add(": [#ffffff]").Add(npcData.AllyData.NumberOfFailedDispatchMissions);
    }

    /// <summary>
    /// For actors, writes the optional leading newline and, when the type is lava-immune, one line
    /// saying so; non-actors get nothing.
    /// </summary>
    public void WriteMinorActorStatisticsToBuffer(ZenmevelCharacterDoubleBuffer Buffer, StatisticsOutputMode OutputMode, bool IncludeExtraNewlineAtStart, bool IncludeNPCStuff)
    {
        if (TypeData.ActorSubData != null)
        {
            if (IncludeExtraNewlineAtStart)
                Buffer.Add('\n');

            GameEntityTypeData baseTypeData = GetBaseTypeData();

            if (TypeData.ActorSubData.IsImmuneToLava)
                Buffer.Add('\n').Add(Language.Current.GetValue("CharacterStats_ImmuneToLava"));
        }
    }

    /// <summary>
    /// Has an empty body, so calling it changes nothing.
    /// </summary>
    public static void ReinitializeForNewGame()
    {
    }

    /// <summary>
    /// Only calls SetStatsAndOverridingLevelIfNeeded; the BossType argument is not read here.
    /// </summary>
    public void TransformIntoBossMonster(BossType BossType)
    {
        SetStatsAndOverridingLevelIfNeeded();
    }

    public void RenameCharacter(string NewName)
    {
        if (CharacterInstanceSubData == null)
            return;

        CharacterInstanceSubData.CharacterName = NewName;
    }

    /// <summary>
    /// Marks the cached simulation role as NotYetComputed, so any cached value is no longer
    /// current.
    /// </summary>
    public void NotifyOfNeedToReevaluateProcessRoleInSimulation()
    {
        this.calculatedEntitySimulationProcessRole = EntitySimulationProcessRole.NotYetComputed;
    }

    /// <summary>
    /// Returns false for every target.
    /// </summary>
    public bool GetIsAllowedToMoveIntoNonRegionSpaceOfWorldMap(ZenmevelPoint TargetWorldCoordinates)
    {
        return false;
    }

    /// <summary>
    /// Ducking holds only for a player actor with no rounded horizontal input, a positive
    /// TargetMovementDeltaY, no ability to fly, and footing on solid ground; e.g. DeltaX 0.4 rounds
    /// to 0 and still allows ducking, while 0.6 rounds to 1 and cancels it.
    /// </summary>
    public void RecalculateIsDucking()
    {
        if (PlayerCharacterInstanceSubData == null || ActorInstanceSubData == null)
            return;
        if (Mathf.RoundToInt(ActorInstanceSubData.TargetMovementDeltaX) != 0)
        {
            ActorInstanceSubData.IsDucking = false;
        }
        else if (PlayerCharacterInstanceSubData == null || ActorInstanceSubData.TargetMovementDeltaY <= 0 || TypeData.ActorSubData.GetEffectiveCanFly(this))
            ActorInstanceSubData.IsDucking = false;
        else
            ActorInstanceSubData.IsDucking = ActorInstanceSubData.IsStandingOnSolidGroundNoTopSolidAllowed;
    }

    /// <summary>
    /// Keeps both sides in step: the entity leaves the old parent's ChildEntities, then joins the
    /// new parent's list, which is created on demand and never gets duplicates; assigning the same
    /// parent does nothing and assigning null only detaches.
    /// </summary>
    public GameEntity ParentEntity
    {
        get
        {
            return parentEntity;
        }
        set
        {
            if (parentEntity == value)
                return;

            if (parentEntity != null)
            {
                if (parentEntity.ChildEntities != null && parentEntity.ChildEntities.Contains(this))
                    parentEntity.ChildEntities.Remove(this);
            }

            parentEntity = value;

            if (parentEntity != null)
            {
                if (parentEntity.ChildEntities == null)
                    parentEntity.ChildEntities = new List<GameEntity>();
                if (!parentEntity.ChildEntities.Contains(this))
                    parentEntity.ChildEntities.Add(this);
            }
        }
    }

    /// <summary>
    /// Scales the type's jump rate by the conditions' percent: 500 with +20 gives 600, with -50
    /// gives 250; no character data or a 0 percent returns the base.
    /// </summary>
    private float GetEffectiveMaximumJumpRate()
    {
        if (CharacterInstanceSubData != null && CharacterInstanceSubData.TotalJumpModifierPercentFromOngoingConditions != 0)
        {
            float offsetjump = TypeData.ActorSubData.MaximumJumpRate * (CharacterInstanceSubData.TotalJumpModifierPercentFromOngoingConditions / 100f);
            float finaljump = TypeData.ActorSubData.MaximumJumpRate + offsetjump;

            return finaljump;
        }
        else
            return TypeData.ActorSubData.MaximumJumpRate;
    }

    /// <summary>
    /// Same percent scaling for the longest time a single jump may last, the limit
    /// GetIsCurrentJumpDisabled compares against.
    /// </summary>
    private float GetEffectiveMaximumElapsedJumpTime()
    {
        if (CharacterInstanceSubData != null && CharacterInstanceSubData.TotalJumpModifierPercentFromOngoingConditions != 0)
        {
            float offsetjumptime = TypeData.ActorSubData.MaximumElapsedJumpTime * (CharacterInstanceSubData.TotalJumpModifierPercentFromOngoingConditions / 100f);
            float finaljumptime = TypeData.ActorSubData.MaximumElapsedJumpTime + offsetjumptime;

            return finaljumptime;
        }
        else
            return TypeData.ActorSubData.MaximumElapsedJumpTime;
    }

    /// <summary>
    /// The two overlord boss types get 1000000 jumps; entities without player or character data get
    /// 1; players get 1 plus the jumps added by conditions, with a negative total counted as 0, so
    /// -2 still gives 1.
    /// </summary>
    public int GetEffectiveMaxNumberOfJumps()
    {
        if (TypeData.ActorSubData != null)
        {
            if (TypeData.CollisionProfile.BossType == BossType.OverlordWithHealthBar ||
                TypeData.CollisionProfile.BossType == BossType.OverlordInvincible)
                return 1000000;
        }

        if (PlayerCharacterInstanceSubData == null || CharacterInstanceSubData == null)
            return 1;

        int extraJumps = CharacterInstanceSubData.TotalAddedJumpsFromOngoingConditions;
        if (extraJumps < 0)
            extraJumps = 0;

        return 1 + extraJumps;
    }

    /// <summary>
    /// With a max of 2, 2 used is true, 1 used defers to GetIsCurrentJumpDisabled (true once this
    /// jump's elapsed time reaches the limit), and 0 used is false; missing actor data counts as
    /// disabled.
    /// </summary>
    public bool GetAreAllJumpsDisabled()
    {
        if (ActorInstanceSubData == null)
            return true;

        int max = this.GetEffectiveMaxNumberOfJumps();
        if (this.ActorInstanceSubData.NumberOfJumpsUsed >= max)
            return true;
        else if (this.ActorInstanceSubData.NumberOfJumpsUsed == max - 1)
            return this.GetIsCurrentJumpDisabled();
        else
            return false;
    }

    public bool GetIsCurrentJumpDisabled()
    {
        if (ActorInstanceSubData == null)
            return true;

        if (ActorInstanceSubData.ElapsedJumpTimeThisJump >= GetEffectiveMaximumElapsedJumpTime())
            return true;

        return ActorInstanceSubData.NumberOfJumpsUsed >= GetEffectiveMaxNumberOfJumps();
    }

    /// <summary>
    /// Starts from the type's OffensiveValuesMultiplier (1 when absent or negative) and adds base
    /// times each percent: the general total, the category's own total and the Modifiers list
    /// total. E.g. base 1.5 with +20 general and +10 primary gives 1.5 + 0.3 + 0.15 = 1.95. The
    /// bonuses add rather than compound, and without character data the base is returned.
    /// </summary>
    public float GetEffectiveOutgoingDamageMultiplierForElement(MagicElement Element, List<OngoingConditionType> Modifiers, MageClassAbilityCategory MageClassAbilityCategory)
    {
        float baseMultiplier;
        
        if (TypeData.ActorSubData == null || TypeData.ActorSubData.OffensiveValuesMultiplier < 0)
            baseMultiplier = 1f;
        else
            baseMultiplier = TypeData.ActorSubData.OffensiveValuesMultiplier;

        if (CharacterInstanceSubData != null)
        {
            float additiveMultiplier = baseMultiplier;
            
            if (CharacterInstanceSubData.TotalOutgoingDamageModifierPercentFromOngoingConditions != 0)
            {
                float percentBonus = baseMultiplier * (CharacterInstanceSubData.TotalOutgoingDamageModifierPercentFromOngoingConditions / 100f);
                additiveMultiplier += percentBonus;
            }

            int modifierAmount = 0;

            // Categories other than these four add no category-specific bonus.
            switch (MageClassAbilityCategory)
            {
                case MageClassAbilityCategory.Primary:
                    modifierAmount = CharacterInstanceSubData.TotalPrimaryAttackDamageModifierPercentFromOngoingConditions;
                    break;
                case MageClassAbilityCategory.Secondary:
                    modifierAmount = CharacterInstanceSubData.TotalSecondaryAttackDamageModifierPercentFromOngoingConditions;
                    break;
                case MageClassAbilityCategory.Special:
                    modifierAmount = CharacterInstanceSubData.TotalSpecialAttackDamageModifierPercentFromOngoingConditions;
                    break;
                case MageClassAbilityCategory.Ammo:
                    modifierAmount = CharacterInstanceSubData.TotalAmmoAttackDamageModifierPercentFromOngoingConditions;
                    break;
            }

            if (modifierAmount != 0)
            {
                float secondary = baseMultiplier * (modifierAmount / 100f);
                additiveMultiplier += secondary;
            }

            int outgoingDamagePercentBonusFromModifiers = OngoingConditionTypeData.GetTotalOutgoingDamageModifierPercentFromModifierList(Modifiers, MageClassAbilityCategory);
            if (outgoingDamagePercentBonusFromModifiers != 0)
            {
                float secondaryPart = baseMultiplier * (outgoingDamagePercentBonusFromModifiers / 100f);
                additiveMultiplier += secondaryPart;
            }

            return additiveMultiplier;
        }
        else
            return baseMultiplier;
    }

    /// <summary>
    /// Returns 1 plus (general + category) percent over 100, where only Primary and Secondary have
    /// their own totals; e.g. +10 general and +15 primary gives 1.25.
    /// </summary>
    public float GetEffectiveShotSpeedMultiplier(MageClassAbilityCategory MageClassAbilityCategory)
    {
        float baseMultiplier = 1f;

        if (CharacterInstanceSubData != null)
        {
            int shotSpeedModifier = CharacterInstanceSubData.TotalShotSpeedModifierPercentFromOngoingConditions;
            
            switch (MageClassAbilityCategory)
            {
                case MageClassAbilityCategory.Primary:
                    shotSpeedModifier += CharacterInstanceSubData.TotalPrimaryAttackShotSpeedModifierPercentFromOngoingConditions;
                    break;
                case MageClassAbilityCategory.Secondary:
                    shotSpeedModifier += CharacterInstanceSubData.TotalSecondaryAttackShotSpeedModifierPercentFromOngoingConditions;
                    break;
            }
            
            float offset = 0f;

            if (shotSpeedModifier != 0)
            {
                offset = baseMultiplier * (shotSpeedModifier / 100f);
            }

            float final = baseMultiplier + offset;

            return final;
        }
        else
            return baseMultiplier;
    }

    /// <summary>
    /// Returns 1 plus the time-to-live percent over 100: +30 gives 1.3, and no data gives 1.
    /// </summary>
    public float GetEffectiveShotTimeToLiveMultiplier()
    {
        float baseMultiplier = 1f;

        if (CharacterInstanceSubData != null && CharacterInstanceSubData.TotalShotTimeToLiveModifierPercentFromOngoingConditions != 0)
        {
            float offset = baseMultiplier * (CharacterInstanceSubData.TotalShotTimeToLiveModifierPercentFromOngoingConditions / 100f);
            float final = baseMultiplier + offset;

            return final;
        }
        else
            return baseMultiplier;
    }

    /// <summary>
    /// Starts at 0 rather than 1, so the result is just the percent as a fraction: 30 gives 0.3,
    /// and none gives 0.
    /// </summary>
    public float GetEffectiveRecoilMultiplier()
    {
        float baseMultiplier = 0f;

        if (CharacterInstanceSubData != null && CharacterInstanceSubData.TotalRecoilModifierPercentFromOngoingConditions != 0)
        {
            float recoilModifier = CharacterInstanceSubData.TotalRecoilModifierPercentFromOngoingConditions / 100f;

            float offset = 1f * recoilModifier;

            float final = baseMultiplier + offset;

            return final;
        }
        else
            return baseMultiplier;
    }

    /// <summary>
    /// Returns 1 plus the signed fraction from
    /// GetEffectiveCooldownModifierPercentFromOngoingConditions; a non-null Modifiers list forces
    /// the calculation even when the character total is 0 or there is no character data.
    /// </summary>
    public float GetEffectiveCooldownMultiplier(List<OngoingConditionType> Modifiers)
    {
        float baseMultiplier = 1f;

        if ((CharacterInstanceSubData != null && CharacterInstanceSubData.TotalCooldownModifierPercentFromOngoingConditions != 0) || Modifiers != null)
        {
            float offset = baseMultiplier * GetEffectiveCooldownModifierPercentFromOngoingConditions(Modifiers);

            float final = baseMultiplier + offset;

            return final;
        }
        else
            return baseMultiplier;
    }

    /// <summary>
    /// Haste is the negated cooldown percent, so a -20 cooldown total reads as 20 haste.
    /// </summary>
    public float GetTotalHasteRating()
    {
        if (CharacterInstanceSubData != null)
            return -CharacterInstanceSubData.TotalCooldownModifierPercentFromOngoingConditions;
        else
            return 0;
    }

    /// <summary>
    /// Sums the Modifiers list percent with the character's total. Positive percents lengthen
    /// linearly: 25 gives 0.25. Negative ones become a division so the result never reaches -1: -50
    /// gives 100/150 - 1 = -0.33, -100 gives -0.5, and anything below -400 is held at -0.8, keeping
    /// the multiplier at 0.2 or more.
    /// </summary>
    public float GetEffectiveCooldownModifierPercentFromOngoingConditions(List<OngoingConditionType> Modifiers)
    {
        int percent = OngoingConditionTypeData.GetTotalCooldownModifierPercentFromModifierList(Modifiers);
        if (CharacterInstanceSubData != null)
            percent += CharacterInstanceSubData.TotalCooldownModifierPercentFromOngoingConditions;

        if (percent != 0)
        {
            //if positive, just hand it back
            if (percent > 0)
            {
                return percent / 100f;
            }//if negative, we need to start playing with divisions instead of percents
            else
            {
                float amount = 100f / (100f - percent) - 1f;

                if (amount < -0.8f)
                    amount = -0.8f;

                return amount;
            }
        }
        else
            return 0;
    }



    //if true, we use the same rules as if the controller is trying to move down. this makes certain things, such as walking off ledges and falling faster in water, work as expected.
    public bool GetIsCharacterHeavyOrTryingToMoveDown()
    {
        // Without actor data the entity is never heavy; otherwise the result is exactly whether
        // the vertical target movement is positive.
        if (ActorInstanceSubData == null || TypeData.ActorSubData == null)
            return false;

        return ActorInstanceSubData.TargetMovementDeltaY > 0;
    }



    /// <summary>
    /// Non-actors get 0. The mission percent applies only out of water; the general percent then
    /// applies to that result, compounding, except when the actor is moving down and the percent is
    /// negative. The result is floored at 400 for types with positive base gravity and capped at -5
    /// for negative ones, chosen by the unmodified type value; e.g. 1000 with -80 general gives
    /// 200, raised to 400.
    /// </summary>
    public float GetEffectivePersonalGravityAcceleration(WaterType WaterTypeCurrentlyIn)
    {
        if (!(TypeData.Category == GameEntityCategory.Actor))
            return 0;

        float startingPoint = TypeData.ActorSubData.PersonalGravityAcceleration;

        bool isHeavyOrTryingToMoveDown = GetIsCharacterHeavyOrTryingToMoveDown();

        if (WaterTypeCurrentlyIn == WaterType.None)
        {
            if (CharacterInstanceSubData != null && CharacterInstanceSubData.TotalFallingVelocityModifierPercentFromOngoingConditions_FromMission != 0)
            {
                float percentBonus = startingPoint * (CharacterInstanceSubData.TotalFallingVelocityModifierPercentFromOngoingConditions_FromMission / 100f);
                startingPoint += percentBonus;
            }
        }

        if (CharacterInstanceSubData != null && CharacterInstanceSubData.TotalFallingVelocityModifierPercentFromOngoingConditions_FromGeneral != 0 && (!isHeavyOrTryingToMoveDown || CharacterInstanceSubData.TotalFallingVelocityModifierPercentFromOngoingConditions_FromGeneral > 0))
        {
            float percentBonus = startingPoint * (CharacterInstanceSubData.TotalFallingVelocityModifierPercentFromOngoingConditions_FromGeneral / 100f);
            startingPoint += percentBonus;
        }

        if (TypeData.ActorSubData.PersonalGravityAcceleration > 0)
        {
            if (startingPoint < 400)
                startingPoint = 400;
        }
        else if (TypeData.ActorSubData.PersonalGravityAcceleration < 0)
        {
            if (startingPoint > -5)
                startingPoint = -5;
        }

        return startingPoint;
    }

    /// <summary>
    /// Same two modifiers and rules as GetEffectivePersonalGravityAcceleration applied to the max
    /// rate, except that entities without actor data get 2400 and positive rates are floored at
    /// 200.
    /// </summary>
    public float GetEffectiveMaxGravityRate(WaterType WaterTypeCurrentlyIn)
    {
        if (TypeData.ActorSubData == null)
            return 2400f;

        float startingPoint = TypeData.ActorSubData.PersonalGravityMaxRate;
        bool isHeavyOrTryingToMoveDown = GetIsCharacterHeavyOrTryingToMoveDown();

        if (WaterTypeCurrentlyIn == WaterType.None)
        {
            if (CharacterInstanceSubData != null && CharacterInstanceSubData.TotalFallingVelocityModifierPercentFromOngoingConditions_FromMission != 0)
            {
                float percentBonus = startingPoint * (CharacterInstanceSubData.TotalFallingVelocityModifierPercentFromOngoingConditions_FromMission / 100f);
                startingPoint += percentBonus;
            }
        }

        if (CharacterInstanceSubData != null && CharacterInstanceSubData.TotalFallingVelocityModifierPercentFromOngoingConditions_FromGeneral != 0 && (!isHeavyOrTryingToMoveDown || CharacterInstanceSubData.TotalFallingVelocityModifierPercentFromOngoingConditions_FromGeneral > 0))
        {
            float percentBonus = startingPoint * (CharacterInstanceSubData.TotalFallingVelocityModifierPercentFromOngoingConditions_FromGeneral / 100f);
            startingPoint += percentBonus;
        }

        if (TypeData.ActorSubData.PersonalGravityMaxRate > 0)
        {
            if (startingPoint < 200)
                startingPoint = 200;
        }
        else if (TypeData.ActorSubData.PersonalGravityMaxRate < 0)
        {
            if (startingPoint > -5)
                startingPoint = -5;
        }

        return startingPoint;
    }

    /// <summary>
    /// These three ability checks are true only when ongoing conditions grant the ability; entities
    /// without character data never have them.
    /// </summary>
    public bool GetEffectiveIsAbleToMiniature()
    {
        if (CharacterInstanceSubData != null && CharacterInstanceSubData.IsEntityAbleToMiniatureFromOngoingConditions)
            return true;

        return false;
    }

    public bool GetEffectiveIsAbleToStormDash()
    {
        if (CharacterInstanceSubData != null && CharacterInstanceSubData.IsEntityAbleToStormDashFromOngoingConditions)
            return true;

        return false;
    }

    public bool GetEffectiveIsAbleToWaterDash()
    {
        if (CharacterInstanceSubData != null && CharacterInstanceSubData.IsEntityAbleToWaterDashFromOngoingConditions)
            return true;

        return false;
    }

    /// <summary>
    /// Turns a reduction percent into the remaining penalty factor: 40 gives 0.6 and 100 or more
    /// gives 0, while zero or negative reductions leave the full factor of 1.
    /// </summary>
    public float GetEffectiveSwimmingPenaltyMultiplier()
    {
        if (CharacterInstanceSubData != null && CharacterInstanceSubData.TotalSwimmingPenaltyReductionPercentFromOngoingConditions > 0)
        {
            if (CharacterInstanceSubData.TotalSwimmingPenaltyReductionPercentFromOngoingConditions >= 100)
                return 0;//never gonna be any swimming penalty if you're reducing it 100 or more

            float final = 1f - (CharacterInstanceSubData.TotalSwimmingPenaltyReductionPercentFromOngoingConditions / 100f);

            if (final < 0)
                return 0;
            if (final > 1.0f)
                return 1.0f;
            return final;
        }
        else
            return 1f;
    }

    /// <summary>
    /// Conditions can only add floating; without them the type's FloatsInWater decides.
    /// </summary>
    public bool GetEffectiveFloatsInWater()
    {
        if (CharacterInstanceSubData != null && CharacterInstanceSubData.IsEntityAFloaterFromOngoingConditions)
            return true;
        return TypeData.ActorSubData.FloatsInWater;
    }

    public bool GetEffectiveIsImmuneToWindstorms()
    {
        if (TypeData.ActorSubData != null && TypeData.ActorSubData.IsImmuneToWindstorms)
            return true;

        return false;
    }

    /// <summary>
    /// Only entities with character data carry ammo; others are left untouched.
    /// </summary>
    public void FullyRestoreAmmo()
    {
        if (CharacterInstanceSubData != null)
            CharacterInstanceSubData.CurrentAmmo = GetEffectiveMaxAmmo();
    }

    /// <summary>
    /// Restores stamina to its true max, refills ammo, then removes harmful conditions.
    /// </summary>
    public void FullyRestoreHealthAndAmmoAndRemoveNegativeConditions()
    {
        SetStaminaToTrueMax();
        FullyRestoreAmmo();
        RemoveAnyHarmfulConditions();
    }

    /// <summary>
    /// Effective max minus current ammo, 0 without character data; negative whenever current ammo
    /// exceeds the effective max.
    /// </summary>
    public int GetLostAmmo()
    {
        if (CharacterInstanceSubData == null)
            return 0;

        return GetEffectiveMaxAmmo() - CharacterInstanceSubData.CurrentAmmo;
    }

    /// <summary>
    /// Adds a signed amount, then clamps into 0..max: with max 30 and current 25, adding 10 gives
    /// 30 and adding -40 gives 0.
    /// </summary>
    public void AddToAmmo(int Amount)
    {
        if (CharacterInstanceSubData == null)
            return;
        CharacterInstanceSubData.CurrentAmmo += Amount;
        if (CharacterInstanceSubData.CurrentAmmo < 0)
            CharacterInstanceSubData.CurrentAmmo = 0;
        if (CharacterInstanceSubData.CurrentAmmo > GetEffectiveMaxAmmo())
            CharacterInstanceSubData.CurrentAmmo = GetEffectiveMaxAmmo();
    }
}

/*
 * Draws the in-game HUD through a UnityRenderer: ability slots, ammo, a heart-based life meter,
 * concentration, equipment and a pooled boss health bar. UpdateNonSim has to be called regularly
 * to flip IsShiftingUp every 0.45 seconds of game time, and RenderAbilityBar reads that flag to
 * flash the low-health colour. RenderAbilityBar lays out most blocks left to right by advancing a
 * running X. The life meter is drawn separately at (5,5) and returns the Y just below its rows,
 * which places the boss name and bar underneath it. Percentage bars map a requested size onto one
 * of three source image pairs and stretch them.
 */
using System;
using UnityEngine;
public class ChunkNonGUIHUD
{
    /// <summary>
    /// Used as the plain value 100 in several unrelated roles: the width of the s100_12 bar and its
    /// source images, the health each heart stands for in RenderLifeMeterBar, and a base added to
    /// both concentration bonus figures. Changing it changes all of these together.
    /// </summary>
    public const int XSpacing = 100;
    public const int HudBarAlignmentSizeHUDOnly = 80;
    /// <summary>
    /// Game time accumulated since IsShiftingUp last flipped. Only UpdateNonSim reads or writes it.
    /// </summary>
    static float TimeSinceLastShift = 0;
    public static bool IsShiftingUp = false; //specifically public for particular hud doo-dads
    public static DateTime LastEarlyAbilityFailErrorMessageTime = DateTime.Now;
    public static bool IsDisplayingStats = false;
    public static int LastImmobileOrBlipObjectGaugeNonSim = 0;
    /// <summary>
    /// Resets only IsDisplayingStats. The shift timer and the other static fields keep their values
    /// across games.
    /// </summary>
    public static void ReinitializeForNewGame()
    {
        IsDisplayingStats = false;
    }
    /// <summary>
    /// Both branches use the same 0.45 second threshold, so the on and off phases are equal and a
    /// full blink cycle takes about 0.9 seconds of accumulated GameDeltaTime.
    /// </summary>
    public static void UpdateNonSim()
    {
        TimeSinceLastShift += Game.Instance.GameDeltaTime;
        if (IsShiftingUp)
        {
            if (TimeSinceLastShift > 0.45f)
            {
                TimeSinceLastShift = 0;
                IsShiftingUp = false;
            }
        }
        else
        {
            if (TimeSinceLastShift > 0.45f)
            {
                TimeSinceLastShift = 0;
                IsShiftingUp = true;
            }
        }
    }
    public static void RenderAbilityBar(int StartingX, int StartingY, int MaxHeight, UnityRenderer R, Chunk C)
    {
        if (Game.Instance.DebugHideGhost)
            return;

        // Bails out when there is no controlled player character, while cross-chunk effects are
        // queued, or while a chunk-transition request is awaiting a response. This lets the code
        // below dereference PA, Me and Me's player sub data without further null checks.
        if (Game.Instance.LocalPlayerAccount == null || Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity == null ||
            Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PlayerCharacterInstanceSubData == null ||
            Game.Instance.QueuedCrossChunkEffects.Count > 0 ||
            Game.Instance.IsClientWaitingForResponseToSentChunkTransitionQueueingAbilityMessage)
            return;
        PlayerAccount PA = Game.Instance.LocalPlayerAccount;
        GameEntity Me = PA.CurrentlyControlledEntity;
        int X = StartingX;
        int Y = StartingY;

        // Each ability slot advances X by 55 + 5 + 5 = 65 pixels.
        int padding = 55 + 5 + 5;

        // Four slots are drawn in a fixed order (primary, secondary, special, ammo), and each
        // takes its ability TypeData from the account's mage class.
        Helper_RenderAbilityBar(R, X, Y, Me, PA.MageClass.PrimarySpell.TypeData, KeyBind.Ingame_UsePrimaryAbility_UKB1);
        X += padding;
        Helper_RenderAbilityBar(R, X, Y, Me, PA.MageClass.SecondarySpell.TypeData, KeyBind.Ingame_UseSecondaryAbility_UKB2);
        X += padding;
        Helper_RenderAbilityBar(R, X, Y, Me, PA.MageClass.SpecialSpell.TypeData, KeyBind.Ingame_UseSpecialAbility_UKB1);
        X += padding;
        Helper_RenderAbilityBar(R, X, Y, Me, PA.MageClass.AmmoSpell.TypeData, KeyBind.Ingame_UseAmmoAbility_UKB1);
        X += padding;

        float percentToFill; // ammo
        if (Me.CharacterInstanceSubData != null)
        {
            // Fraction of ammo left, used as the icon's scale. For example, 3 of 6 ammo draws the
            // icon at half size around its centre, and zero ammo skips the icon entirely.
            percentToFill = (float)Me.CharacterInstanceSubData.CurrentAmmo / (float)Me.GetEffectiveMaxAmmo();
            // The three steps of 26, 26 and 70 move X 122 pixels past the last ability slot. The
            // label sits 20 pixels left of the icon centre, and the count text starts 26 pixels
            // right of it.
            X += 26;
            R.DrawSpriteText(Language.Current.GetValue("CurrentAmmoHUD"), X - 20, Y, 12, ColorMath.White, BitmapFontType.PhantomLordOutline, DrawIn.ScreenUnits, DrawLayer.GUI_LowestFreestandingStuff);
            if (percentToFill > 0)
                R.DrawImageScaled(Game.animAmmo.Image, X, Y + 40, ColorMath.White, ShaderType.NormalImmuneToDiffuseOffsets, 0f, 0f, percentToFill, DrawFrom.CenterScreen, DrawLayer.GUI_LowestFreestandingStuff);
            X += 26;
            R.DrawSpriteText("x" + Me.CharacterInstanceSubData.CurrentAmmo, X, Y + 26, 20, ColorMath.White, BitmapFontType.PhantomLordOutline, DrawIn.ScreenUnits, DrawLayer.GUI_LowestFreestandingStuff);
            X += 70;
        }

        //and now healthbar
        int ManualHeight = 0;

        float maxHP = Me.GetEffectiveMaxStamina(HealthMaxType.Normal);
        float percHP = Me.CurrentStamina / maxHP;
        Color innerHealthColor = ColorMath.White;
        // Below one third of max, the colour is red and alternates between flash red and normal
        // red each time IsShiftingUp flips, unless ReduceVisualStimulation holds it at normal red.
        // Between one third and two thirds it is yellow; otherwise it stays white.
        if (percHP < 0.33f)
        {
            if (IsShiftingUp && !Game.Instance.GameSettings.ReduceVisualStimulation)
                innerHealthColor = ColorMath.HealthRedFlashInner;
            else
                innerHealthColor = ColorMath.HealthRedNormalInner;
        }
        else if (percHP < 0.66f)
        {
            innerHealthColor = ColorMath.HealthYellowInner;
        }

        string secondary = "";
        if (Me.IsDeadPlayer)
            secondary = "Perished";
        else if (Me.ActorInstanceSubData.IsInvincibleThisFrame)
            secondary = "Invincible";

        float hp = Me.CurrentStamina;
        // The life meter always starts at (5,5), regardless of StartingX and StartingY. Its return
        // value is the Y below the last heart row, kept in ManualHeight so the boss name and bar
        // sit under the hearts.
        ManualHeight = RenderLifeMeterBar(5, 5, R, innerHealthColor, hp, maxHP, Me.IsDeadPlayer, secondary, DrawIn.ScreenUnits, DrawLayer.GUI_LowestFreestandingStuff);

        float percHP2;
        // The warning sound plays only while simulation runs, no GUI window is open and the player
        // is alive. The tests go from most to least severe, so at most one call is made per
        // render. For example, hp 80 of 1000 fails hp < 50 but matches hp < 100, so the 1400 call
        // plays; hp 150 of 1000 (15%) reaches the 2000 call.
        if (!Me.CurrentChunk.IsChunkSimulationHaltedBecauseAllPlayersPaused &&
                !ZenmevelGUIManager.Instance.GetHasOpenWindow(false, true, true) && !Me.IsDeadPlayer)
        {
            percHP2 = hp / maxHP;
            if (hp < 50)
                Game.Instance.PlayInstantSound("DeathTouch", SoundType.Interface, false, 1000);
            else if (percHP2 < 0.1f || hp < 100)
                Game.Instance.PlayInstantSound("DeathTouch", SoundType.Interface, false, 1400);
            else if (percHP2 < 0.2f)
                Game.Instance.PlayInstantSound("DeathTouch", SoundType.Interface, false, 2000);
        }

        // The block shows while there is any concentration or any counter progress toward the
        // first level.
        if (Me.CharacterInstanceSubData != null && (Me.CharacterInstanceSubData.CurrentConcentration > 0 || Me.CharacterInstanceSubData.CurrentConcentrationCounter > 0))
        {
            R.DrawSpriteText(Language.Current.GetValue("ConcentrationBonus"), X, Y - 4, 12, ColorMath.LightYellow, BitmapFontType.CasinoHandwriting, DrawIn.ScreenUnits, DrawLayer.GUI_LowestFreestandingStuff);
            int TotalConc = Me.GetEffectiveMaxConcentration();
            int CurrentConc = Me.CharacterInstanceSubData.CurrentConcentration;
            if (CurrentConc > 0)
            {
                // Each concentration level is 8 tiled pixels, followed by transparent segments up
                // to the effective max. For example, max 5 and current 2 draws 16 filled and 24
                // empty pixels, so X advances 40, then 3 more. If current is at or above max, no
                // empty part is drawn.
                R.DrawImage(Game.imgConcentration, X, Y + 24, ColorMath.White, ShaderType.NormalImmuneToDiffuseOffsets, 0, 0,
                    false, false, 0, 0, CurrentConc * 8, 32, false, UVUseType.ExtendedTiled, DrawFrom.UpperLeftScreen, DrawLayer.GUI_LowestFreestandingStuff);
                X += CurrentConc * 8;
            }
            if (CurrentConc < TotalConc)
            {
                R.DrawImage(Game.imgConcentrationTransparent, X, Y + 24, ColorMath.White, ShaderType.NormalImmuneToDiffuseOffsets, 0, 0,
                    false, false, 0, 0, (TotalConc - CurrentConc) * 8, 32, false, UVUseType.ExtendedTiled, DrawFrom.UpperLeftScreen, DrawLayer.GUI_LowestFreestandingStuff);
                X += (TotalConc - CurrentConc) * 8;
            }
            X += 3;
            // CY drops 29 pixels after the status line so that the bonus line sits below it.
            int CY = Y + 11;
            if (Me.CharacterInstanceSubData.CurrentConcentration >= Me.GetEffectiveMaxConcentration())
            {
                R.DrawSpriteText(Language.Current.GetValue("ConcentrationMax"), X, CY, 13, ColorMath.White, BitmapFontType.CasinoHandwriting, DrawIn.ScreenUnits, DrawLayer.GUI_LowestFreestandingStuff);
                CY += 29;
            }
            else
            {
                // Counter steps still needed for the next tier. A count above one uses the plural
                // format with the number; otherwise the singular text is shown with no number.
                int countForNext = Me.CharacterInstanceSubData.ConcentrationCounterPerLevel - Me.CharacterInstanceSubData.CurrentConcentrationCounter;
                if (countForNext > 1)
                    R.DrawSpriteText(string.Format(Language.Current.GetValue("ConcentrationForNextTierPlural"), Me.CharacterInstanceSubData.ConcentrationCounterPerLevel -
                        Me.CharacterInstanceSubData.CurrentConcentrationCounter), X, CY, 13, ColorMath.White, BitmapFontType.CasinoHandwriting, DrawIn.ScreenUnits, DrawLayer.GUI_LowestFreestandingStuff);
                else
                    R.DrawSpriteText(Language.Current.GetValue("ConcentrationForNextTierSingular"), X, CY, 13, ColorMath.White, BitmapFontType.CasinoHandwriting, DrawIn.ScreenUnits, DrawLayer.GUI_LowestFreestandingStuff);
                CY += 29;
            }
            // Both figures are 100 plus a value. The first grows by 35 per concentration level, so
            // level 2 shows 170. The second adds Configuration.GetSpellCaliberForTier for the
            // current level.
            R.DrawSpriteText(string.Format(Language.Current.GetValue("ConcentrationBonuses"), XSpacing + Me.CharacterInstanceSubData.CurrentConcentration * 35,
                XSpacing + Configuration.GetSpellCaliberForTier(Me.CharacterInstanceSubData.CurrentConcentration)), X, CY, 13, ColorMath.White, BitmapFontType.CasinoHandwriting, DrawIn.ScreenUnits, DrawLayer.GUI_LowestFreestandingStuff);
            // A fixed 120 pixels is reserved for the text lines rather than their measured width.
            X += 120;
        }

        if (Me.PlayerCharacterInstanceSubData != null)
        {
            PlayerAccount PlayerAccount = Me.GetAssociatedPlayerAccount();
            if (PlayerAccount != null && PlayerAccount.CurrentEquipment != null)
            {
                // The icon is centred 32 pixels into the block, and the name starts 60 pixels in.
                // The name string begins with an inline colour tag.
                R.DrawImage(Game.imgEquipment, X + 32, Y + 42, ColorMath.White, ShaderType.NormalImmuneToDiffuseOffsets, 0, 0,
                DrawFrom.CenterScreen, DrawLayer.GUI_LowestFreestandingStuff);
                X += 60;
                R.DrawSpriteText("[#fffc26]" + PlayerAccount.CurrentEquipment.GetName(!Me.TypeData.ActorSubData.IsFemale), X, Y + 12, 13, ColorMath.White, BitmapFontType.CasinoHandwriting, DrawIn.ScreenUnits, DrawLayer.GUI_LowestFreestandingStuff);
            }
        }
        // Scans the player's chunk for present actors with any boss type. It keeps the one with
        // the lowest CurrentStamina (the earliest wins a tie, because the comparison is strict)
        // and counts every one found, not only henchmen.
        GameEntity closest = null;
        int effectiveHenchmanCountForUI = 0;
        foreach (GameEntity ent in Me.CurrentChunk.GameEntities)
        {
            if (ent.TypeData.ActorSubData == null || ent.TypeData.CollisionProfile.BossType == BossType.None)
                continue;
            if (ent.GetIsConsideredAbsentFromChunk(AbsenteeType.FullSimulationChecking))
                continue;

            if (closest == null || ent.CurrentStamina < closest.CurrentStamina)
                closest = ent;

            effectiveHenchmanCountForUI++;
        }
        // Only henchmen and overlords with a health bar get drawn. Any other boss type can still
        // be chosen as closest, in which case nothing is shown.
        if (closest != null && closest.TypeData.ActorSubData != null &&
            (closest.TypeData.CollisionProfile.BossType == BossType.Henchman || closest.TypeData.CollisionProfile.BossType == BossType.OverlordWithHealthBar))
        {
            float bossHP = closest.CurrentStamina;
            maxHP = closest.GetEffectiveMaxStamina(HealthMaxType.Normal);
            int divisions;
            // A henchman bar pools several equal shares, each the size of one henchman's max
            // health. The share count rises with combat difficulty from 2 to 5, with 3 for
            // Apprentice through Skilled and for any unlisted level.
            if (closest.TypeData.CollisionProfile.BossType == BossType.Henchman)
            {
                divisions = 1;
                switch (World.Instance.CurrentCombatDifficulty)
                {
                    case CombatDifficultyLevel.d1_Featherweight:
                        divisions = 2;
                        break;
                    case CombatDifficultyLevel.d2_Apprentice:
                    case CombatDifficultyLevel.d3_Adept:
                    case CombatDifficultyLevel.d4_Skilled:
                        divisions = 3;
                        break;
                    case CombatDifficultyLevel.d5_Hero:
                    case CombatDifficultyLevel.d6_MasterHero:
                        divisions = 4;
                        break;
                    case CombatDifficultyLevel.d7_TheChosenOne:
                        divisions = 5;
                        break;
                    default:
                        divisions = 3;
                        break;
                }
                // Each share beyond the number of present boss entities counts as already emptied.
                // For example, max 200, 3 shares, 2 present and the weakest at 50 gives bossHP 50
                // + 400 - 200 = 250 over maxHP 600, so the bar is about 42% full.
                float baseHP = maxHP;
                float extraHP = baseHP * (divisions - 1);
                bossHP += extraHP;
                maxHP += extraHP;

                if (divisions > effectiveHenchmanCountForUI)
                    bossHP -= (divisions - effectiveHenchmanCountForUI) * baseHP;
            }
            
            
            // Clamped to 0..1, so stamina outside its effective max cannot overflow the bar.
            percHP2 = bossHP / maxHP;
            if (percHP2 > 1)
                percHP2 = 1;
            if (percHP2 < 0)
                percHP2 = 0;

            string name = closest.GetEffectiveEntityName();
            // The name is measured so the bar starts 5 pixels past it (name at x 5, bar at 10 +
            // width), on the row below the hearts. NumberToShow -1 hides the number, and the
            // reverse flag draws the frame over the fill.
            ZenmevelSize size = R.MeasureSpriteText(name, BitmapFontType.PhantomLordOutline, 17);
            R.DrawSpriteText(name, 5, 5 + ManualHeight, 17, ColorMath.White, BitmapFontType.PhantomLordOutline, DrawIn.ScreenUnits, DrawLayer.GUI_BossHealthBarUnsorted);
            RenderPercentageBar(10 + size.Width, 5 + ManualHeight, PercentageBarSize.s256_32, percHP2, R, ColorMath.White, ColorMath.White, -1, true, DrawIn.ScreenUnits, DrawLayer.GUI_BossHealthBarUnsorted);
        }
        
    }

    static void Helper_RenderAbilityBar(UnityRenderer R, int X, int Y, GameEntity CurrentEntity, AbilityTypeData AbilityTypeData, KeyBind keyBind)
    {
        IGameImage TheBackgroundImage = Game.animAbilityBarBackground.Images[0];
        // Background frame 2 marks an ability whose ammo cost exceeds current ammo. Frame 1 is
        // used otherwise, including when the entity has no character sub data.
        if (CurrentEntity.CharacterInstanceSubData != null && AbilityTypeData.AmmoRequired > 0 &&
            AbilityTypeData.AmmoRequired > CurrentEntity.CharacterInstanceSubData.CurrentAmmo)
            TheBackgroundImage = Game.animAbilityBarBackground.Images[2];
        else
            TheBackgroundImage = Game.animAbilityBarBackground.Images[1];
        R.DrawImage(TheBackgroundImage, X, Y - 5, DrawFrom.UpperLeftScreen, DrawLayer.GUI_AbilityBarBackgrounds);

        R.DrawImage(AbilityTypeData.AbilityIcon, X, Y - 5, DrawFrom.UpperLeftScreen, DrawLayer.GUI_LowestFreestandingStuff);

        // The key-binding text sits 26 pixels right of and 45 pixels below the slot's corner. The
        // ammo cost line below it appears only when the cost is positive.
        R.DrawSpriteText(Game.Instance.GameSettings.GetHumanReadableBindingDescription(keyBind), X + 26, Y + 45, 16, ColorMath.White, BitmapFontType.PhantomLordOutline, DrawIn.ScreenUnits, DrawLayer.GUI_LowestFreestandingStuff);
        if (AbilityTypeData.AmmoRequired > 0)
            R.DrawSpriteText(string.Format(Language.Current.GetValue("AmmoHUD"), AbilityTypeData.AmmoRequired), X, Y + 62, 12, ColorMath.White, BitmapFontType.PhantomLordOutline, DrawIn.ScreenUnits, DrawLayer.GUI_LowestFreestandingStuff);

    }
    /// <summary>
    /// This renders without % sign, ending zeroes, etc.
    /// </summary>
    public static void RenderPercentageBar(int LocationX, int LocationY, PercentageBarSize PercentageBarSize,
        float Percentage, UnityRenderer R, Color OuterColor, Color InnerColor, int NumberToShow, bool ReverseForegroundAndBackground, 
        DrawIn DrawIn, DrawLayer Layer)
    {
        // Forwards with an empty prefix and PercentBarType.Normal.
        RenderPercentageBar(LocationX, LocationY, PercentageBarSize, Percentage, R, OuterColor, InnerColor, NumberToShow, 
            "", ReverseForegroundAndBackground, PercentBarType.Normal, DrawIn, Layer);
    }
    public static void RenderPercentageBar(int LocationX, int LocationY, PercentageBarSize PercentageBarSize,
        float Percentage, UnityRenderer R, Color OuterColor, Color InnerColor, int NumberToShow, bool ReverseForegroundAndBackground, PercentBarType BarType, 
        DrawIn DrawIn, DrawLayer Layer)
    {
        // Forwards with an empty prefix but keeps the caller's bar type, for example
        // DrawPercentSign.
        RenderPercentageBar(LocationX, LocationY, PercentageBarSize, Percentage, R, OuterColor, InnerColor, NumberToShow, 
            "", ReverseForegroundAndBackground, BarType, DrawIn, Layer);
    }
    /// <summary>
    /// Maps the requested bar size to a target width and height plus a source image pair, scales
    /// the images to fit, then optionally draws a number inside the bar.
    /// </summary>
    public static void RenderPercentageBar(int LocationX, int LocationY, PercentageBarSize PercentageBarSize,
        float Percentage, UnityRenderer R, Color OuterColor, Color InnerColor, int NumberToShow, string NumberToShowPrefix, 
        bool ReverseForegroundAndBackground, PercentBarType BarType, DrawIn DrawIn, DrawLayer Layer)
    {
        // Clamping keeps the fill width between zero and the full bar width.
        if (Percentage < 0f) Percentage = 0f;
        if (Percentage > 1f) Percentage = 1f;

        int Width = 0;
        int Height = 0;
        PercentBarImage PercentBarImage = PercentBarImage.s100_12;
        // The 75 and 100 pixel sizes keep the default 100x12 image pair. The 32, 40 and 50 sizes
        // use the 50x6 pair, and 256x32 uses the boss bar images.
        switch (PercentageBarSize)
        {
            case PercentageBarSize.s32_6:
                Width = 32;
                Height = 6;
                PercentBarImage = PercentBarImage.s50_6;
                break;
            case PercentageBarSize.s40_6:
                Width = 40;
                Height = 6;
                PercentBarImage = PercentBarImage.s50_6;
                break;
            case PercentageBarSize.s50_6:
                Width = 50;
                Height = 6;
                PercentBarImage = PercentBarImage.s50_6;
                break;
            case PercentageBarSize.s75_6:
                Width = 75;
                Height = 6;
                break;
            case PercentageBarSize.s75_12:
                Width = 75;
                Height = 12;
                break;
            case PercentageBarSize.s100_12:
                Width = XSpacing;
                Height = 12;
                break;
            case PercentageBarSize.s256_32:
                Width = 256;
                Height = 32;
                PercentBarImage = PercentBarImage.s256_32;
                break;
            default:
                ZenmevelDebugging.TellTheDeveloper("No RenderPercentageBar entry for PercentageBarSize " + PercentageBarSize + "!");
                // An unknown size reports to the developer and draws nothing.
                return;
        }

        GameImage BackImage = null;
        GameImage FrontImage = null;
        int W = 0;
        int H = 0;
        switch (PercentBarImage)
        {
            case PercentBarImage.s50_6: 
                BackImage = Game.imgPercentageBarSmallBackground;
                FrontImage = Game.imgPercentageBarSmallForeground;
                W = 50;
                H = 6;
                break;
            case PercentBarImage.s100_12: 
                BackImage = Game.imgPercentageBarBackground;
                FrontImage = Game.imgPercentageBarForeground;
                W = XSpacing;
                H = 12;
                break;
            case PercentBarImage.s256_32:
                BackImage = Game.imgBossHealthBar;
                FrontImage = Game.imgBossHealthBarInner;
                W = 256;
                H = 32;
                break;
            default:
                ZenmevelDebugging.TellTheDeveloper("No RenderPercentageBar entry for PercentBarImage " + PercentBarImage + "!");
                return;
        }

        // If either image still needs to load, the whole bar is skipped for this call.
        if (BackImage.CheckIfNeedsToLoad() || FrontImage.CheckIfNeedsToLoad())
            return; //these load very quickly so this is safe

        // Scale from the nominal source size to the requested size. For example, s40_6 on the 50x6
        // pair gives percX 0.8 and percY 1, and s75_6 stretches the 100x12 pair by 0.75 and 0.5.
        // The factors multiply the images' SpriteWidth and SpriteHeight.
        float percX = (float)Width / (float)W;
        float percY = (float)Height / (float)H;

        // Images switch their anchor to game units when DrawIn asks for it, while the number text
        // receives DrawIn directly.
        DrawFrom Anchor = DrawFrom.UpperLeftScreen;
        if (DrawIn == DrawIn.GameUnits)
            Anchor = DrawFrom.UpperLeftGameUnits;
        
        int iWidth;
        int iHeight;
        // Normally the outer image goes first with the fill on top. Reversed, the fill is drawn
        // first and the outer image covers it.
        if (!ReverseForegroundAndBackground)
        {
            if (OuterColor != ColorMath.Transparent)
            {//Back First
                iWidth = Mathf.RoundToInt(BackImage.SpriteWidth * percX);
                iHeight = Mathf.RoundToInt(BackImage.SpriteHeight * percY);
                if (iWidth > 0 && iHeight > 0)
                    R.DrawImage(BackImage, LocationX, LocationY, OuterColor, ShaderType.NormalImmuneToDiffuseOffsets, 0.0f, 0.0f,
                        false, false, 0, 0, iWidth, iHeight, false, UVUseType.ExtendedStretched, Anchor, Layer);
            }
        }
        if (InnerColor != ColorMath.Transparent)
        {
            // Only the fill width is multiplied by Percentage, so the fill grows from the left. A
            // 256-pixel sprite at 0.417 rounds to 107, and a width that rounds to 0 is not drawn.
            iWidth = Mathf.RoundToInt(FrontImage.SpriteWidth * percX * Percentage);
            iHeight = Mathf.RoundToInt(FrontImage.SpriteHeight * percY);
            if (iWidth > 0 && iHeight > 0)
                R.DrawImage(FrontImage, LocationX, LocationY, InnerColor, ShaderType.NormalImmuneToDiffuseOffsets, 0.0f, 0.0f,
                    false, false, 0, 0, iWidth, iHeight, false, UVUseType.ExtendedStretched, Anchor, Layer);
        }
        if (ReverseForegroundAndBackground)
        {
            if (OuterColor != ColorMath.Transparent)
            {//Back Second, to Wax Over the Other
                iWidth = Mathf.RoundToInt(BackImage.SpriteWidth * percX);
                iHeight = Mathf.RoundToInt(BackImage.SpriteHeight * percY);
                if (iWidth > 0 && iHeight > 0)
                    R.DrawImage(BackImage, LocationX, LocationY, OuterColor, ShaderType.NormalImmuneToDiffuseOffsets, 0.0f, 0.0f,
                        false, false, 0, 0, iWidth, iHeight, false, UVUseType.ExtendedStretched, Anchor, Layer);
            }
        }

        
        

        // The number is drawn when it is non-negative, or for any value with AllowNegatives. The
        // format "#,##0" turns 12345 into "12,345".
        if (NumberToShow >= 0 || BarType == PercentBarType.AllowNegatives)
        {
            string numberText = NumberToShow.ToString("#,##0");
            switch (BarType)
            {
                case PercentBarType.DrawPercentSign:
                    numberText += "%";
                    break;
            }
            if (NumberToShowPrefix != "")
                numberText = NumberToShowPrefix + numberText;
            ZenmevelSize size = R.MeasureSpriteText(numberText, BitmapFontType.SommetBlackOutline, 12);

            // Below half full, the text is right-aligned 2 pixels from the bar's right end, in the
            // unfilled part. Otherwise it sits 2 pixels from the left, over the fill. It is
            // centred vertically plus 2 and drawn in InnerColor.
            bool flipped = Percentage < 0.5f;
            Color color = InnerColor;
            int X = flipped ? Width - size.Width - 2 :  2;
            int Y = (Height - size.Height) / 2;
            R.DrawSpriteText(numberText, LocationX + X, LocationY + Y + 2, 12, color, BitmapFontType.SommetBlackOutline,
                DrawIn, Layer);

        }
        
    }

    /// <summary>
    /// Draws one 32-pixel heart per 100 health, with at most 12 hearts per row, and returns the Y
    /// below the last row.
    /// </summary>
    public static int RenderLifeMeterBar(int LocationX, int LocationY, UnityRenderer R, Color InnerColor, float CurrentHealth, 
        float MaxHealth, bool IsPlayerDead, string SecondaryText, DrawIn DrawIn, DrawLayer Layer)
    {
        // Counts whole hundreds of health by repeated subtraction and leaves the remainder in
        // HealthCopy. For example, 250 gives 2 full hearts and a remainder of 50.
        int Divisions = 0;
        float HealthCopy = CurrentHealth;
        while (HealthCopy >= 100f)
        {
            Divisions++;
            HealthCopy -= 100f;
        }
        int OriginalLocationX = LocationX;
        // Subtracting one extra hundred reserves a slot for the partial heart, so MaxDivisions
        // counts empty hearts. For 250 of 500: 500 - 300 = 200, giving 2 empty hearts and 5 slots
        // in all. At an exact hundred the slot is still reserved, so 300 of 500 draws 3 full
        // hearts and 1 empty.
        float MaxHealthCopy = MaxHealth - (Divisions+1)*XSpacing;//1 for the extra
        int MaxDivisions = 0;
        while (MaxHealthCopy >= 100)
        {
            MaxDivisions++;
            MaxHealthCopy -= 100;
        }

        int CurrentLineWidth = 0;
        // The first row holds at most 12 full hearts, and any overflow is tiled on a second row.
        if (Divisions > 0)
        {//full hearts
            CurrentLineWidth += Divisions;
            if (CurrentLineWidth > 12)
                CurrentLineWidth = 12;
            R.DrawImage(Game.imgHeart, LocationX, LocationY, ColorMath.White,
                                        ShaderType.NormalImmuneToDiffuseOffsets, 0.0f, 0.0f, false, false, 0, 0,
                                        32 * CurrentLineWidth, 32, false, UVUseType.ExtendedTiled, DrawFrom.UpperLeftScreen, Layer);
            
            if (CurrentLineWidth < Divisions)
            {//drop to the next line before continuing
                LocationY += 32;
                R.DrawImage(Game.imgHeart, LocationX, LocationY, ColorMath.White,
                                            ShaderType.NormalImmuneToDiffuseOffsets, 0.0f, 0.0f, false, false, 0, 0,
                                            32 * (Divisions - CurrentLineWidth), 32, false, UVUseType.ExtendedTiled, DrawFrom.UpperLeftScreen, Layer);

                // X moves to the end of the second row's hearts, and the row-width count restarts
                // from zero for the wrap checks that follow.
                LocationX += ((Divisions - CurrentLineWidth) * 32); //we need to preemptively pre-wind our X location to match up with the one we just drew above
                CurrentLineWidth = 0;
            }
            else
                LocationX = OriginalLocationX + Divisions * 32;

        }
        if (HealthCopy > 0)
        {//partial heart
            if (CurrentLineWidth + 1 > 12)
            {
                LocationY += 32;
                LocationX = OriginalLocationX;
                CurrentLineWidth = 0;
            }
            float percent = (float)HealthCopy / 100f;
            // The remainder is mapped into 0.05..1, so 50 gives 0.525. The heart is scaled around
            // the centre of its 32-pixel cell, 16 pixels in.
            percent = 0.05f + percent * 0.95f; //ensure we have at least a little bit of a visible heart no matter what
            if (percent > 1f)
                percent = 0;
            if (percent < 0.05f)
                percent = 0.05f;
            if (percent > 0)  
                R.DrawImageScaled(Game.imgHeart, LocationX + 16, LocationY + 16, ColorMath.White,
                                    ShaderType.NormalImmuneToDiffuseOffsets, 0f, 0f, percent, DrawFrom.CenterScreen, Layer);
            LocationX += 32;
            CurrentLineWidth += 1;
        }
        

        if (MaxDivisions > 0)
        {//transparent hearts missing
            // Empty hearts fill the current row up to 12. The rest wrap to a new row starting at
            // the original X.
            int FittingCount = MaxDivisions;
            if (CurrentLineWidth + FittingCount > 12)
                FittingCount = 12 - CurrentLineWidth;

            R.DrawImage(Game.imgHeartTransparent, LocationX, LocationY, ColorMath.White,
                                        ShaderType.NormalImmuneToDiffuseOffsets, 0.0f, 0.0f, false, false, 0, 0,
                                        32 * FittingCount, 32, false, UVUseType.ExtendedTiled, DrawFrom.UpperLeftScreen, Layer);

            if (FittingCount < MaxDivisions)
            {//drop down to another line
                LocationX = OriginalLocationX;
                LocationY += 32;
                R.DrawImage(Game.imgHeartTransparent, LocationX, LocationY, ColorMath.White,
                                            ShaderType.NormalImmuneToDiffuseOffsets, 0.0f, 0.0f, false, false, 0, 0,
                                            32 * (MaxDivisions - FittingCount), 32, false, UVUseType.ExtendedTiled, DrawFrom.UpperLeftScreen, Layer);
            }

        }

        // The result is one row below the last row drawn, so a single row starting at 5 returns
        // 37.
        LocationY += 32;

        return LocationY;
    }
}

/*
 * Builds one descriptor per particle effect type and keeps them in a static table indexed by the
 * enum's integer value. Initialize walks the enum from None up to Length and runs the constructor
 * for each value. The constructor's switch picks a resource path, frame count, sprite size and
 * sprite dictionary for that type, then hands them to OtherAnimator.Create to build one shared
 * reference animator. Single-frame glow types instead have their images loaded up front through
 * Game.Instance and are repeated by a copy count. PreloadAllImages and UnloadAllImages later act
 * on that reference animator, and ParseFromString turns text into an enum value, falling back to
 * None on failure.
 */
using System;
using UnityEngine;

/// <summary>
/// Each instance describes one NonSimEffectType, and the static Lookup table holds one instance per
/// enum integer. Callers read the public fields, such as ReferenceAnimator, AnchorType,
/// ViewportCullingDistance and NonSimEffectLevel, from the table entry rather than building their
/// own copies.
/// </summary>
public class NonSimEffectTypeData
{
    /// <summary>
    /// Public flag that defaults to false; nothing in the constructor or the other methods here
    /// assigns it, so any other value comes from code outside this class.
    /// </summary>
    public bool SkipsFirstFrame = false;

    /// <summary>
    /// Field initializers run before this body, so every field starts at its declared default
    /// before the switch overwrites the ones a case needs. For example, DeathExplosion gets the
    /// path "Particles/DeathExplosion/DeathExplosion", 24 frames and sprite size 256, while
    /// NonSimEffectLevel stays PreCentral. After the switch, an animator is built only if a path
    /// was set, and the two local sorting flags are then copied onto its images.
    /// </summary>
    public NonSimEffectTypeData(NonSimEffectType Type)
    {
        this.Type = Type;
        // Set by a few cases inside the switch, but it is applied only after the animator exists,
        // because it is written onto each of the animator's images rather than kept on this
        // object.
        bool ShouldSkipSortingBasedOnShader = false;
        // Same deferred pattern as the shader flag above: it is a local, so it lives only for this
        // constructor call and is pushed onto the images after creation.
        bool ShouldInvertSortingBasedOnDrawOrder = false;

        // Switches on the field assigned just above, so the instance's Type and the data chosen
        // here can't disagree.
        switch (this.Type)
        {
            // None and the Length sentinel leave AnimatorCreationString null, so the
            // animator-building block after the switch is skipped and ReferenceAnimator stays null
            // for them. Length is never reached through Initialize, whose loop stops before it,
            // but a direct constructor call with it still succeeds.
            case NonSimEffectType.None:
            case NonSimEffectType.Length:
                break;
            case NonSimEffectType.DeathExplosion:
                // The path repeats the enum name as both folder and file stem; for DeathExplosion,
                // ToString yields "DeathExplosion", giving
                // "Particles/DeathExplosion/DeathExplosion". Renaming an enum member therefore
                // changes the resource path it loads from.
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                // Frame count, sprite size and the SpriteDict value are passed unchanged to
                // OtherAnimator.Create after the switch, so they must match the assets found under
                // the path above.
                this.AnimatorFrames = 24;
                this.AnimatorSpriteSize = 256;
                // The SpriteDict member is chosen per type and forwarded as-is; nothing in this
                // class reads or interprets it.
                this.AnimatorCreationSpriteDict = SpriteDict.d1024_1024;
                break;
            case NonSimEffectType.Dots:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 19;
                this.AnimatorSpriteSize = 256;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024_512;
                break;
            case NonSimEffectType.EnemyDrop:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 34;
                this.AnimatorSpriteSize = 64;
                this.AnimatorCreationSpriteDict = SpriteDict.d512;
                break;
            case NonSimEffectType.ExplosionDusty:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                // ExplosionDusty and its two variants share the sprite size and SpriteDict value
                // but differ in frame count (55, 49 and 54), so each keeps its own case.
                this.AnimatorFrames = 55;
                this.AnimatorSpriteSize = 256;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024_1024_1024_1024;
                break;
            case NonSimEffectType.ExplosionDustyNoDust:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 49;
                this.AnimatorSpriteSize = 256;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024_1024_1024_1024;
                break;
            case NonSimEffectType.ExplosionDustyNoExplosion:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 54;
                this.AnimatorSpriteSize = 256;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024_1024_1024_1024;
                break;
            case NonSimEffectType.Fire:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 33;
                this.AnimatorSpriteSize = 128;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024;
                // Fire, FireB and MiasmaRing2 are the cases that set this local to true. After the
                // animator is created, the flag is written onto each of its images; without that
                // step they would keep whatever default the image type has.
                ShouldSkipSortingBasedOnShader = true;
                break;
            case NonSimEffectType.FireB:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 27;
                this.AnimatorSpriteSize = 128;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024;
                ShouldSkipSortingBasedOnShader = true;
                break;
            case NonSimEffectType.FireDedicatedGlow:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                // The single-frame glow pattern: one source frame plus a copy count. Here 1 + 28 =
                // 29 is passed to the loader below, and that same copy count goes to
                // OtherAnimator.Create later. AnimatorSpriteSize is left at 0 and SpriteDict at
                // None, and the size 256 is given to the loader directly.
                this.AnimatorFrames = 1;
                this.NumberOfTimesToCopySingleFrame = 28;
                // The images are loaded here, inside the switch, so this call runs before
                // OtherAnimator.Create is reached. The size and compression are literals in this
                // call, not the fields the multi-frame types use.
                Game.Instance.LoadImageListUsingNewNamingConvention(this.AnimatorCreationString, 1, this.AnimatorFrames + this.NumberOfTimesToCopySingleFrame, 256, false, CompressionType.OptionalCompressed, TextureWrapMode.Clamp);
                break;
            case NonSimEffectType.FireGasBlue:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 33;
                this.AnimatorSpriteSize = 256;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024_1024_256;
                break;
            case NonSimEffectType.FireGold:
            // FireGold and FireGoldOrange share frame count, size and SpriteDict, but the path
            // still comes from each one's own name, so they load from
            // "Particles/FireGold/FireGold" and "Particles/FireGoldOrange/FireGoldOrange"
            // respectively.
            case NonSimEffectType.FireGoldOrange:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 30;
                this.AnimatorSpriteSize = 128;
                this.AnimatorCreationSpriteDict = SpriteDict.d512_512;
                break;
            case NonSimEffectType.FireTouch:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 54;
                this.AnimatorSpriteSize = 128;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024;
                break;
            case NonSimEffectType.FireRedSpark:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 44;
                this.AnimatorSpriteSize = 256;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024_1024_1024;
                break;
            case NonSimEffectType.GlitterRainbow:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 46;
                this.AnimatorSpriteSize = 128;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024;
                break;
            case NonSimEffectType.IcyBurn:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 44;
                this.AnimatorSpriteSize = 256;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024_1024_1024;
                break;
            case NonSimEffectType.ElectricSpinSparks:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 32;
                this.AnimatorSpriteSize = 256;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024_1024;
                break;
            case NonSimEffectType.WaterSplash:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 23;
                this.AnimatorSpriteSize = 128;
                this.AnimatorCreationSpriteDict = SpriteDict.d512_512;
                break;
            case NonSimEffectType.IceA:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 32;
                this.AnimatorSpriteSize = 256;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024_1024;
                break;
            case NonSimEffectType.FlowerExplosion:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 59;
                this.AnimatorSpriteSize = 128;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024;
                break;
            case NonSimEffectType.SquareFlame:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 59;
                this.AnimatorSpriteSize = 128;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024;
                break;
            case NonSimEffectType.BubblesBurst:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 24;
                this.AnimatorSpriteSize = 256;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024_1024;
                break;
            case NonSimEffectType.BallOfLight:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                // BallOfLight has the largest frame count among the multi-frame cases here, 119,
                // held with sprite size 128 and the d1024_1024 SpriteDict value.
                this.AnimatorFrames = 119;
                this.AnimatorSpriteSize = 128;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024_1024;
                break;
            case NonSimEffectType.Hit:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 11;
                this.AnimatorSpriteSize = 256;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024;
                break;
            case NonSimEffectType.HitB:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 10;
                this.AnimatorSpriteSize = 256;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024;
                break;
            case NonSimEffectType.InvincibilityLightning:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 42;
                this.AnimatorSpriteSize = 128;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024;
                // InvincibilityLightning and Heal are the two cases that set this. The flag is
                // passed into OtherAnimator.Create and also makes UnloadAllImages return without
                // unloading anything for these types.
                this.LoadImmediatelyAndNeverUnload = true;
                break;
            case NonSimEffectType.InsectBurst:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 53;
                this.AnimatorSpriteSize = 128;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024;
                break;
            case NonSimEffectType.WaterRing:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 56;
                this.AnimatorSpriteSize = 128;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024;
                break;
            case NonSimEffectType.WaterSplash2:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 60;
                this.AnimatorSpriteSize = 128;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024;
                break;
            case NonSimEffectType.WaterSplash3:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 64;
                this.AnimatorSpriteSize = 128;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024;
                break;
            case NonSimEffectType.SnowExplosion:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 54;
                this.AnimatorSpriteSize = 128;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024;
                break;
            case NonSimEffectType.LightWaveSpin:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 48;
                this.AnimatorSpriteSize = 128;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024;
                break;
            case NonSimEffectType.Magic:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 24;
                this.AnimatorSpriteSize = 256;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024_1024;
                break;
            case NonSimEffectType.MagicDedicatedGlow:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 1;
                this.NumberOfTimesToCopySingleFrame = 23;
                // Same glow pattern as FireDedicatedGlow, with a copy count of 23, so the loader
                // is given 1 + 23 = 24.
                Game.Instance.LoadImageListUsingNewNamingConvention(this.AnimatorCreationString, 1, this.AnimatorFrames + this.NumberOfTimesToCopySingleFrame, 256, false, CompressionType.OptionalCompressed, TextureWrapMode.Clamp);
                break;
            case NonSimEffectType.MiasmaRing:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 30;
                this.AnimatorSpriteSize = 128;
                this.AnimatorCreationSpriteDict = SpriteDict.d512_512;
                break;
            case NonSimEffectType.MiasmaRing2:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 48;
                this.AnimatorSpriteSize = 128;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024;
                // MiasmaRing2 skips shader-based sorting while MiasmaRing and MiasmaRing3 do not,
                // so changing one ring's flag leaves the others unaffected.
                ShouldSkipSortingBasedOnShader = true;
                break;
            case NonSimEffectType.MiasmaRing3:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 64;
                this.AnimatorSpriteSize = 128;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024;
                break;
            case NonSimEffectType.SunFlare:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 1;
                this.NumberOfTimesToCopySingleFrame = 23;
                // SunFlare uses the glow pattern with size 512 passed to the loader; 1 + 23 = 24
                // is the computed value.
                Game.Instance.LoadImageListUsingNewNamingConvention(this.AnimatorCreationString, 1, this.AnimatorFrames + this.NumberOfTimesToCopySingleFrame, 512, false, CompressionType.OptionalCompressed, TextureWrapMode.Clamp);
                break;
            case NonSimEffectType.PointOfInterestGlow:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 1;
                this.NumberOfTimesToCopySingleFrame = 30;
                // PointOfInterestGlow and SparkleDedicatedGlow both pass size 64 and 1 + 30 = 31
                // to the loader.
                Game.Instance.LoadImageListUsingNewNamingConvention(this.AnimatorCreationString, 1, this.AnimatorFrames + this.NumberOfTimesToCopySingleFrame, 64, false, CompressionType.OptionalCompressed, TextureWrapMode.Clamp);
                break;
            case NonSimEffectType.Sparkle:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 31;
                // Sparkle uses the smallest animated sprite size here, 32, paired with its own
                // SpriteDict value; the two must agree with the asset, since both are forwarded
                // together.
                this.AnimatorSpriteSize = 32;
                this.AnimatorCreationSpriteDict = SpriteDict.d128_128;
                break;
            case NonSimEffectType.SparkleDedicatedGlow:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 1;
                this.NumberOfTimesToCopySingleFrame = 30;
                Game.Instance.LoadImageListUsingNewNamingConvention(this.AnimatorCreationString, 1, this.AnimatorFrames + this.NumberOfTimesToCopySingleFrame, 64, false, CompressionType.OptionalCompressed, TextureWrapMode.Clamp);
                break;
            case NonSimEffectType.Teleport:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 43;
                this.AnimatorSpriteSize = 256;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024_1024_1024;
                break;
            case NonSimEffectType.CastSpell:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 30;
                this.AnimatorSpriteSize = 256;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024_1024;
                break;
            case NonSimEffectType.Heal:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 30;
                this.AnimatorSpriteSize = 256;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024_1024;
                // Heal, like InvincibilityLightning, is marked to load immediately and survive
                // UnloadAllImages.
                this.LoadImmediatelyAndNeverUnload = true;
                break;
            case NonSimEffectType.LightFlash:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 30;
                this.AnimatorSpriteSize = 128;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024;
                break;
            case NonSimEffectType.LightFlash2:
            // LightFlash2Fancy shares LightFlash2's numbers but loads from
            // "Particles/LightFlash2Fancy/LightFlash2Fancy", so both asset folders must hold 63
            // frames.
            case NonSimEffectType.LightFlash2Fancy:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 63;
                this.AnimatorSpriteSize = 128;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024;
                break;
            case NonSimEffectType.LightFlash3:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 61;
                this.AnimatorSpriteSize = 128;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024;
                break;
            case NonSimEffectType.DoomEye:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 46;
                this.AnimatorSpriteSize = 128;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024;
                break;
            case NonSimEffectType.Forest:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 63;
                this.AnimatorSpriteSize = 128;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024;
                break;
            case NonSimEffectType.KineticsBalls:
            // KineticsBalls2 shares 42 frames at size 128 with KineticsBalls while reading its own
            // folder.
            case NonSimEffectType.KineticsBalls2:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 42;
                this.AnimatorSpriteSize = 128;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024;
                break;
            case NonSimEffectType.BlueEnergy:
            case NonSimEffectType.PurpleEnergy:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 59;
                this.AnimatorSpriteSize = 128;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024;
                break;
            case NonSimEffectType.LightningJet:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 47;
                this.AnimatorSpriteSize = 128;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024;
                break;
            case NonSimEffectType.Lightning:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 60;
                this.AnimatorSpriteSize = 128;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024;
                break;
            case NonSimEffectType.MiasmaStorm:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 35;
                this.AnimatorSpriteSize = 128;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024;
                break;
            case NonSimEffectType.ExplosiveEarth:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 64;
                this.AnimatorSpriteSize = 128;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024;
                break;
            case NonSimEffectType.RockBurst:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 39;
                this.AnimatorSpriteSize = 128;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024;
                break;
            case NonSimEffectType.GreenEnergy:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 47;
                this.AnimatorSpriteSize = 128;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024;
                break;
            case NonSimEffectType.GrassBall:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 59;
                this.AnimatorSpriteSize = 128;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024;
                break;
            case NonSimEffectType.LightningRing:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 32;
                this.AnimatorSpriteSize = 128;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024;
                break;
            case NonSimEffectType.FireTriangle:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 45;
                this.AnimatorSpriteSize = 128;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024;
                break;
            case NonSimEffectType.MagmaOval:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 61;
                this.AnimatorSpriteSize = 128;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024;
                break;
            case NonSimEffectType.WhiteDwarf:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 62;
                this.AnimatorSpriteSize = 128;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024;
                break;
            case NonSimEffectType.LightFlash4:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 61;
                this.AnimatorSpriteSize = 128;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024;
                break;
            case NonSimEffectType.FirePuff:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 62;
                this.AnimatorSpriteSize = 128;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024;
                break;
            case NonSimEffectType.ThornGrowth:
            // ThornGrowth and ThornGrowthFancy share 57 frames; each still needs its own folder
            // named after the enum member.
            case NonSimEffectType.ThornGrowthFancy:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 57;
                this.AnimatorSpriteSize = 128;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024;
                break;
            case NonSimEffectType.SolarImplosion:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 51;
                this.AnimatorSpriteSize = 128;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024;
                break;
            case NonSimEffectType.Water:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 36;
                this.AnimatorSpriteSize = 128;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024;
                break;
            case NonSimEffectType.YellowSpark:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 62;
                this.AnimatorSpriteSize = 128;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024;
                break;
            case NonSimEffectType.Wind:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 44;
                this.AnimatorSpriteSize = 128;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024;
                break;
            case NonSimEffectType.Wind2:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 34;
                this.AnimatorSpriteSize = 128;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024;
                break;
            case NonSimEffectType.Wind3:
            case NonSimEffectType.Wind4:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 49;
                this.AnimatorSpriteSize = 128;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024;
                break;
            case NonSimEffectType.Wind5:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 63;
                this.AnimatorSpriteSize = 128;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024;
                break;
            case NonSimEffectType.MiasmaBlast:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 34;
                this.AnimatorSpriteSize = 128;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024;
                break;
            case NonSimEffectType.IceFlash:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 48;
                this.AnimatorSpriteSize = 128;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024;
                break;
            case NonSimEffectType.OblivionCrystalMass:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 61;
                this.AnimatorSpriteSize = 128;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024;
                break;
            case NonSimEffectType.AmmoExplosion:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 19;
                this.AnimatorSpriteSize = 128;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024;
                break;
            case NonSimEffectType.IceTriangle:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 56;
                this.AnimatorSpriteSize = 128;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024;
                break;
            case NonSimEffectType.MoltenRocks:
            case NonSimEffectType.MoltenRocks2:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 57;
                this.AnimatorSpriteSize = 128;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024;
                break;
            case NonSimEffectType.GravityWell:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 56;
                this.AnimatorSpriteSize = 128;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024;
                break;
            case NonSimEffectType.ForestBar:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 61;
                this.AnimatorSpriteSize = 128;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024;
                break;
            case NonSimEffectType.OceanOval:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 44;
                this.AnimatorSpriteSize = 128;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024;
                break;
            case NonSimEffectType.MiasmaBlast2:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 38;
                this.AnimatorSpriteSize = 128;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024;
                break;
            case NonSimEffectType.RainCloud:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 59;
                this.AnimatorSpriteSize = 128;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024;
                break;
            case NonSimEffectType.SwitchBlockade:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 27;
                this.AnimatorSpriteSize = 128;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024;
                break;
            case NonSimEffectType.MagicTierA:
            // MagicTierA, MagicTierC and MagicTierD share 37 frames, while MagicTierB, in its own
            // case below, has 36; adding a tier means picking the case whose frame count matches
            // its assets.
            case NonSimEffectType.MagicTierC:
            case NonSimEffectType.MagicTierD:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 37;
                this.AnimatorSpriteSize = 128;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024;
                break;
            case NonSimEffectType.MagicTierB:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 36;
                this.AnimatorSpriteSize = 128;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024;
                break;
            case NonSimEffectType.Snow2:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 36;
                this.AnimatorSpriteSize = 128;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024;
                break;
            case NonSimEffectType.HealMagicPoints:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 39;
                this.AnimatorSpriteSize = 256;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024_1024_1024;
                break;
            case NonSimEffectType.WaterSpell:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 48;
                this.AnimatorSpriteSize = 256;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024_1024_1024;
                break;
            case NonSimEffectType.UnderlyingDarkness:
                // The literal path is the same string the name-based pattern would produce for
                // this member, so renaming the enum member would not move this one's path. This
                // case also differs from the other glow types by setting NonSimEffectLevel to
                // Background and loading with AlwaysCompressed rather than OptionalCompressed; 1 +
                // 99 = 100 is passed to the loader.
                this.AnimatorCreationString = "Particles/UnderlyingDarkness/UnderlyingDarkness";
                this.AnimatorFrames = 1;
                this.NumberOfTimesToCopySingleFrame = 99;
                this.NonSimEffectLevel = NonSimEffectLevel.Background;
                Game.Instance.LoadImageListUsingNewNamingConvention(this.AnimatorCreationString, 1, this.AnimatorFrames + this.NumberOfTimesToCopySingleFrame, 256, false, CompressionType.AlwaysCompressed, TextureWrapMode.Clamp);
                break;
            case NonSimEffectType.IceShardShatter:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 31;
                this.AnimatorSpriteSize = 256;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024_1024;
                break;
            case NonSimEffectType.IceShardTiny:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                // IceShardTiny is a single frame with no copy count and no direct loader call, and
                // it sets no SpriteDict, so OtherAnimator.Create receives SpriteDict.None with
                // size 16.
                this.AnimatorFrames = 1;
                this.AnimatorSpriteSize = 16;
                break;
            case NonSimEffectType.LightningSpear:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 21;
                this.AnimatorSpriteSize = 256;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024_1024;
                break;
            case NonSimEffectType.MagicZip:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 32;
                this.AnimatorSpriteSize = 128;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024;
                break;
            case NonSimEffectType.BlackSmoke:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 51;
                this.AnimatorSpriteSize = 128;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024;
                break;
            case NonSimEffectType.OctopusArms:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 27;
                this.AnimatorSpriteSize = 128;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024;
                break;
            case NonSimEffectType.ExplosiveEsper:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 61;
                this.AnimatorSpriteSize = 128;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024;
                break;
            case NonSimEffectType.HighlandLights:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 61;
                this.AnimatorSpriteSize = 128;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024;
                break;
            case NonSimEffectType.EnergyGlobe:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 52;
                this.AnimatorSpriteSize = 64;
                this.AnimatorCreationSpriteDict = SpriteDict.d512;
                break;
            case NonSimEffectType.LeafySpell:
            // These fifteen types are single still images at size 64 with the d64 SpriteDict
            // value. Unlike the glow types they keep a copy count of 0 and skip the direct
            // Game.Instance load, so all their loading goes through OtherAnimator.Create.
            case NonSimEffectType.IceBlock:
            case NonSimEffectType.Feathers:
            case NonSimEffectType.Bone:
            case NonSimEffectType.Thorns:
            case NonSimEffectType.Insect:
            case NonSimEffectType.Mud:
            case NonSimEffectType.Earth:
            case NonSimEffectType.Rock:
            case NonSimEffectType.Feathers2:
            case NonSimEffectType.Feathers3:
            case NonSimEffectType.ThornsFancy:
            case NonSimEffectType.Rock2:
            case NonSimEffectType.Meteor:
            case NonSimEffectType.Feathers4:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 1;
                this.AnimatorSpriteSize = 64;
                this.AnimatorCreationSpriteDict = SpriteDict.d64;
                break;
            case NonSimEffectType.Ember:
            // Ember and PotionShotLarge follow the same single-image pattern as the group above
            // but at size 32 with the d32 SpriteDict value.
            case NonSimEffectType.PotionShotLarge:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 1;
                this.AnimatorSpriteSize = 32;
                this.AnimatorCreationSpriteDict = SpriteDict.d32;
                break;
            case NonSimEffectType.PotionPuff:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 24;
                this.AnimatorSpriteSize = 128;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024;
                break;
            case NonSimEffectType.LightBall:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 26;
                this.AnimatorSpriteSize = 128;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024;
                break;
            case NonSimEffectType.LightBall2:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 43;
                this.AnimatorSpriteSize = 128;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024;
                break;
            case NonSimEffectType.Bacteria:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 43;
                this.AnimatorSpriteSize = 128;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024;
                break;
            case NonSimEffectType.AshySmoke:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 60;
                this.AnimatorSpriteSize = 128;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024;
                break;
            case NonSimEffectType.WaterPunch:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 22;
                this.AnimatorSpriteSize = 64;
                this.AnimatorCreationSpriteDict = SpriteDict.d512;
                break;
            case NonSimEffectType.EnergyBomb:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 16;
                this.AnimatorSpriteSize = 64;
                this.AnimatorCreationSpriteDict = SpriteDict.d256;
                break;
            case NonSimEffectType.LightPulse:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 31;
                this.AnimatorSpriteSize = 64;
                this.AnimatorCreationSpriteDict = SpriteDict.d512;
                break;
            case NonSimEffectType.WarpGate:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 16;
                this.AnimatorSpriteSize = 128;
                this.AnimatorCreationSpriteDict = SpriteDict.d512;
                ShouldInvertSortingBasedOnDrawOrder = false;
                break;
            case NonSimEffectType.WarpGate2:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 73;
                this.AnimatorSpriteSize = 128;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024_512;
                ShouldInvertSortingBasedOnDrawOrder = false;
                break;
            case NonSimEffectType.ForceField:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 16;
                // ForceField pairs only 16 frames with the largest sprite size set in this switch,
                // 512.
                this.AnimatorSpriteSize = 512;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024_1024_1024_1024;
                break;
            case NonSimEffectType.LevelUpTotem:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 61;
                this.AnimatorSpriteSize = 256;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024_1024_1024_1024;
                break;
            // Any integer value of the enum without a case, including a member added later or a
            // cast number, throws here. Because Initialize constructs each value in turn, such a
            // throw stops the table build at that value.
            default: throw new Exception("NonSimEffectTypeData.ctor: no switch case defined for NonSimEffectType '" + this.Type.ToString() + "'!");
        }

        // Only None and Length reach this point with a null path, since every other case either
        // sets it or throws, so this test is what keeps those two without an animator.
        if (this.AnimatorCreationString != null)
        {
            // Every field set in the switch is forwarded here, and the remaining arguments, such
            // as 40 and the compression mode, are the same literals for every type. Multi-frame
            // types pass a copy count of 0, while glow types pass the count set in their case.
            this.ReferenceAnimator = OtherAnimator.Create(this.AnimatorCreationString, this.AnimatorFrames, this.NumberOfTimesToCopySingleFrame, false, 40, CompressionType.AlwaysCompressedUnlessLowCompression, TextureWrapMode.Clamp, this.AnimatorSpriteSize, this.AnimatorCreationSpriteDict, this.LoadImmediatelyAndNeverUnload);

            // Images is checked for null before use, so an animator that comes back without an
            // image array still lets construction finish; in that case the sorting flag is simply
            // not applied.
            if (ShouldSkipSortingBasedOnShader && this.ReferenceAnimator.Images != null)
            {
                // Writes the flag onto each image by index, so all frames of the effect share the
                // same sorting behaviour.
                for (int i = 0; i < this.ReferenceAnimator.Images.Length; i++)
                    this.ReferenceAnimator.Images[i].ShouldSkipSortingBasedOnShader = ShouldSkipSortingBasedOnShader;
            }
            // Same guarded loop as above, for the draw-order flag, which no case in the switch
            // sets to true.
            if (ShouldInvertSortingBasedOnDrawOrder && this.ReferenceAnimator.Images != null)
            {
                for (int i = 0; i < this.ReferenceAnimator.Images.Length; i++)
                    this.ReferenceAnimator.Images[i].ShouldInvertSortingBasedOnDrawOrder = ShouldInvertSortingBasedOnDrawOrder;
            }
        }
    }

    /// <summary>
    /// Set first in the constructor and read by the switch, the path building and the log messages
    /// in PreloadAllImages.
    /// </summary>
    public NonSimEffectType Type;
    /// <summary>
    /// Holds "Particles/&lt;Name&gt;/&lt;Name&gt;" for every listed type; it stays null for None
    /// and Length, and that null is what gates animator creation.
    /// </summary>
    private string AnimatorCreationString;
    /// <summary>
    /// Frame count forwarded to OtherAnimator.Create; glow and still-image types use 1.
    /// </summary>
    private int AnimatorFrames;
    /// <summary>
    /// One animator per effect type, created once in the constructor and shared through the Lookup
    /// entry; it is null for None and Length, which is why the preload and unload methods check it.
    /// </summary>
    public OtherAnimator ReferenceAnimator = null;
    /// <summary>
    /// No case in the constructor changes this, so every type built here anchors at Center unless
    /// code elsewhere reassigns the public field.
    /// </summary>
    public AnchorLocation AnchorType = AnchorLocation.Center;
    /// <summary>
    /// Also left at its default by every case, so all types start with 256.
    /// </summary>
    public int ViewportCullingDistance = 256;
    /// <summary>
    /// Stays None for the glow types and IceShardTiny because their cases never assign it; that
    /// None is what reaches OtherAnimator.Create for them.
    /// </summary>
    private SpriteDict AnimatorCreationSpriteDict = SpriteDict.None;
    /// <summary>
    /// Being readonly, it can be assigned only by this initializer or the constructor, which the
    /// switch does. It stays 0 for None, Length and the glow types, whose size goes to the loader
    /// call instead.
    /// </summary>
    public readonly int AnimatorSpriteSize = 0;
    /// <summary>
    /// Nonzero only in the glow cases, such as 28, 23, 30 or 99, and it is added to AnimatorFrames
    /// for their loader call.
    /// </summary>
    private int NumberOfTimesToCopySingleFrame = 0;
    /// <summary>
    /// PreCentral for every type except UnderlyingDarkness, which is moved to Background in its
    /// case.
    /// </summary>
    public NonSimEffectLevel NonSimEffectLevel = NonSimEffectLevel.PreCentral;
    /// <summary>
    /// Public so callers can read it, but the constructor sets it before the animator is created,
    /// and the animator receives the value at that time.
    /// </summary>
    public bool LoadImmediatelyAndNeverUnload = false;

    /// <summary>
    /// Sized to the Length sentinel, so valid indices run from 0 to (int)Length - 1. Entries remain
    /// null until Initialize runs, and code that reads the table before then gets null.
    /// </summary>
    public static NonSimEffectTypeData[] Lookup = new NonSimEffectTypeData[(int)NonSimEffectType.Length];
    /// <summary>
    /// Guards Initialize so each type's animator and glow image load happen only once per process.
    /// </summary>
    private static bool HasInitialized = false;
    /// <summary>
    /// Fills Lookup in enum order. It must run before anything reads the table, and repeated calls
    /// return at once.
    /// </summary>
    public static void Initialize()
    {
        if (HasInitialized)
            return;

        // The flag is raised before the loop, so a call made while the table is still being built
        // returns at once rather than starting a second build.
        HasInitialized = true;
        // Increments the enum as an integer from None until it reaches Length. For example, if
        // Length were 3, indices 0, 1 and 2 would be built and index 3 would not exist in the
        // array.
        for (NonSimEffectType Type = NonSimEffectType.None; (int)Type < (int)NonSimEffectType.Length; Type++)
        {
            // Each constructor call can load images through Game.Instance or OtherAnimator.Create,
            // so this loop is where all effect assets are first touched.
            Lookup[(int)Type] = new NonSimEffectTypeData(Type);
        }
    }

    /// <summary>
    /// Forwards to the reference animator's own preload; types without an animator, such as None,
    /// do nothing.
    /// </summary>
    public void PreloadAllImages()
    {
        if (this.ReferenceAnimator != null)
        {
            try
            {
                // Any exception from the animator is caught below only so the failing type can be
                // reported, and is then passed on.
                this.ReferenceAnimator.PreloadAllImages();
            }
            catch
            {
                // Names the effect type in the assertion message, because the animator's own
                // exception does not carry this type.
                ZenmevelDebugging.ProcessAssertionFailure("NonSimEffectTypeData.PreloadAllImages:exception thrown for NonSimEffectType." + this.Type);
                // A bare throw rethrows the same exception with its original stack trace, so
                // callers still see the failure after it has been logged.
                throw;
            }
        }
    }

    /// <summary>
    /// Releases the reference animator's images unless the type was marked to stay loaded; calling
    /// it on None is harmless because the null check skips the animator.
    /// </summary>
    public void UnloadAllImages()
    {
        // For InvincibilityLightning and Heal this returns before touching the animator, so their
        // images stay loaded across unload passes.
        if (this.LoadImmediatelyAndNeverUnload)
            return;

        // The null check covers None and Length, the types that never got an animator.
        if ( this.ReferenceAnimator != null )
            this.ReferenceAnimator.UnloadAllImages();
    }

    /// <summary>
    /// Converts text such as a data-file entry into an effect type. Any parse failure is reported
    /// to the player and the log, and None is returned instead of an exception.
    /// </summary>
    public static NonSimEffectType ParseFromString(string Value)
    {
        try
        {
            // The true argument makes matching case-insensitive, so "fire" and "FIRE" both give
            // Fire. Enum.Parse also accepts a numeric string such as "5" and casts it directly,
            // even if no member has that value.
            return (NonSimEffectType)Enum.Parse(typeof(NonSimEffectType), Value, true);
        }
        catch
        {
            // A null, empty or unmatched string makes Enum.Parse throw and lands here. The
            // on-screen message and the log line both quote the rejected text.
            ZenmevelGUIManager.Instance.AddLocalMessage("Unknown NonSimEffectType '" + Value + "'", ColorMath.LightRed);
            ZenmevelDebugging.ZenmevelDebugLog("Unknown NonSimEffectType '" + Value + "'", Verbosity.Displayed);
            // None is the fallback, and its table entry has no animator, so callers that go on to
            // use the result get an effect with nothing to draw rather than a crash.
            return NonSimEffectType.None;
        }
    }
}

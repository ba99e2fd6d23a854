/*
 * Builds one sky definition per SkyType and draws the current one as two tiled, scrolling backdrop
 * layers, with a sun or moon drawn between or above them. Initialize fills Lookup. A caller then
 * calls SetRenderVariables to store the chunk, time and season values in shared statics, then
 * Render, which picks day or night images from the season's hours. UpdateNonSim runs separately
 * and advances the shared UV scroll offsets. It also eases the sun or moon toward the height
 * Render last asked for, and lowers the alpha used to fade out the previously drawn images. All
 * rendering state is static, so one sky's state drives what is drawn.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class SkyTypeData
{
	public SkyType Type;

	//Unlike World Backgrounds, we only allow a set of static skies to match the current era, so no need for random indexes here.


	public GameImage DayImage1;
	/// <summary>
	/// Only EvilOverlord loads its own second day layer; for every other type the constructor's end
	/// copies DayImage1 into this slot.
	/// </summary>
	public GameImage DayImage2;
	public GameImage NightImage1;
	public GameImage NightImage2;
	/// <summary>
	/// Filled by SetAllowedWeatherTypes; each configured sky adds a left and a right variant, and a
	/// type can appear more than once when NumberToAdd is above 1.
	/// </summary>
	public List<WeatherType> AllowedWeatherTypes = new List<WeatherType>();

	/// <summary>
	/// Scroll offsets shared by every instance, advanced by UpdateNonSim and read by the backdrop
	/// draws; wrapping keeps each between 0 and 1024.
	/// </summary>
	public static float CurrentSkyUVXNonsim = 0f;
	public static float CurrentSkyUVYNonsim = 0f;
	/// <summary>
	/// Advanced by UpdateNonSim at a fixed 15 units per second, with no dependence on sky type or
	/// wind.
	/// </summary>
	public static float CurrentStormUVYNonsim = 0f;

	//If false, the UV will always be 0... this is a place to control for specific bottlenecks or to add "mistakes" in the world
	public bool CanUseSkyUVYSpeedNonsim = false;
	/// <summary>
	/// Per-second rates multiplied by GameDeltaTime in UpdateNonSim; the Y rate only applies when
	/// CanUseSkyUVYSpeedNonsim is true, which only EvilOverlord sets.
	/// </summary>
	public float SkyUVYSpeedNonsim = 22.5f;
	public float SkyUVXSpeedNonsim = 40f;


	/// <summary>
	/// Not assigned in this class; DrawSunOrMoon draws whatever images have been placed here.
	/// </summary>
	public static GameImage imgSun = null;
	public static GameImage imgMoon = null;


	/// <summary>
	/// Set by RenderStaticSky as soon as it starts drawing, even before textures are ready;
	/// UpdateNonSim reads its scroll speeds.
	/// </summary>
	private static SkyTypeData skyTypeOfCurrentRenderedImage = null;
	private static SkyTypeData skyTypeOfLastRenderedImage = null;
	/// <summary>
	/// Images, settings and alpha of the last adopted backdrop. While the current images differ
	/// from these and the alpha is above 0, RenderStaticSky redraws these on top with that alpha so
	/// they fade out.
	/// </summary>
	private static GameImage lastRenderedImage1 = null;
	private static GameImage lastRenderedImage2 = null;
	private static SkyTypeData.SkyTypeExtraData lastlastRenderedImageExtraData = null;
	private static float alphaOfLastRenderedImage = 1f;
	/// <summary>
	/// Drawn sun or moon height, eased toward LastDesiredSunOrMoonY at 40 pixels per second by
	/// UpdateNonSim.
	/// </summary>
	private static float LastSunOrMoonY = 0;
	//LastSunOrMoonY can lag a little sometimes
	private static int LastDesiredSunOrMoonY = 0;


	/// <summary>
	/// Only LavaFlats sets IsAlwaysBright; neither flag is read in this class.
	/// </summary>
	public bool IsAlwaysBright = false;
	public bool IsAlwaysDark = false;
	/// <summary>
	/// Per-type drawing settings: vertical sway amplitude and speed, the second layer's tint and
	/// shader, and which of the two sun/moon passes draws each body.
	/// </summary>
	private class SkyTypeExtraData
	{
		/// <summary>
		/// Sway amplitude in pixels for animated layers; CalculateYOffsetOfImage also pads the
		/// drawn height by twice this value.
		/// </summary>
		public int MaxOscillatingOffsetY = 60;
		public float OscillatingOffsetYSpeed = 0.1f;

		public Color ColorToUseForAnimatedOverlay = ColorMath.WhiteHalfA;
		public ShaderType ShaderToUseForAnimatedOverlay = ShaderType.NormalImmuneToDiffuseOffsets;

		/// <summary>
		/// RenderStaticSky calls DrawSunOrMoon once after layer 1 and once after layer 2. With
		/// these defaults the moon is drawn in the first pass, under layer 2, and the sun in the
		/// second, above it.
		/// </summary>
		public bool SunIsDrawnOnFirstDraw = false;
		public bool MoonIsDrawnOnFirstDraw = true;
		public bool SunIsDrawnAtAll = true;
		public bool MoonIsDrawnAtAll = true;
	}
	private SkyTypeExtraData ExtraData = new SkyTypeExtraData();

	public static GameImage WindstormOverlayImage = null;

	/// <summary>
	/// Loads this type's images and settings. None and Length return before the shared checks at
	/// the end, so their instances have no images and an empty weather list. The static windstorm
	/// overlay is loaded by the first instance built.
	/// </summary>
	public SkyTypeData( SkyType Type )
	{
		this.Type = Type;
		if ( WindstormOverlayImage == null )
			WindstormOverlayImage = Game.Instance.LoadImage( "Sky/WindstormOverlay", 1024, CompressionType.UsuallyCompressed, TextureWrapMode.Repeat );

		switch ( Type )
		{
			case SkyType.None:
			case SkyType.Length:
				return;

			case SkyType.WarmAreaSunny:
				SetAllowedWeatherTypes( 1, WeatherType.SunnyBecomesRainLeft, WeatherType.SunnyBecomesRainRight );
				this.DayImage1 = Game.Instance.LoadImage( "Sky/WarmAreaSunny_Day", 1024, CompressionType.UsuallyCompressed, TextureWrapMode.Repeat );
				this.NightImage1 = Game.Instance.LoadImage( "Sky/GeneralNight", 1024, CompressionType.UsuallyCompressed, TextureWrapMode.Repeat );
				this.NightImage2 = Game.Instance.LoadImage( "Sky/WarmAreaSunny_Night", 1024, CompressionType.UsuallyCompressed, TextureWrapMode.Repeat );
				this.SkyUVXSpeedNonsim = 50;
				break;

			//The difference between Ice Age, Ice Age Light Snow, and Thawing allows us to make one area shift from snow and ice to wet ground and puddles and then to sun and rain
			case SkyType.IceAgeSky:
			case SkyType.ThawingSky:
				SetAllowedWeatherTypes( 1, WeatherType.SunnyBecomesSnowstormLeft, WeatherType.SunnyBecomesSnowstormRight );
				this.DayImage1 = Game.Instance.LoadImage( "Sky/ColdAreaSunny_Day", 1024, CompressionType.UsuallyCompressed, TextureWrapMode.Repeat );
				this.NightImage1 = Game.Instance.LoadImage( "Sky/GeneralNight", 1024, CompressionType.UsuallyCompressed, TextureWrapMode.Repeat );
				this.NightImage2 = Game.Instance.LoadImage( "Sky/ColdAreaSunny_Night", 1024, CompressionType.UsuallyCompressed, TextureWrapMode.Repeat );
				ExtraData.MaxOscillatingOffsetY = 120;
				this.SkyUVXSpeedNonsim = 30;
				ExtraData.OscillatingOffsetYSpeed = 0.06f;
				break;
			case SkyType.IceAgeSkyLightSnow:
			case SkyType.ThawingLightSnow:
				SetAllowedWeatherTypes( 1, WeatherType.LightSnowBecomesSnowstormLeft, WeatherType.LightSnowBecomesSnowstormRight );
				this.DayImage1 = Game.Instance.LoadImage( "Sky/LightRain_Day", 1024, CompressionType.UsuallyCompressed, TextureWrapMode.Repeat );
				this.NightImage1 = Game.Instance.LoadImage( "Sky/GeneralNight", 1024, CompressionType.UsuallyCompressed, TextureWrapMode.Repeat );
				this.NightImage2 = Game.Instance.LoadImage( "Sky/LightRain_Night", 1024, CompressionType.UsuallyCompressed, TextureWrapMode.Repeat );
				ExtraData.SunIsDrawnAtAll = false;
				break;

			case SkyType.JunkyardGreenClouds:
				SetAllowedWeatherTypes( 1, WeatherType.LightRainBecomesRainLeft, WeatherType.LightRainBecomesRainRight );
				this.DayImage1 = Game.Instance.LoadImage( "Sky/GreenClouds_Day", 1024, CompressionType.UsuallyCompressed, TextureWrapMode.Repeat );
				this.NightImage1 = Game.Instance.LoadImage( "Sky/GeneralNight", 1024, CompressionType.UsuallyCompressed, TextureWrapMode.Repeat );
				this.NightImage2 = Game.Instance.LoadImage( "Sky/GreenClouds_Night", 1024, CompressionType.UsuallyCompressed, TextureWrapMode.Repeat );
				ExtraData.SunIsDrawnAtAll = false;
				ExtraData.MoonIsDrawnAtAll = false;
				break;

			case SkyType.LavaFlats:
				SetAllowedWeatherTypes( 1, WeatherType.SunnyBecomesFirestormLeft, WeatherType.SunnyBecomesFirestormRight );
				this.DayImage1 = Game.Instance.LoadImage( "Sky/LavaFlats_Allhours", 1024, CompressionType.UsuallyCompressed, TextureWrapMode.Repeat );
				this.NightImage1 = Game.Instance.LoadImage( "Sky/LavaFlats_Allhours", 1024, CompressionType.UsuallyCompressed, TextureWrapMode.Repeat );
				this.NightImage2 = Game.Instance.LoadImage( "Sky/LavaFlats_Allhours", 1024, CompressionType.UsuallyCompressed, TextureWrapMode.Repeat );
				// All three LavaFlats slots load the same path; DayImage1 and NightImage2 are
				// flagged to be drawn flipped vertically.
				DayImage1.ExtraData_RememberToFlipY = true;
				NightImage2.ExtraData_RememberToFlipY = true;
				ExtraData.MoonIsDrawnAtAll = false;
				ExtraData.ShaderToUseForAnimatedOverlay = ShaderType.PartialBlend;
				this.IsAlwaysBright = true;
				break;

			case SkyType.EvilOverlord:
				SetAllowedWeatherTypes( 1, WeatherType.SunnyBecomesFirestormLeft, WeatherType.SunnyBecomesFirestormRight );
				this.DayImage1 = Game.Instance.LoadImage( "Sky/EvilOverlord_AllHours", 1024, CompressionType.UsuallyCompressed, TextureWrapMode.Repeat );
				this.DayImage2 = Game.Instance.LoadImage( "Sky/EvilOverlord_AllHours2", 1024, CompressionType.UsuallyCompressed, TextureWrapMode.Repeat );
				this.NightImage1 = Game.Instance.LoadImage( "Sky/GeneralNight", 1024, CompressionType.UsuallyCompressed, TextureWrapMode.Repeat );
				this.NightImage2 = Game.Instance.LoadImage( "Sky/EvilOverlord_AllHours", 1024, CompressionType.UsuallyCompressed, TextureWrapMode.Repeat );
				ExtraData.SunIsDrawnAtAll = false;
				ExtraData.MoonIsDrawnAtAll = false;
				// EvilOverlord is the only type that scrolls vertically, at 20 units per second,
				// and it pairs this with a slower 15-unit horizontal scroll.
				this.CanUseSkyUVYSpeedNonsim = true;
				this.SkyUVYSpeedNonsim = 20;
				this.SkyUVXSpeedNonsim = 15;
				ExtraData.OscillatingOffsetYSpeed = 0.06f;
				break;

			case SkyType.AncientMossy:
				SetAllowedWeatherTypes( 1, WeatherType.SunnyBecomesRainLeft, WeatherType.SunnyBecomesRainRight );
				this.DayImage1 = Game.Instance.LoadImage( "Sky/AncientMossy_AllHours", 1024, CompressionType.UsuallyCompressed, TextureWrapMode.Repeat );
				this.NightImage1 = Game.Instance.LoadImage( "Sky/GeneralNight", 1024, CompressionType.UsuallyCompressed, TextureWrapMode.Repeat );
				this.NightImage2 = Game.Instance.LoadImage( "Sky/AncientMossy_AllHours", 1024, CompressionType.UsuallyCompressed, TextureWrapMode.Repeat );
				break;

			case SkyType.WarmAreaRainy:
				SetAllowedWeatherTypes( 1, WeatherType.LightRainBecomesRainLeft, WeatherType.LightRainBecomesRainRight );
				this.DayImage1 = Game.Instance.LoadImage( "Sky/LightRain_Day", 1024, CompressionType.UsuallyCompressed, TextureWrapMode.Repeat );
				this.NightImage1 = Game.Instance.LoadImage( "Sky/GeneralNight", 1024, CompressionType.UsuallyCompressed, TextureWrapMode.Repeat );
				this.NightImage2 = Game.Instance.LoadImage( "Sky/LightRain_Night", 1024, CompressionType.UsuallyCompressed, TextureWrapMode.Repeat );
				ExtraData.SunIsDrawnAtAll = false;
				ExtraData.MoonIsDrawnAtAll = false;
				break;

			case SkyType.DesertBurning:
				SetAllowedWeatherTypes( 1, WeatherType.SunnyBecomesSandstormLeft, WeatherType.SunnyBecomesSandstormRight );
				this.DayImage1 = Game.Instance.LoadImage( "Sky/DesertBurning_Day", 1024, CompressionType.UsuallyCompressed, TextureWrapMode.Repeat );
				this.NightImage1 = Game.Instance.LoadImage( "Sky/GeneralNight", 1024, CompressionType.UsuallyCompressed, TextureWrapMode.Repeat );
				this.NightImage2 = Game.Instance.LoadImage( "Sky/DesertBurning_Night2", 1024, CompressionType.UsuallyCompressed, TextureWrapMode.Repeat );
				break;

			case SkyType.BlackRain:
				SetAllowedWeatherTypes( 1, WeatherType.LightBlackRainBecomesBlackRainLeft, WeatherType.LightBlackRainBecomesBlackRainRight );
				this.DayImage1 = Game.Instance.LoadImage( "Sky/BlackRain_Allhours", 1024, CompressionType.UsuallyCompressed, TextureWrapMode.Repeat );
				this.NightImage1 = Game.Instance.LoadImage( "Sky/BlackRain_Allhours", 1024, CompressionType.UsuallyCompressed, TextureWrapMode.Repeat );
				this.NightImage2 = Game.Instance.LoadImage( "Sky/BlackRain_Allhours", 1024, CompressionType.UsuallyCompressed, TextureWrapMode.Repeat );
				ExtraData.SunIsDrawnAtAll = false;
				ExtraData.MoonIsDrawnAtAll = false;
				this.SkyUVXSpeedNonsim = 120;
				ExtraData.MaxOscillatingOffsetY = 120;
				ExtraData.OscillatingOffsetYSpeed = 0.3f;
				// BlackRain has the fastest horizontal scroll and a 120-pixel sway at speed 0.3,
				// with its second layer drawn additively.
				ExtraData.ShaderToUseForAnimatedOverlay = ShaderType.Additive;
				break;
		}


		//We don't usually animate a non-animated draw
		this.NightImage1.ExtraData_ValidForUVAnimation = false;

		// Every configured type's NightImage1 has just been flagged as not animated, so at night
		// layer 1 gets no sway and no shared scroll. A type that set no second day image reuses
		// its first one.
		if ( this.DayImage2 == null )
			this.DayImage2 = this.DayImage1;

		// A missing NightImage2 or an empty weather list is only reported to the developer;
		// construction still completes.
		if ( this.NightImage2 == null )
			ZenmevelDebugging.TellTheDeveloper( "No NightImage2 defined for " + this.Type + "!" );

		if ( this.AllowedWeatherTypes.Count == 0 )
			ZenmevelDebugging.TellTheDeveloper( "No sky types allowed for " + this.Type + "!" );
	}

	/// <summary>
	/// Asks each assigned image, plus the shared windstorm overlay, to load if it still needs to.
	/// UnloadAllImages releases this type's four slots but leaves the shared overlay loaded.
	/// </summary>
	public void PreloadAllImages()
	{
		if ( DayImage1 != null )
			DayImage1.CheckIfNeedsToLoad();
		if ( DayImage2 != null )
			DayImage2.CheckIfNeedsToLoad();
		if ( NightImage1 != null )
			NightImage1.CheckIfNeedsToLoad();
		if ( NightImage2 != null )
			NightImage2.CheckIfNeedsToLoad();
		WindstormOverlayImage.CheckIfNeedsToLoad();
	}
	public void UnloadAllImages()
	{
		if ( DayImage1 != null )
			DayImage1.UnloadTexture();
		if ( DayImage2 != null )
			DayImage2.UnloadTexture();
		if ( NightImage1 != null )
			NightImage1.UnloadTexture();
		if ( NightImage2 != null )
			NightImage2.UnloadTexture();
	}

	private static bool HasInitialized = false;
	/// <summary>
	/// Indexed by (int)SkyType and sized to Length, so every enum value below Length has a slot,
	/// None included.
	/// </summary>
	public static SkyTypeData[] Lookup = new SkyTypeData[(int)SkyType.Length];
	/// <summary>
	/// Runs once; later calls return at once. It builds an instance for each value from None up to
	/// Length - 1, which loads the images each type uses.
	/// </summary>
	public static void Initialize()
	{
		if ( HasInitialized )
			return;

		HasInitialized = true;

		for ( SkyType s = SkyType.None; s < SkyType.Length; s++ )
		{
			Lookup[(int)s] = new SkyTypeData( s );
		}
	}
	/// <summary>
	/// Adds each given weather type NumberToAdd times in argument order; for example (2, A, B)
	/// yields A, A, B, B, and a NumberToAdd of 0 adds nothing.
	/// </summary>
	private void SetAllowedWeatherTypes( int NumberToAdd, params WeatherType[] WeatherTypes )
	{
		for ( int i = 0; i < WeatherTypes.Length; i++ )
		{
			for ( int j = 0; j < NumberToAdd; j++ )
			{
				this.AllowedWeatherTypes.Add( WeatherTypes[i] );
			}
		}
	}


	/// <summary>
	/// Render inputs stored by SetRenderVariables and read by Render. They are shared by all
	/// instances, so Render draws with whatever the most recent SetRenderVariables call stored.
	/// </summary>
	private static bool m_WeatherBlowingToLeft = false;
	private static int m_RegionID = 0;
	private static int m_DistanceFromViewportLeftToChunkLeft = 0;
	private static int m_DistanceFromViewportTopToChunkTop = 0;
	private static int m_ChunkWidthInPixels = 0;
	private static int m_ChunkHeightInPixels = 0;
	private static float m_TimeOfDay = 0;
	private static int m_CurrentSeason = 0;

	/// <summary>
	/// Advances animation for the sky last rendered. It does nothing before anything has been drawn
	/// or after a fade has reached alpha 0. It also skips while assets must load before drawing or
	/// a cross-chunk exit effect is running.
	/// </summary>
	public static void UpdateNonSim( Chunk ForChunk )
	{
		if ( lastRenderedImage1 == null || alphaOfLastRenderedImage <= 0f )
			return;

		//Skip the update, for a bit
		if ( Game.Instance.WaitUntilAllAssetsAreLoadedBeforeTryingToDraw ||
			 Game.Instance.IsCrossChunkEffectExit )
			return;

		// The previous images fade at 1 alpha per second of game time; RenderStaticSky puts the
		// alpha back to 1 whenever it adopts the images it is drawing.
		alphaOfLastRenderedImage -= Game.Instance.GameDeltaTime;

		//Check for wind storm effect
		float WindStormValue = 0;
		// Wind only counts on a non-server instance, outside the game start screen, when the local
		// player's controlled entity is inside ForChunk.
		if ( ForChunk != null && skyTypeOfCurrentRenderedImage != null )
			if ( Game.Instance.ProcessMode != ProcessMode.MultiplayerServer )
				if ( Game.Instance.RunStatus != RunStatus.GameStart )
					if ( Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity != null )
						if ( Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk == ForChunk )
							WindStormValue = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.GetIntensityOfWindstormForMe();

		//Handle constant motion on sky backdrops, enabling for individual images as needed
		float UVMovement = skyTypeOfCurrentRenderedImage.SkyUVXSpeedNonsim;
		// During a storm the speed becomes speed × 1.5 × intensity: at the default 40, intensity 1
		// gives 60 and intensity 0.5 gives 30. A region blowing left then reverses the direction.
		if ( WindStormValue > 0 )
			UVMovement *= 1.5f * WindStormValue;
		if ( ForChunk != null && ForChunk.Region.WeatherTypeData != null && ForChunk.Region.WeatherTypeData.IsBlowingToLeft )
			UVMovement = -UVMovement;
		CurrentSkyUVXNonsim += UVMovement * Game.Instance.GameDeltaTime;
		// Wraps the offset into 0..1024: 1020 plus a step of 10 becomes 6, and -5 becomes 1019.
		// The loops also handle steps larger than 1024.
		while ( CurrentSkyUVXNonsim < 0f )
			CurrentSkyUVXNonsim += 1024f;
		while ( CurrentSkyUVXNonsim > 1024f )
			CurrentSkyUVXNonsim -= 1024f;


		//Y Movements are much less common
		if ( skyTypeOfCurrentRenderedImage.CanUseSkyUVYSpeedNonsim )
		{
			UVMovement = skyTypeOfCurrentRenderedImage.SkyUVYSpeedNonsim;
			if ( WindStormValue > 0 )
				UVMovement *= 1.5f * WindStormValue;
			if ( ForChunk != null && ForChunk.Region.WeatherTypeData != null && ForChunk.Region.WeatherTypeData.IsBlowingToLeft )
				UVMovement = -UVMovement;
			CurrentSkyUVYNonsim += UVMovement * Game.Instance.GameDeltaTime;
			while ( CurrentSkyUVYNonsim < 0f )
				CurrentSkyUVYNonsim += 1024f;
			while ( CurrentSkyUVYNonsim > 1024f )
				CurrentSkyUVYNonsim -= 1024f;
		}
		// Types without vertical scroll keep the Y offset pinned at 0, so switching away from
		// EvilOverlord snaps it back.
		if ( skyTypeOfCurrentRenderedImage != null && !skyTypeOfCurrentRenderedImage.CanUseSkyUVYSpeedNonsim )
			CurrentSkyUVYNonsim = 0;


		//Check for weather storm effect
		CurrentStormUVYNonsim += 15f * Game.Instance.GameDeltaTime;
		while ( CurrentStormUVYNonsim < 0f )
			CurrentStormUVYNonsim += 1024f;
		while ( CurrentStormUVYNonsim > 1024f )
			CurrentStormUVYNonsim -= 1024f;


		//Calculate sun/moon down at proximity to horizon, with smooth in/out
		if ( LastDesiredSunOrMoonY > LastSunOrMoonY )
		{
			// Moves 40 pixels per second toward the target and clamps so it never overshoots. With
			// a 0.1 s step, 100 heading for 102 moves to 104 and is clamped to 102.
			LastSunOrMoonY += Game.Instance.GameDeltaTime * 40f;
			if ( LastDesiredSunOrMoonY < LastSunOrMoonY )
				LastSunOrMoonY = LastDesiredSunOrMoonY;
		}
		else if ( LastDesiredSunOrMoonY < LastSunOrMoonY )
		{
			LastSunOrMoonY -= Game.Instance.GameDeltaTime * 40f;
			if ( LastDesiredSunOrMoonY > LastSunOrMoonY )
				LastSunOrMoonY = LastDesiredSunOrMoonY;
		}
	}


	/// <summary>
	/// Stores the chunk position, size, time and season for Render and makes this instance
	/// CurrentSkyTypeData. For None and Length nothing is stored, so the previous values and
	/// current sky stay in place.
	/// </summary>
	public void SetRenderVariables( bool WeatherBlowingToLeft, int RegionID, int DistanceFromViewportLeftToChunkLeft,
                                     int DistanceFromViewportTopToChunkTop, int ChunkWidthInPixels, int ChunkHeightInPixels,
                                     float TimeOfDay, int CurrentSeason )
	{
		switch ( this.Type )
		{
			case SkyType.None:
			case SkyType.Length:
				break;
			default:
				m_WeatherBlowingToLeft = WeatherBlowingToLeft;
				m_RegionID = RegionID;
				m_DistanceFromViewportLeftToChunkLeft = DistanceFromViewportLeftToChunkLeft;
				m_DistanceFromViewportTopToChunkTop = DistanceFromViewportTopToChunkTop;
				m_ChunkWidthInPixels = ChunkWidthInPixels;
				m_ChunkHeightInPixels = ChunkHeightInPixels;
				m_TimeOfDay = TimeOfDay;
				m_CurrentSeason = CurrentSeason;
				CurrentSkyTypeData = this;
				break;
		}
	}

	public static SkyTypeData CurrentSkyTypeData = null;
	/// <summary>
	/// Call after SetRenderVariables; this instance's images are drawn using the shared values
	/// stored there.
	/// </summary>
	public void Render( UnityRenderer R )
	{
		RenderStaticSky( R, m_DistanceFromViewportLeftToChunkLeft, m_DistanceFromViewportTopToChunkTop, m_ChunkWidthInPixels,
									m_ChunkHeightInPixels, m_TimeOfDay, m_CurrentSeason );
	}

	/// <summary>
	/// Hours on a 24-hour clock. Season 1 is summer, 2 fall and 3 spring; any other value, 0
	/// included, gets the winter hours. Together the four functions give, for example, summer
	/// sunrise 6–7 and sunset 20–21, and winter 7–8 and 17–18.
	/// </summary>
	public static float SunriseStart( int CurrentSeason )
	{
		switch ( CurrentSeason )
		{
			case 1: ///Summer
				return 6f;
			case 2: //Fall
				return 5.5f;
			case 3: //Spring
				return 6f;
			default: //Winter
				return 7f;
		}
	}

	public static float SunriseEnd( int CurrentSeason )
	{
		switch ( CurrentSeason )
		{
			case 1: ///Summer
				return 7f;
			case 2: //Fall
				return 6f;
			case 3: //Spring
				return 7f;
			default: //Winter
				return 8f;
		}
	}

	public static float SunsetStart( int CurrentSeason )
	{
		switch ( CurrentSeason )
		{
			case 1: ///Summer
				return 20f;
			case 2: //Fall
				return 20.5f;
			case 3: //Spring
				return 19f;
			default: //Winter
				return 17f;
		}
	}

	public static float SunsetEnd( int CurrentSeason )
	{
		switch ( CurrentSeason )
		{
			case 1: ///Summer
				return 21f;
			case 2: //Fall
				return 22f;
			case 3: //Spring
				return 20f;
			default: //Winter
				return 18f;
		}
	}

	/// <summary>
	/// Chooses day or night images and waits until both textures exist. It then draws layer 1, the
	/// first sun/moon pass, layer 2 and the second pass. After that it fades the previous images
	/// out over them and adds the windstorm overlay on top.
	/// </summary>
	private void RenderStaticSky( UnityRenderer R, int DistanceFromViewportLeftToChunkLeft, int DistanceFromViewportTopToChunkTop,
																	 int ChunkWidthInPixels, int ChunkHeightInPixels,
																	 float TimeOfDay, int CurrentSeason )
	{
		//Never bother drawing these if a loading screen is partially up
		if ( LoadingWindow.Instance.ShouldBeDrawnNextGUIFrame )
			return;

		skyTypeOfCurrentRenderedImage = this;

		GameImage theImage1 = this.DayImage1;
		GameImage theImage2 = this.DayImage2;

		//Between these two will be the night time.
		if ( ( TimeOfDay >= SunriseStart( CurrentSeason ) && TimeOfDay <= SunriseEnd( CurrentSeason ) ) ||
			 ( TimeOfDay >= SunsetStart( CurrentSeason ) && TimeOfDay <= SunsetEnd( CurrentSeason ) ) )
		{
			// Day images are used only strictly between SunriseEnd and SunsetStart. The sunrise
			// and sunset windows and the hours outside them all use the night pair. In summer only
			// 7 < hour < 20 is day, so 7, 6.5 and 20.5 are all night.
			theImage1 = this.NightImage1;
			theImage2 = this.NightImage2;
		}
		else if ( TimeOfDay < SunriseEnd( CurrentSeason ) || TimeOfDay > SunsetStart( CurrentSeason ) )
		{
			theImage1 = this.NightImage1;
			theImage2 = this.NightImage2;
		}

		//Wait on setting sky type until the images are ready.
		if ( theImage1.Texture == null || theImage2.Texture == null )
		{
			// Missing textures skip the whole draw this frame, after queueing each image that is
			// not already loading. skyTypeOfCurrentRenderedImage is already set, so scrolling
			// already follows this type's speeds.
			if ( !theImage1.IsCurrentlyLoading )
				theImage1.QueueForLoading();
			if ( !theImage2.IsCurrentlyLoading )
				theImage2.QueueForLoading();
			return;
		}

		//Artificially move everything down to allow some extra room for up/down moving
		DistanceFromViewportTopToChunkTop -= 128;
		ChunkHeightInPixels -= 128;

		// these background images are now 12 chunks wide instead of the standard 10
		int DistanceFromViewportLeftToChunkLeft_NotAsShitty = DistanceFromViewportLeftToChunkLeft / 12;

		// The horizontal base offset is the viewport distance divided by 12 in integer division,
		// so 2400 becomes 200 and 11 becomes 0. An alpha of 2 is at least 1, so the current images
		// keep their untouched tint.
		DrawSkyBackdropImage1( R, theImage1, DistanceFromViewportLeftToChunkLeft_NotAsShitty, this.ExtraData, 2f );
		DrawSunOrMoon( R, TimeOfDay, CurrentSeason, ChunkWidthInPixels, this.ExtraData, true, 2f );
		DrawSkyBackdropImage2( R, theImage2, DistanceFromViewportLeftToChunkLeft_NotAsShitty, this.ExtraData, 2f );
		DrawSunOrMoon( R, TimeOfDay, CurrentSeason, ChunkWidthInPixels, this.ExtraData, false, 2f );

		//Fade During Transition Images
		if ( lastRenderedImage1 != null &&
			 ( lastRenderedImage1 != theImage1 || lastRenderedImage2 != theImage2 || lastlastRenderedImageExtraData != this.ExtraData ) &&
			 alphaOfLastRenderedImage > 0 )
		{
			//Fix for the web fading too late after Nimpy returns
			if ( Game.Instance.QueuedCrossChunkEffects.Count > 0 )
				alphaOfLastRenderedImage = 0;
			else
			{
				// The previous images are drawn after the current ones with the decaying alpha. A
				// queued cross-chunk effect instead sets alpha to 0, so the next frame adopts the
				// new images at once.
				DrawSkyBackdropImage1( R, lastRenderedImage1, DistanceFromViewportLeftToChunkLeft_NotAsShitty, lastlastRenderedImageExtraData, alphaOfLastRenderedImage );
				DrawSunOrMoon( R, TimeOfDay, CurrentSeason, ChunkWidthInPixels, this.ExtraData, true, alphaOfLastRenderedImage );
				DrawSkyBackdropImage2( R, lastRenderedImage2, DistanceFromViewportLeftToChunkLeft_NotAsShitty, lastlastRenderedImageExtraData, alphaOfLastRenderedImage );
				DrawSunOrMoon( R, TimeOfDay, CurrentSeason, ChunkWidthInPixels, this.ExtraData, false, alphaOfLastRenderedImage );
			}
		}
		else //only do this if we aren't fading
		{
			// Reached when nothing is fading. The images just drawn become the fade source for the
			// next change, and alpha returns to 1. A change is any difference in either image or
			// in the settings object.
			lastRenderedImage1 = theImage1;
			lastRenderedImage2 = theImage2;
			lastlastRenderedImageExtraData = this.ExtraData;
			alphaOfLastRenderedImage = 1f;
			skyTypeOfLastRenderedImage = this;
		}

		//Extra layer explicitly for the wind storm effect
		float WindStormValue = 0;
		// Unlike UpdateNonSim, this only needs the controlled entity to be in some chunk. The
		// intensity is passed as the overlay's alpha, so values of 1 or more leave its tint
		// untouched.
		if ( Game.Instance.ProcessMode != ProcessMode.MultiplayerServer )
			if ( Game.Instance.RunStatus != RunStatus.GameStart )
				if ( Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity != null )
					if ( Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk != null )
						WindStormValue = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.GetIntensityOfWindstormForMe();
		if ( WindStormValue > 0 )
		{
			DrawSkyBackdropImage1( R, SkyTypeData.WindstormOverlayImage, DistanceFromViewportLeftToChunkLeft_NotAsShitty, this.ExtraData, WindStormValue );
			DrawSkyBackdropImage2( R, SkyTypeData.WindstormOverlayImage, DistanceFromViewportLeftToChunkLeft_NotAsShitty, this.ExtraData, WindStormValue );
		}
	}

	/// <summary>
	/// The moon is chosen before SunriseStart or after SunsetEnd, so the sun shows through both
	/// twilight windows. A body is skipped if it is disabled for this type or assigned to the other
	/// pass, and nothing is drawn on the game start screen.
	/// </summary>
	static void DrawSunOrMoon( UnityRenderer R, float TimeOfDay, int CurrentSeason, int ChunkWidthInPixels, SkyTypeData.SkyTypeExtraData ExtraData, bool IsFirstDraw, float AlphaToUse )
	{
		if ( Game.Instance.RunStatus == RunStatus.GameStart )
			return;

		bool IsDrawingMoon = ( TimeOfDay < SunriseStart( CurrentSeason ) || TimeOfDay > SunsetEnd( CurrentSeason ) );
		if ( IsDrawingMoon )
		{
			if ( !ExtraData.MoonIsDrawnAtAll )
				return;
			if ( ExtraData.MoonIsDrawnOnFirstDraw != IsFirstDraw )
				return;
		}
		else
		{
			if ( !ExtraData.SunIsDrawnAtAll )
				return;
			if ( ExtraData.SunIsDrawnOnFirstDraw != IsFirstDraw )
				return;
		}

		Color TintColor = ColorMath.White;
		if ( AlphaToUse < 1f )
			TintColor = ColorMath.FromAlphaAndColor( TintColor, AlphaToUse, true );

		// The sun's scale pulses between 0.97 and 1.03 with NonSimTime; both bodies are positioned
		// by their centre in screen space.
		int XToUse = GetScreenXForSunOrMoon( ChunkWidthInPixels );
		int YToUse = GetScreenYForSunOrMoon( TimeOfDay, CurrentSeason, IsDrawingMoon );

		if ( IsDrawingMoon )
			R.DrawImage( imgMoon, XToUse, YToUse, ColorMath.White, ShaderType.NormalImmuneToDiffuseOffsets, 0f, 0f,
							  DrawFrom.CenterScreen, DrawLayer.SkyboxUnsorted );
		else
			R.DrawImageScaled( imgSun, XToUse, YToUse, ColorMath.White, ShaderType.NormalImmuneToDiffuseOffsets, 0f, 0f,
							  1f + Mathf.Sin( Game.Instance.NonSimTime * 4f ) * 0.03f, 
							  DrawFrom.CenterScreen, DrawLayer.SkyboxUnsorted );
	}

	/// <summary>
	/// Draws the first layer across the full width, tiled horizontally. An animated image sways by
	/// minus MaxOscillatingOffsetY times the sine of NonSimTime × speed, and its UV also takes the
	/// shared scroll. A non-animated image only gets the -uvXBase offset. On the game start screen
	/// it goes to the UI overlay layer.
	/// </summary>
	static void DrawSkyBackdropImage1( UnityRenderer R, GameImage Image, float uvXBase, SkyTypeData.SkyTypeExtraData ExtraData, float AlphaToUse )
	{
		Color TintColor = ColorMath.White;
		if ( AlphaToUse < 1f )
			TintColor = ColorMath.FromAlphaAndColor( TintColor, AlphaToUse, true );

		int HeightToDraw;
		int YPositionToAvoid1PixelGaps = CalculateYOffsetOfImage( Image.ExtraData_ValidForUVAnimation, ExtraData, out HeightToDraw );

		R.DrawImage( Image, 0, YPositionToAvoid1PixelGaps - Mathf.RoundToInt( Image.ExtraData_ValidForUVAnimation ? ( ExtraData.MaxOscillatingOffsetY * Mathf.Sin( Game.Instance.NonSimTime * ExtraData.OscillatingOffsetYSpeed ) ) : 0f ),
			TintColor, ShaderType.NormalImmuneToDiffuseOffsets, 0f, 0f, false, Image.ExtraData_RememberToFlipY,
			-uvXBase - ( Image.ExtraData_ValidForUVAnimation ? SkyTypeData.CurrentSkyUVXNonsim : 0f ), Image.ExtraData_ValidForUVAnimation ? -SkyTypeData.CurrentSkyUVYNonsim : 0,
			Game.Instance.ActualWidth, HeightToDraw, false, UVUseType.ExtendedTiled, DrawFrom.UpperLeftScreen, AnchorLocation.Center,
			ZenmevelPoint.ZeroZeroPoint, null, TileType.X, FadeType.None,
			( Game.Instance.RunStatus == RunStatus.GameStart ) ? DrawLayer.UIOverlay : DrawLayer.SkyboxUnsorted );
	}

	/// <summary>
	/// Draws the second layer with the type's overlay tint and shader. Its sway adds the same sine,
	/// so it moves opposite to layer 1. It applies the shared X and Y scroll whether or not the
	/// image is animated, and its base offset is +uvXBase rather than -uvXBase.
	/// </summary>
	static void DrawSkyBackdropImage2( UnityRenderer R, GameImage Image, float uvXBase, SkyTypeData.SkyTypeExtraData ExtraData, float AlphaToUse )
	{
		Color TintColor = ExtraData.ColorToUseForAnimatedOverlay;
		if ( AlphaToUse < 1f )
			TintColor = ColorMath.FromAlphaAndColor( TintColor, AlphaToUse, true );

		int HeightToDraw;
		int YPositionToAvoid1PixelGaps = CalculateYOffsetOfImage( Image.ExtraData_ValidForUVAnimation, ExtraData, out HeightToDraw );

		R.DrawImage( Image, 0, YPositionToAvoid1PixelGaps + Mathf.RoundToInt( Image.ExtraData_ValidForUVAnimation ? ( ExtraData.MaxOscillatingOffsetY * Mathf.Sin( Game.Instance.NonSimTime * ExtraData.OscillatingOffsetYSpeed ) ) : 0f ),
			TintColor, ExtraData.ShaderToUseForAnimatedOverlay, 0f, 0f, true, Image.ExtraData_RememberToFlipY,
			uvXBase - SkyTypeData.CurrentSkyUVXNonsim, SkyTypeData.CurrentSkyUVYNonsim, Game.Instance.ActualWidth, HeightToDraw, false, UVUseType.ExtendedTiled,
			DrawFrom.UpperLeftScreen, AnchorLocation.Center, ZenmevelPoint.ZeroZeroPoint, null, TileType.X, FadeType.None,
			( Game.Instance.RunStatus == RunStatus.GameStart ) ? DrawLayer.UIOverlay : DrawLayer.SkyboxUnsorted );
	}

	/// <summary>
	/// Returns the top Y and sets the height so the layer runs from above the screen to at least 10
	/// pixels past its bottom, with room for the sway. For ActualHeight 1080 and amplitude 60 on an
	/// animated image: height 1210, top 1080 - 1210 - 60 = -190, final height 1400, bottom edge
	/// 1210. A 720-high screen with a non-animated image is raised to 1024, giving top -304 and
	/// height 1328.
	/// </summary>
	static int CalculateYOffsetOfImage( bool IsValidForUVAnimation, SkyTypeData.SkyTypeExtraData ExtraData, out int HeightToDraw )
	{
		HeightToDraw = Game.Instance.ActualHeight + 10 + ( IsValidForUVAnimation ? ( ExtraData.MaxOscillatingOffsetY + ExtraData.MaxOscillatingOffsetY ) : 0 );
		if ( HeightToDraw < 1024 )
			HeightToDraw = 1024;
		int YPositionToAvoid1PixelGaps = Game.Instance.ActualHeight - HeightToDraw - ( IsValidForUVAnimation ? ExtraData.MaxOscillatingOffsetY : 0 );
		HeightToDraw -= YPositionToAvoid1PixelGaps;

		return YPositionToAvoid1PixelGaps;
	}

	/// <summary>
	/// Places the body from how far the viewport has scrolled across the chunk, flipped so it
	/// drifts the opposite way. For example: chunk 5000, viewport 1920 at X 1232, ActualWidth 1920.
	/// Leeway is 3080, ratio 0.4, scaled by 5000/10000 to 0.2, flipped to 0.8, giving 2070 × 0.8 =
	/// 1656. Chunks no wider than the viewport start from 0.5, and narrow chunks are pushed toward
	/// the right-hand clamp.
	/// </summary>
	public static int GetScreenXForSunOrMoon( int ChunkWidthInPixels )
	{
		int xToUse = 0;
		int distanceToHorizontalLeeway = ChunkWidthInPixels - Game.Instance.ViewportWidth;
		// 0 to 1, where 0.5 is center
		float parallaxOffset = 0.5f;
		if ( distanceToHorizontalLeeway > 0 )
			parallaxOffset = (float)Game.Instance.ViewportX / (float)distanceToHorizontalLeeway;

		// Cap parallax offset between 0 and 1
		if ( parallaxOffset > 1 )
			parallaxOffset = 1;
		if ( parallaxOffset < 0 )
			parallaxOffset = 0;

		// Fade our sun/moon's parallax offset to 0.5 if chunk isn't wide enough
		if ( ChunkWidthInPixels < 10000 )
			parallaxOffset *= (float)ChunkWidthInPixels / 10000.0f;

		// Flip our parallax intensity
		parallaxOffset = 1f - parallaxOffset;

		xToUse = Mathf.RoundToInt( ( Game.Instance.ActualWidth + 150 ) * parallaxOffset );

		// Clamped to 64 pixels from each viewport edge. The lower clamp runs first, so on a
		// viewport narrower than 128 the upper clamp decides.
		if ( xToUse < 64 )
			xToUse = 64;

		if ( xToUse > Game.Instance.ViewportWidth - 64 )
			xToUse = Game.Instance.ViewportWidth - 64;

		return xToUse;
	}

	/// <summary>
	/// Maps the hour to a 0–1 progress. The moon climbs linearly from SunsetEnd to the next day's
	/// SunriseStart. The sun climbs to 1 at the midpoint of SunriseStart–SunsetEnd and falls back
	/// to 0. Winter moon at hour 2: 2 + 24 = 26, then (26 - 18) / 13 ≈ 0.62. Summer sun at 10:
	/// midpoint 13.5, then 4 / 7.5 ≈ 0.53.
	/// </summary>
	public static int GetScreenYForSunOrMoon( float TimeOfDay, int CurrentSeason, bool IsDrawingMoon )
	{
		//trigonometry would be better, but this works too :)
		float progressThroughCycle = 0;
		if ( IsDrawingMoon )
		{
			float start = SkyTypeData.SunsetEnd( CurrentSeason );
			float end = 24 + SkyTypeData.SunriseStart( CurrentSeason );
			if ( TimeOfDay < start )
				TimeOfDay += 24;
			progressThroughCycle = ( TimeOfDay - start ) / ( end - start );
		}
		else
		{
			float start = SkyTypeData.SunriseStart( CurrentSeason );
			float end = SkyTypeData.SunsetEnd( CurrentSeason );
			float midpoint = start + ( ( end - start ) / 2f );
			if ( TimeOfDay < midpoint )
				progressThroughCycle = ( TimeOfDay - start ) / ( midpoint - start );
			else
				progressThroughCycle = 1 - ( ( TimeOfDay - midpoint ) / ( end - midpoint ) );
		}

		int yToUse = Game.Instance.ActualHeight;
		if ( !Game.Instance.GameSettings.DisableParallaxBackgrounds )
			yToUse -= 300;

		// The target runs from yToUse + 128 at progress 0 to -128 at progress 1. With ActualHeight
		// 1080 and parallax backgrounds on, yToUse is 780, so the range is 908 to -128 and
		// progress 0.5 gives 908 - 518 = 390.
		LastDesiredSunOrMoonY = yToUse + 128 - Mathf.RoundToInt( ( yToUse + 256 ) * progressThroughCycle );

		//done now for death screen etc
		if ( Game.Instance.QueuedCrossChunkEffects.Count > 0 && Game.Instance.RunStatus != RunStatus.GameStart )
			LastSunOrMoonY = LastDesiredSunOrMoonY;

		// Returns the eased height, not the target. UpdateNonSim closes the gap later, except when
		// a cross-chunk effect is queued outside the start screen, where the height has just
		// jumped to the target.
		return Mathf.RoundToInt( LastSunOrMoonY );
	}


}

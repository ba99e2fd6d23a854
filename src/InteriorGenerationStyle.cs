/*
 * Lists the generation styles for map areas as ints with explicit values that run 0 through 105
 * without gaps, so Length, declared last with no number, comes to 106. The Exterior, Underground
 * and Interior prefixes do not follow number ranges, so a style's category cannot be read from a
 * numeric range check.
 */
using UnityEngine;

/// <summary>
/// A new style goes just before Length with the next number, 106, so Length keeps counting every
/// value including None.
/// </summary>
public enum InteriorGenerationStyle : int {
  None=0,//This is invalid because it is used as a pre-success-determination value to test for invalid generates
  ExteriorIceAgePlains=1,
  ExteriorIceAgeForest=2,
  ExteriorThawingPlains=3,
  ExteriorThawingForest=4,
  ExteriorDeciduousForest=5,
  ExteriorEvergreenForest=6,
  ExteriorSwamp=7,
  ExteriorLavaFlats=8,
  ExteriorFutureJunkyard=9,
  ExteriorOceanShallows=10,
  ExteriorGrasslands=11,
  ExteriorGrasslandGroves=12,
  ExteriorAbandonedTown=13,
  ExteriorDesert=14,
  ExteriorCraggyHighlands=15,
  //MINES
  UndergroundCavernBasicHorizontal=16,
  //INTERIORS
  InteriorShortSmall=17,
  /// <summary>
  /// Exterior values resume here at 18, straight after InteriorShortSmall=17, so exterior and
  /// interior styles interleave by number.
  /// </summary>
  ExteriorTesting=18,
  ExteriorGrasslandCavern=19,
  ExteriorGrasslandShacks=20,
  ExteriorGrasslandFarmland=21,
  /// <summary>
  /// Several styles share each line here, but each still carries its own explicit number,
  /// continuing in order up to 58.
  /// </summary>
  ExteriorGrasslandHomes=22, ExteriorGrasslandChateauOrCityHall=23, ExteriorIceAgeCavern=24,
  ExteriorIceAgeBuildings=25, ExteriorIceAgeEvilOutpost=26, ExteriorThawingCavern=27,
  ExteriorThawingTowers=28, ExteriorFutureJunkyardCavern=29, ExteriorFutureJunkyardShacks=30,
  ExteriorFutureJunkyardSkelebotTowers=31, ExteriorAbandonedTownWarehouses=32, ExteriorAbandonedTownHomes=33,
  ExteriorAbandonedTownCityBlock=34, ExteriorLavaFlatsCavern=35, ExteriorLavaFlatsTowers=36,
  ExteriorLavaFlatsEvilOutpost=37, ExteriorDesertCavern=38, ExteriorDesertBuildings=39,
  ExteriorDesertPyramid=40, ExteriorDesertEvilOutpost=41, ExteriorDeciduousForestCavern=42,
  ExteriorDeciduousForestTown=43, ExteriorEvergreenForestCavern=44, ExteriorEvergreenForestTown=45,
  ExteriorCraggyHighlandsCavern=46, ExteriorSwampCavern=47, ExteriorSwampHovels=48,
  ExteriorSwampPagodas=49, ExteriorTheDeepTown=50, ExteriorTheDeepCavern=51, ExteriorTheDeepEvilOutpost=52,
  ExteriorOceanShallowsBuildings=53, ExteriorEvilOverlordsKeep=54, ExteriorLevelUpTower=55, ExteriorSkelebotResearchFacility=56,
  ExteriorStratosphericCitadel=57,
  /// <summary>
  /// This is the last value of the main exterior run; further Exterior styles appear later at 84,
  /// 97, 98 and 104.
  /// </summary>
  ExteriorDesertBuildingsWithSalvageYard=58,

  /// <summary>
  /// Underground caverns continue at 59 through 61, apart from UndergroundCavernBasicHorizontal=16
  /// near the top.
  /// </summary>
  UndergroundCavernBasicVertical=59,
  UndergroundCavernMajorReward=60,
  UndergroundCavernBossRoom=61,

  InteriorHorizontalCrazyDangerous=62,
  InteriorBossRoom=63,
  InteriorMajorReward=64,
  InteriorTallBasic=65,
  InteriorShortNormal=66,
  InteriorFreefall=67,
  InteriorUnexpectedMeetingWithNPC=68,
  InteriorBasicVertical=69,
  InteriorEvilOverlordKeepHorizontal1=70,
  InteriorEvilOverlordKeepGameStart=71,
  InteriorFreefallOpenAir=72,
  InteriorFirstOpenAirFreefall=73,
  InteriorEvilOverlordKeepInsurrectionRoom=74,

  /// <summary>
  /// UndergroundNomadBurrowHorizontal=75 sits between interior values 74 and 76, so underground
  /// styles are not contiguous either.
  /// </summary>
  UndergroundNomadBurrowHorizontal=75,

  InteriorEvilOverlordKeepAtrium=76, InteriorEvilOverlordKeepArmory=77,
  
InteriorHorizontalCrazyDangerousTiny=78
  
  ,InteriorTotemBarricade1=79,InteriorTotemBarricade2=80,InteriorTotemBarricade3=81,
  InteriorTotemBarricade4=82
  ,InteriorEvilOverlordKeepHorizontal2=83,ExteriorEvilOverlordKeepHorizontal3=84,
  InteriorEvilOverlordKeepHorizontal4=85,InteriorEvilOverlordKeepHorizontal5=86
  ,InteriorWaterTrapsSmall=87,InteriorWaterTrapsMedium=88,InteriorWaterTrapsLarge=89

  ,InteriorEvilOverlordKeepOblivionCrystalRoom=90

  ,InteriorHorizontalSwitchRoomRequiresTripleJumpA=91,InteriorHorizontalSwitchRoomRequiresTripleJumpB=92,InteriorHorizontalSwitchRoomRequiresTripleJumpC=93
  ,InteriorEvilOverlordFinalFight1=94,InteriorEvilOverlordFinalFight2=95
  ,InteriorEvilOverlordFinalFight3=96

  ,ExteriorFlatCourtyard=97
  ,ExteriorWateryCourtyard=98

  ,InteriorTripleMajorReward=99,InteriorBasicVerticalWithManyTreasures=100,InteriorEvilOverlordKeepFirstCratesRoom=101
  ,InteriorTreasureChestRoom=102,InteriorTesting=103
  ,ExteriorOceanShallowsShips=104,InteriorHorizontalCrazyDangerousHuge=105
  ,Length


}

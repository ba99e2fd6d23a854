/*
 * Names each building kind as an int with explicit values that run 0 through 36 without gaps. None
 * is kept as the not-yet-decided value, so every real building in the list is 1 or more.
 */
using UnityEngine;

public enum GeneralBuildingType : int {
  None=0, //This is invalid because it is used as a pre-success-determination value to test for invalid generates
  Wilderness=1,
  Cavern=2,
  Clinic=3,
  Factory=4,
  Farm=5,
  LargeHousing=6,
  SmallHousing=7,
  HousingThatCannotBeRebuilt=8,
  SalvageYard=9,
  EvilOutpost=10,
  Rubble=11,
  AncientDesertAmplifierTower=12,
  ColdDispersalTransmissionTower=13,
  HeatDispersalTransmissionTower=14,
  IvoryTower=15,
  RoboticResearchFacility=16,
  StratosphericCitadel=17,
  EvilOverlordsKeep=18,
  LevelUpTower=19,
  BuildingsThatCanBeTurnedIntoOtherBuildings=20,
  Impasse=21,
  ThawingMilitaryIndustrialComplex=22,
  DesertPyramid=23,
  AlternateFoodProducer=24,
  GrasslandChateau=25,
  GrasslandCityHall=26,
  JunkyardShacks=27,
  AbandonedTownWarehouses=28,
  SwampCastle=29,
  WarpPoint=30,
  Fortifications=31,
  MagicFocalTower=32,
  SwampBelltower=33,
  AbandonedTownWatchtower=34,
  TheDeepGate=35,
  RubbleImpasse=36,
  /// <summary>
  /// Length follows RubbleImpasse=36, so it comes to 37, the count of values 0 through 36 including
  /// None.
  /// </summary>
  Length,
}

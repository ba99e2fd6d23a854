/*
 * Music tracks as ints listed out of numeric order; each number 0 through 35 still appears exactly
 * once.
 */
using UnityEngine;

public enum MusicType : int {
  None=0,
  TitleTheme=1,
  TitleThemeVocal=2,
  AbandonedTown=3,
  Cavern=4,
  CraggyHighlands=5,
  DeciduousForest=6,
  Desert=7,
  /// <summary>
  /// EvergreenForest jumps to 9 because 8 is DesertPyramid, declared further down.
  /// </summary>
  EvergreenForest=9,
  EvilOutpost=10,
  EvilOverlordsKeep=11,
  HenchmanElder=15,
  HenchmanFanzara=16,
  HenchmanFinalFightToDeath=17,
  HenchmanLilith=18,
  HenchmanVorgga=19,
  HenchmanWordrak=20,
  IceAge=21,
  Lava=22,
  LevelUpTower=23,
  OceanShallows=24,
  FutureJunkyard=12,
  DesertPyramid=8,
  Swamp=31,
  TheDeep=33,
  Grasslands=13,
  Thawing=32,
  GrasslandsChateauOrCityHall=14,
  OverlordFinalFightPart1And2=25,
  OverlordFinalFightPart3=26,
  ResistanceBurrow=27,
  WorldMap=34,
  SkelebotHackingEscape=28,
  SkelebotResearchFacility=29,
  StratosphericCitadel=30,
  WorshippedWasteland=35,
  /// <summary>
  /// Length follows WorldshippedWasteland=35, giving 36, which matches the 36 members counting
  /// None.
  /// </summary>
  Length
}

using UnityEngine;

/// <summary>
/// Length is 15, which counts None.
/// </summary>
public enum MonsterClass : int {
  None=0,
  SmallWalking=1,
  LargeWalking=2,
  SwimmingLarge=3,
  SwimmingSmall=4,
  SmallFlying=5,
  LargeFlying=6,
  CeilingClinger=7,
  StationaryFloor=8,//immune to physical movement forces, but not special
  StationaryFlying=9,//immune to physical movement forces, but not special
  CrazyLeaping=10,
  WallCrawler=11,
  Henchman=12, Overlord=13,
  Nest=14,
  Length

}

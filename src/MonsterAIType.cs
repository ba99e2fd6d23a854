/// <summary>
/// Monster behaviour modes numbered 1 through 20 after None=0, with no Length member. Names
/// starting with Pursuing take values 1, 7, 15, 18 and 20, so no numeric range selects them.
/// </summary>
public enum MonsterAIType : int {
  None=0,
  Pursuing=1, NonPursuing=2, UnchangingDirection=3,
  NonMovementSetting=4, UnchangingDirectionWithOnGroundNonAttacker=5,
  NPCGeneral=6, PursuingOrStationaryNonAttacker=7, LinearFlying=8,
  LinearFlyingDiving=9, PathingFlying=10,
  StaysNearCreator=11, ChangeForm=12, NPCPathingFollower=13,
  NonPursuingFiresAtSkyboundEnemiesOnly=14,
  PursuingClosestHostileOnly=15,
  PureHorizontalUnchangingDirectionFlier=16,
  PureVerticalUnchangingDirectionFlier=17,
  PursuingWithHoming=18,
  WallCrawler=19,//walk along walls
  PursuingOrStationary=20
}

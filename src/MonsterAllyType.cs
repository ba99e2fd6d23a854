/// <summary>
/// Describes how a monster allied to a player chooses targets.
/// </summary>
public enum MonsterAllyType : int {
  None=0,
  Minion=1,//pursues enemies, has a % chance to attack instead without pursuing if avail
  Summon=2,//only attacks if enemies are attacking its summoner
}

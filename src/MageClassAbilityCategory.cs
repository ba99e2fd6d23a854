/// <summary>
/// Ability categories 1 through 4, with NotSet=0 kept for an unassigned category.
/// </summary>
public enum MageClassAbilityCategory : int {
  NotSet=0, Primary=1, Secondary=2, Special=3, Ammo=4
}

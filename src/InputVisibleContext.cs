using UnityEngine;


/// <summary>
/// Length is the count of contexts, 4.
/// </summary>
public enum InputVisibleContext : int {
  UtilityAnytime=0,
  InGameGeneral=1,//d and a or left and right for weapons. etc, all ui buttons and keys in game
  InGameAbilities=2,//jump, primary, secondary, special, toggle execute and ghost mode
  CurrentlyHidden=3,
  Length
}

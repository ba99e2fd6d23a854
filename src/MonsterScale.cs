using UnityEngine;

/// <summary>
/// Each comment gives the sprite size a scale is meant for.
/// </summary>
public enum MonsterScale : int {
  None=0,
  Minor=1,//for 7x7
  Normal=2,//for 9x9
  Large=3//for 15x15 or larger

}

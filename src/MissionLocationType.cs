/*
 * Where a mission takes place; Unspecified=0 is the unset value.
 */
using UnityEngine;

public enum MissionLocationType : int {
  Unspecified=0, Surface=1, Interior=2, Underground=3
}

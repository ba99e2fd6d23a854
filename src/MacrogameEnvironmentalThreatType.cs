/*
 * Macrogame environmental threats; two real threats follow None=0, so Length is 3.
 */
using UnityEngine;

public enum MacrogameEnvironmentalThreatType : int {
  None=0,
  MeteorStorm=1,
  FreefallRockslide=2,
  Length
}

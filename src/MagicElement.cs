/*
 * Six elements numbered 1 through 6 after None=0, so Length is 7.
 */
using UnityEngine;

public enum MagicElement : int {
  None = 0,
  RedFire=1,
  GreenEarth=2,
  BlueWater=3,
  YellowAir=4,
  WhiteLight=5,
  PurpleEntropy=6,

  Length

}

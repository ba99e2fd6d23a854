/*
 * Flag bits describing why a location was found invalid; None=0 means no flag is set.
 */
using System;

[Flags]
public enum InvalidLocationTypeFlags : int {
  None=0,
  CollidedWithEntity=1,
  CollidedWithTiles=2,
  CollidedWithEdgesOfMap=2
}

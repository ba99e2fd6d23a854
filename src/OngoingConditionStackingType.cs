/*
 * Stacking rules for an ongoing condition, 0 through 3; NoStacking=0 is the default.
 */
using UnityEngine;

public enum OngoingConditionStackingType : int {
  NoStacking=0,
  ExtendDuration=1,
  CreateSeparateEffect=2,
  ReplaceOldEffect=3
}

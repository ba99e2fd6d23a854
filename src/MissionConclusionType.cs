/*
 * Ways a mission can end; Success=0, so an unset value reads as Success.
 */
using UnityEngine;

public enum MissionConclusionType : int {
  Success=0,
  Failure=1,
  Abandonment=2,
  Expiration=3
}

/*
 * Mission origins, with Invalid=0 so an unset value reads as invalid.
 */
using UnityEngine;

public enum MissionCreationType : int {
  Invalid=0,
  SecretGeneral=1,
  SecretRescue=2
}

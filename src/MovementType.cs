/*
 * Separates world-setup placement from actor movement; WorldSetup=0 is the default.
 */
using UnityEngine;

public enum MovementType : int {
  WorldSetup=0,
  ActorMovement=1
}

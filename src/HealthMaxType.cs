using UnityEngine;

/// <summary>
/// Selects how a maximum health value is computed.
/// </summary>
public enum HealthMaxType : int {
  Normal=0,//This is the only option under most circumstances
  /// <summary>
  /// Skips world-level and special multipliers, so a tooltip can show the raw maximum.
  /// </summary>
  NoBonusesOrMultipliers=1,//This means that we don't check the world level, or special multipliers from acids, etc. This is designed to allow the display of the raw maximum health for tooltips and such
  
}

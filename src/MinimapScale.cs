/*
 * Minimap sizes Off, Normal, Double and Full as 0 through 3.
 */
using System;
using UnityEngine;

public enum MinimapScale : int {
  Off=0, Normal=1, Double=2, Full=3
  
}

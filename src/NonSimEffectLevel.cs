/*
 * Four levels for non-simulated effects, 0 through 3; BetweenParallax1And2=0 is the default.
 */
using UnityEngine;

public enum NonSimEffectLevel : int
{
  BetweenParallax1And2=0, Background=1, PreCentral=2, PreForeground=3
}

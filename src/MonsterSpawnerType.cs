/*
 * Spawner kinds, standard-for-chunk or specialized-individual, after None=0 as the default.
 */
using UnityEngine;

public enum MonsterSpawnerType : int {
  None=0,
  StandardForChunk=1,
  SpecializedIndividual=2
}

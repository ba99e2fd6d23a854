/*
 * Non-playable NPC kinds 0 through 3, with None=0 as default and no Length.
 */
using UnityEngine;

public enum NonPlayableNPCType : int {
  None=0, Full=1, LocalChunkOnly=2, WordlessAlly=3
  
}

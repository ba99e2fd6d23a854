/*
 * Nine fade display kinds numbered 0 through 8, so Length is 9.
 */
using UnityEngine;


public enum NonWindowFadeDisplayType : int {
  MessageNPC=0, MessageDeadCharacter=1, 
  MessageFoundBag=2,MessageEntrance=3, DebugText=4,
  EscapeMenuPlayerStats=5,MainMenuDefaultControls=6,
  DialogueNPC=7, TextInterjection=8
  ,Length
}

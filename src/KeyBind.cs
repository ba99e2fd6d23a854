/// <summary>
/// Length is 49, and it stays correct only while values run from 0 with no gaps. New bindings go
/// before Length with the next number.
/// </summary>
public enum KeyBind : int {
  /// <summary>
  /// Zero is None, so an unset binding maps to no action.
  /// </summary>
  None=0,
  TakeScreenshot=1,
  MarkAllLocalMessagesAsNew=2,
  Debug=3,
  DebugNetwork=4,
  DebugCollision=5,
  DebugGhostInvisible=6,
  DebugBaseTileLayerInfo=7,
  DebugCTLTileLayerInfo=8,
  DebugEntityAlignmentMode=9,
  StartStopPerFrameDebugger=10,
  NextFrameInPerFrameDebugger=11,
  /// <summary>
  /// The UKB1 and UKB2 suffixes are part of the names. Refer to the members exactly as written.
  /// </summary>
  Ingame_Left_UKB2=12,
  Ingame_Right_UKB2=13,
  Ingame_Down_UKB2=14,
  Ingame_Up_UKB2=15,
  Ingame_Jump=16,
  Ingame_UsePrimaryAbility_UKB1=17,
  Ingame_UseSecondaryAbility_UKB2=18,
  Ingame_UseSpecialAbility_UKB1=19,
  Ingame_UseAmmoAbility_UKB1=20,
  Interact=21,
  Confirm=22,
  Cancel=23,
  OpenMenu=24,
  OpenChatPopup_UKB2=25,
  SwitchToGhostMode_UKB1=26,
  SwitchToNonGhostMode_UKB1=27,
  TriggerAllPointsOfInterest=28,
  DebugRecreateTestChunk=29,
  DebugReloadParticlePatterns=30,
  DebugReloadLanguageFiles=31,
  DebugShowAllRegions=32,
  DebugEscapeToWorldMap=33,
  OpenDebugMenu=34,
  Ingame_Walk=35,
  Ingame_DoLookAhead_UKB1=36,
  OpenReference_StrategicOverview=37,
  SwapLeftAndRightMouseButtons=38,
  DebugDoMemoryProfilingSample=39,
  Ingame_ShowAllRegionLevels=40,
  EnterNPCMovementMode=41,
  WorldMap_ZoomIn=42,
  WorldMap_ZoomOut=43,
  WorldMap_PanUp=44,
  WorldMap_PanDown=45,
  WorldMap_PanLeft=46,
  WorldMap_PanRight=47,
  WorldMap_CenterOnPlayer=48,
  /// <summary>
  /// Length is one past WorldMap_CenterOnPlayer=48.
  /// </summary>
  Length
}

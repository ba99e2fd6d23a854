using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The per-instance state of a player's character: where it is on the world map (the tile the
/// simulation knows and the smooth position shown), post-damage invincibility, text interjections
/// and the NPC it is talking to.
/// </summary>
public class GameEntityInstancePlayerCharacterSubData
{
    public bool IsOnWorldMap_DoNotSetDirectly;
    public ZenmevelPoint WorldMapLocationSim;
    public Vector2 WorldMapNonIsometricCoordinatesNonSim;
    public float WorldMapMovementSpeedNonSim;
    public float WorldMapMovementSpeedXMultiplierNonSim;
    public float WorldMapMovementSpeedYMultiplierNonSim;

    public float RemainingSecondsOfPostDamageInvincibility;
    public float FlashTimerOfInvincibility;
    public bool IsFlashTimerOfInvincibilityOn;
    public float AmountOfTimeSinceLastGravitationalPopup;

    public readonly List<Pair<int, DateTime>> ChunkLastVisitedTimes = new List<Pair<int, DateTime>>();
    public GameEntity CurrentlyTalkingToNPC;

    public TextInterjectionType InTextInterjection = TextInterjectionType.None;
    public readonly List<QueuedTextInterjection> QueuedTextInterjections = new List<QueuedTextInterjection>();
    public string TextInterjectionFileName = "";
    public int TextInterjectionPageNumber;
    public string TextInterjectionTargetName = "";
    public GameImage TextInterjectionTargetPortrait;

    /// <summary>
    /// Moves the character to a world-map tile; with AlsoMoveDisplayedLocation the shown position
    /// jumps there too instead of gliding.
    /// </summary>
    public void SetWorldMapLocation( ZenmevelPoint Location, bool AlsoMoveDisplayedLocation )
    {
        WorldMapLocationSim = Location;
        if ( AlsoMoveDisplayedLocation )
            WorldMapNonIsometricCoordinatesNonSim = Game.TranslateIsometricWorldMapTileCoordinatesToNonIsometricWorldMapCoordinates( Location );
    }
}

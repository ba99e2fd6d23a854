using System;
using System.Collections.Generic;

public partial class World
{
   #region Updater arguments
   /// <summary>
   /// A world may name its own updates address; empty means the one in the settings.
   /// </summary>
   public string UpdatesURL = "";
   /// <summary>
   /// Worlds are not built from a game setup, so there is none to report.
   /// </summary>
   public WorldGameSetup GameSetup = null;
   /// <summary>
   /// No mods or scenarios are loaded into a world.
   /// </summary>
   public readonly List<string> LoadedModNames = new List<string>();
   public readonly List<string> LoadedScenarioNames = new List<string>();

   /// <summary>
   /// The time actually played in this world, in ticks of 100 ns.
   /// </summary>
   public long GetWorldTimeInTicks()
   {
      return TimeSpan.FromSeconds( WorldSecondActuallyPlayed ).Ticks;
   }
   #endregion
}

/*
 * Maps each MusicType value to a list of music file paths under Configuration.CurrentDirectory,
 * built once per type. Initialize fills the static Lookup array with one instance per enum value
 * below Length, indexed by the value's int. Named cases list fixed files, and two or more files
 * give a type variety. Any other type falls back to a single file named after the enum value. On a
 * multiplayer server each list stays empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MusicTypeData
{
  public MusicType Type;

  /// <summary>
  /// Full paths, made by joining Configuration.CurrentDirectory and a relative path with no
  /// separator added between them.
  /// </summary>
  public List<string> MusicList = new List<string>();

  public MusicTypeData( MusicType Type ) {
    this.Type = Type;

    // A multiplayer server keeps the Type but loads no tracks, so code reading MusicList must
    // handle an empty list.
    if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerServer ) {
      return;
    }
    
    switch ( this.Type )
    {
      // MusicType.None leaves the list empty.
      case MusicType.None:
        break;

      // Always do these ones statically...
      case MusicType.TitleTheme:
        MusicList.Add( Configuration.CurrentDirectory + @"Music/TitleTheme.ogg");
        break;
      case MusicType.TitleThemeVocal:
        MusicList.Add( Configuration.CurrentDirectory + @"Music/TitleThemeVocal.ogg" );
        break;
        
      // The below are forced with some level variety...
      case MusicType.AbandonedTown:
        MusicList.Add( Configuration.CurrentDirectory + @"Music/Ingame/AbandonedTown1.ogg" );
        MusicList.Add( Configuration.CurrentDirectory + @"Music/Ingame/AbandonedTown2.ogg" );
        break;
      case MusicType.Cavern:
        MusicList.Add( Configuration.CurrentDirectory + @"Music/Ingame/Cavern.ogg" );
        MusicList.Add( Configuration.CurrentDirectory + @"Music/Ingame/Cavern2.ogg" );
        MusicList.Add( Configuration.CurrentDirectory + @"Music/Ingame/UndergroundTheme.ogg" );
        MusicList.Add( Configuration.CurrentDirectory + @"Music/Ingame/SadCave.ogg" );
        break;
      case MusicType.CraggyHighlands:
        MusicList.Add( Configuration.CurrentDirectory + @"Music/Ingame/CraggyHighlands1.ogg" );
        MusicList.Add( Configuration.CurrentDirectory + @"Music/Ingame/CraggyHighlands2.ogg" );
        break;
      case MusicType.Desert:
        MusicList.Add( Configuration.CurrentDirectory + @"Music/Ingame/Desert.ogg" );
        MusicList.Add( Configuration.CurrentDirectory + @"Music/Ingame/Desert2.ogg" );
        break;
      case MusicType.Lava:
        MusicList.Add( Configuration.CurrentDirectory + @"Music/Ingame/Lava.ogg" );
        MusicList.Add( Configuration.CurrentDirectory + @"Music/Ingame/Lava2.ogg" );
        break;
      case MusicType.EvergreenForest:
        MusicList.Add( Configuration.CurrentDirectory + @"Music/Ingame/EvergreenForest1.ogg" );
        MusicList.Add( Configuration.CurrentDirectory + @"Music/Ingame/EvergreenForest2.ogg" );
        break;
      case MusicType.EvilOutpost:
        MusicList.Add( Configuration.CurrentDirectory + @"Music/Ingame/EvilOutpost1.ogg" );
        MusicList.Add( Configuration.CurrentDirectory + @"Music/Ingame/EvilOutpost2.ogg" );
        break;
      case MusicType.FutureJunkyard:
        MusicList.Add( Configuration.CurrentDirectory + @"Music/Ingame/FutureJunkyard1.ogg" );
        MusicList.Add( Configuration.CurrentDirectory + @"Music/Ingame/FutureJunkyard2.ogg" );
        MusicList.Add( Configuration.CurrentDirectory + @"Music/Ingame/FutureJunkyard3.ogg" );
        break;
      case MusicType.IceAge:
        MusicList.Add( Configuration.CurrentDirectory + @"Music/Ingame/IceAge1.ogg" );
        MusicList.Add( Configuration.CurrentDirectory + @"Music/Ingame/IceAge2.ogg" );
        MusicList.Add( Configuration.CurrentDirectory + @"Music/Ingame/IceAge3.ogg" );
        break;
      case MusicType.LevelUpTower:
        MusicList.Add( Configuration.CurrentDirectory + @"Music/Ingame/LevelUpTower1.ogg" );
        MusicList.Add( Configuration.CurrentDirectory + @"Music/Ingame/LevelUpTower2.ogg" );
        MusicList.Add( Configuration.CurrentDirectory + @"Music/Ingame/LevelUpTower3.ogg" );
        break;
      case MusicType.Swamp:
        MusicList.Add( Configuration.CurrentDirectory + @"Music/Ingame/Swamp1.ogg" );
        MusicList.Add( Configuration.CurrentDirectory + @"Music/Ingame/Swamp2.ogg" );
        break;
      case MusicType.Thawing:
        MusicList.Add( Configuration.CurrentDirectory + @"Music/Ingame/Thawing1.ogg" );
        MusicList.Add( Configuration.CurrentDirectory + @"Music/Ingame/Thawing2.ogg" );
        MusicList.Add( Configuration.CurrentDirectory + @"Music/Ingame/Thawing3.ogg" );
        break;
      case MusicType.TheDeep:
        MusicList.Add( Configuration.CurrentDirectory + @"Music/Ingame/TheDeep1.ogg" );
        MusicList.Add( Configuration.CurrentDirectory + @"Music/Ingame/TheDeep2.ogg" );
        break;
      case MusicType.WorshippedWasteland:
        // This type sits directly under Music rather than Music/Ingame; the file name comes from
        // the enum value, giving Music/WorshippedWasteland.ogg.
        MusicList.Add( Configuration.CurrentDirectory + @"Music/" + this.Type + ".ogg" );
        break;
        
      // The rest can depend on whether the game was built with them...
      default:
        // The enum value's name becomes the file name, so a type named Foo maps to
        // Music/Ingame/Foo.ogg, and renaming an enum value changes the file it looks for.
        MusicList.Add( Configuration.CurrentDirectory + @"Music/Ingame/" + this.Type + ".ogg" );
        break;
    }
  }

  /// <summary>
  /// Sized by MusicType.Length; every entry is null until Initialize runs.
  /// </summary>
  public static MusicTypeData[] Lookup = new MusicTypeData[(int)MusicType.Length ];
  private static bool HasInitialized = false;
  public static void Initialize()
  {
    // The flag makes repeat calls do nothing, so each MusicTypeData is built only once and the
    // existing Lookup entries are kept.
    if ( HasInitialized )
      return;
    HasInitialized = true;

    for ( MusicType type = 0; type < MusicType.Length; type++ )
      Lookup[(int)type] = new MusicTypeData( type );
  }
}

/*
 * Holds display data for each GameMechanicType in a static Lookup array indexed by the enum value.
 * Initialize fills the array once, and unlocking compares a level threshold with the world's
 * current level.
 */
using System;
using System.Linq;
using Steamworks;
using UnityEngine;

public class GameMechanicTypeData
{
    public GameMechanicType Type;
    public string Name;
    public string Description;
    public Boolean IsUnlockedCalculated
    {
        get
        {
            // The default threshold of 0 counts as unlocked whenever the world level is 0 or more.
            return NotUnlockedUntilLevel <= World.Instance.Level;
        }
    }

    public int NotUnlockedUntilLevel = 0;

    /// <summary>
    /// Sized by the Length sentinel, so each value from None up to Length-1 has one slot.
    /// </summary>
    public static GameMechanicTypeData[] Lookup = new GameMechanicTypeData[(int)GameMechanicType.Length];
    static bool HasInitialized = false;
    public GameMechanicTypeData(GameMechanicType Type)
    {
        this.Type = Type;
        bool bDoTheLintCheck = true;
        // None and Length get no name or description. Any other value is reported through
        // TellTheDeveloper, then still gets its text from keys like "GameMechanicType_Name_" plus
        // the enum name.
        switch (this.Type)
        {
            case GameMechanicType.None:
            case GameMechanicType.Length:
            bDoTheLintCheck = false;
            break;
            default:
            ZenmevelDebugging.TellTheDeveloper("No switch statement defined for GameMechanicType " + Type + "!");
                break;
        }
        if (bDoTheLintCheck)
        {
            this.Name = Language.Current.GetValue("GameMechanicType_Name_" + this.Type.ToString());
            this.Description = Language.Current.GetValue("GameMechanicType_Desc_" + this.Type.ToString());
        }
    }

    public static void Initialize()
    {
        // The flag makes repeated calls do nothing, so the entries are built only once.
        if (HasInitialized)
            return;
        HasInitialized = true;
        for ( GameMechanicType enumIndex = GameMechanicType.None; enumIndex < GameMechanicType.Length; enumIndex++ )
        {
            Lookup[(int) enumIndex] = new GameMechanicTypeData( enumIndex );
        }
    }
}

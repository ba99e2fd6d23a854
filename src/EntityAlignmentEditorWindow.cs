/*
 * Provides an in-game editor panel for tuning how entity types line up: image offsets, collision
 * boxes against actors, spells and the world, static-object entrances, actor weakspots, and
 * extra-piece and magic-emission offsets. SubclassInit builds the controls row by row and wires
 * each textbox so that edits are written straight into the selected GameEntityTypeData. At the end
 * of SubclassInit, PopulateEntityTypes fills the type dropdown from the entities in the local
 * player's current chunk and fires its selection event, which loads the type's values into the
 * controls. The entrance and weakspot editors follow one pattern: an index dropdown sets
 * CurrentEntranceIndex or CurrentWeakspotIndex, and SetEntranceDataFromSelected or
 * SetWeakspotDataFromSelected copies that item's rectangle into four textboxes, showing zeros when
 * the index has no item. Edits stay in memory until the save button writes all type configuration
 * to disk.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// A palette-style window with one shared instance; it edits type data in place rather than working
/// on a copy.
/// </summary>
public class EntityAlignmentEditorWindow : AbstractZenmevelWindow {
    private const int LABEL_WIDTH = 130;
    private const int MINOR_TEXTBOX_WIDTH = 55;
    private const int FULL_WIDTH = 350;
    private const int HALF_WIDTH = 175;
    /// <summary>
    /// Hides the base class Instance with this window type; because the constructor is private,
    /// this field holds the only instance of the window.
    /// </summary>
    public static new EntityAlignmentEditorWindow Instance = new EntityAlignmentEditorWindow(); //all windows should make one of these
    /// <summary>
    /// Records the type that was selected before the latest repopulation, so PopulateEntityTypes
    /// can try to select it again once the list is rebuilt.
    /// </summary>
    public GameEntityTypeData LastEntityType;
    /// <summary>
    /// Every change handler writes to this type. It stays null until the type dropdown first
    /// reports a selection, which is why each handler checks it before writing.
    /// </summary>
    public GameEntityTypeData CurrentEntityType;

    /// <summary>
    /// Private so that the static Instance field is the only way to obtain the window; it only sets
    /// the background style and palette mode, and all controls are built later in SubclassInit.
    /// </summary>
    private EntityAlignmentEditorWindow() {
        OverrideBackgroundStyle = Game.defPanelTextWhite;
        IsPaletteStyleWindow = true;
    }

    /// <summary>
    /// Does nothing when a new game starts; the controls keep their values until
    /// PopulateEntityTypes runs again.
    /// </summary>
    protected override void SubclassReinitializeForNewGame() {
    }
    
    /// <summary>
    /// Rebuilds the type dropdown from the entities in the chunk where the local player's
    /// controlled entity currently is. It then restores the earlier selection, or falls back to the
    /// first item, and fires the selection event so the textboxes show that type's values.
    /// </summary>
    public void PopulateEntityTypes() {
        // Returns early when SubclassInit has not yet created the dropdown, so calling this method
        // before the window is initialised has no effect.
        if ( entitySelect == null ) return;
        // Saves the current selection before SetItems replaces the list, so it can be matched
        // again once the list is rebuilt.
        LastEntityType = CurrentEntityType;

        // Serves as a set of distinct types; only the keys are used, and the true values are never
        // read.
        Dictionary<GameEntityTypeData, bool> allStuff = new Dictionary<GameEntityTypeData, bool>();

        // At game start, or when there is no account, controlled entity or chunk, the set stays
        // empty and the dropdown ends up with no items.
        if ( Game.Instance.RunStatus == RunStatus.GameStart ) {
            //nothing to do here
        } else if ( Game.Instance.LocalPlayerAccount == null || 
                    Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity == null ||
                    Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk == null ) {
            //nothing to do here either
        } else {
            Chunk chunk = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk;
            // Several entities of one type collapse into one key; for example, three entities
            // sharing a type plus one of another type give two entries.
            for ( int i = 0; i < chunk.GameEntities.Count; i++ ) {
                allStuff[chunk.GameEntities[i].TypeData] = true;
            }
        }

        List<GameEntityTypeData> temp = new List<GameEntityTypeData>();
        foreach ( GameEntityTypeData GET in allStuff.Keys ) {
            temp.Add( GET );
        }

        // Orders the list alphabetically by Name with string.CompareTo; the labels come from
        // FinalType, so the visible order follows Name rather than the label text.
        temp.Sort( delegate( GameEntityTypeData s1, GameEntityTypeData s2 ) {
            int result = s1.Name.CompareTo( s2.Name );
            if ( result != 0 )
                return result;
            result = s1.Name.CompareTo( s2.Name );
            return result;
        } );

        // Replaces the dropdown contents on every call, including with an empty list.
        this.entitySelect.SetItems( temp );
        // With no types, no selection is made or fired, so CurrentEntityType keeps its previous
        // value and the textboxes keep whatever they showed.
        if ( temp.Count > 0 ) {
            // Tries the previous type first, and SetSelectionToFirstItemIfCurrentlyNull picks the
            // first item when nothing is selected after that.
            this.entitySelect.SetSelectedItem( LastEntityType );
            this.entitySelect.SetSelectionToFirstItemIfCurrentlyNull();
            // Fired explicitly so the selection callback in SubclassInit reloads every textbox,
            // even when the same type ends up selected again.
            this.entitySelect.FireSelectionChangedEvent();
        }
    }

    /// <summary>
    /// Lays out the window top to bottom, with rows grouped by BeginRow and EndRow. The type
    /// dropdown's callback refers to textboxes created further down, so PopulateEntityTypes, which
    /// fires that callback, is called only after every control exists.
    /// </summary>
    protected override void SubclassInit() {
        AddLabel( FULL_WIDTH, 20, Language.Current.GetValue("EditorGUI_EntityType") );
        // Created with null items; the type list is supplied later by PopulateEntityTypes.
        entitySelect = AddSingleSelect<GameEntityTypeData>( FULL_WIDTH, 26,
            null,
            delegate( GameEntityTypeData NewlySelectedItem ) {
                // Runs whenever a type is chosen and copies each stored value into its textbox as
                // text, replacing whatever was entered for the previous type.
                this.CurrentEntityType = NewlySelectedItem;
                this.mainOffsetXTextbox.SetText( this.CurrentEntityType.MainImageOffset.X.ToString() );
                this.mainOffsetYTextbox.SetText( this.CurrentEntityType.MainImageOffset.Y.ToString() );
                this.collisionHalfWidthTextbox.SetText( this.CurrentEntityType.BaseCollisionWithActorHalfWidth.ToString() );
                this.collisionHeightTextbox.SetText( this.CurrentEntityType.BaseCollisionWithActorHeight.ToString() );
                this.collisionWithSpellOffsetXTextbox.SetText( this.CurrentEntityType.CollisionWithSpellOffsetX.ToString() );
                this.collisionWithSpellOffsetYTextbox.SetText( this.CurrentEntityType.CollisionWithSpellOffsetY.ToString() );
                this.collisionWithSpellOffsetHalfWidthTextbox.SetText( this.CurrentEntityType.CollisionWithSpellOffsetHalfWidth.ToString() );
                this.collisionWithSpellOffsetHeightTextbox.SetText( this.CurrentEntityType.CollisionWithSpellOffsetHeight.ToString() );
                this.collisionWorldWTextbox.SetText( this.CurrentEntityType.CollisionWithWorldOffsetWest.ToString() );
                this.collisionWorldETextbox.SetText( this.CurrentEntityType.CollisionWithWorldOffsetEast.ToString() );
                this.collisionWorldNTextbox.SetText( this.CurrentEntityType.CollisionWithWorldOffsetNorth.ToString() );
                // Refreshes the entrance fields using the entrance index that was set for the
                // previous type; if that index is past this type's entrances, the fields show
                // zeros.
                SetEntranceDataFromSelected();
                // For static objects this expects StaticObjectSubData to be present. When the
                // remembered entrance index is at or past the number of entrances, the dropdown is
                // moved back to item 0; for example, index 3 on a type with two entrances gives a
                // reset.
                if ( this.CurrentEntityType.Category == GameEntityCategory.StaticObject )
                {
                    if ( this.CurrentEntityType.StaticObjectSubData.EntranceDefinitions != null &&
                         this.CurrentEntityType.StaticObjectSubData.EntranceDefinitions.Length <= this.CurrentEntranceIndex )
                        this.entranceSelect.SetSelectedItemByIndex( 0 );
                }
                this.thisExtraPieceXTextbox.SetText( this.CurrentEntityType.ThisExtraPieceLocationOffsetX.ToString() );
                this.thisExtraPieceYTextbox.SetText( this.CurrentEntityType.ThisExtraPieceLocationOffsetY.ToString() );
                // Refreshes the weakspot fields and type dropdown in the same way as the entrance
                // fields, using the current weakspot index.
                SetWeakspotDataFromSelected();
                // Only actors have weakspots and a magic emission point; here ActorSubData and its
                // Weakspots list are expected to be present for actor types.
                if ( this.CurrentEntityType.Category == GameEntityCategory.Actor )
                {
                    if ( this.CurrentEntityType.ActorSubData.Weakspots.Count <= this.CurrentWeakspotIndex )
                        this.weakspotSelect.SetSelectedItemByIndex( 0 );
                    this.magicEmissionOffsetXTextbox.SetText( this.CurrentEntityType.ActorSubData.BaseMagicEmissionPointOffset.X.ToString() );
                    this.magicEmissionOffsetYTextbox.SetText( this.CurrentEntityType.ActorSubData.BaseMagicEmissionPointOffset.Y.ToString() );
                } else {
                    // Types that are not actors show empty magic-emission fields instead of a
                    // number.
                    this.magicEmissionOffsetXTextbox.SetText( "" );
                    this.magicEmissionOffsetYTextbox.SetText( "" );
                }
            },
            delegate( GameEntityTypeData Item ) {
                // The label shown for each type in the dropdown.
                return Item.FinalType.ToString();
            } );
        
        // An empty 5 by 5 label used as vertical spacing between groups; the same pattern recurs
        // below.
        AddLabel( 5, 5, "" );

        BeginRow();
        AddLabel( LABEL_WIDTH, 26, Language.Current.GetValue("EditorGUI_MainImageOffsetXY") );
        mainOffsetXTextbox = AddTextbox( MINOR_TEXTBOX_WIDTH, 26, "0" );
        // int.TryParse writes straight into the field through out, so text that fails to parse
        // stores 0 rather than keeping the old value; for example, "-12" stores -12 and "abc"
        // stores 0. The other plain offset boxes behave the same way.
        mainOffsetXTextbox.OnChangeDelegate =
            delegate( string OldValue, string NewValue ) {
                if ( CurrentEntityType != null )
                    int.TryParse( NewValue, out CurrentEntityType.MainImageOffset.X );
            };
        mainOffsetYTextbox = AddTextbox( MINOR_TEXTBOX_WIDTH, 26, "0" );
        mainOffsetYTextbox.OnChangeDelegate =
            delegate( string OldValue, string NewValue ) {
                if ( CurrentEntityType != null )
                    int.TryParse( NewValue, out CurrentEntityType.MainImageOffset.Y );
            };
        EndRow();

        AddLabel( 5, 5, "" );

        BeginRow();
        AddLabel( LABEL_WIDTH, 26, Language.Current.GetValue("EditorGUI_CollisionWidthHeight") );
        collisionHalfWidthTextbox = AddTextbox( MINOR_TEXTBOX_WIDTH, 26, "0" );
        collisionHalfWidthTextbox.OnChangeDelegate =
            delegate( string OldValue, string NewValue ) {
                if ( CurrentEntityType != null )
                    int.TryParse( NewValue, out CurrentEntityType.BaseCollisionWithActorHalfWidth );
            };
        collisionHeightTextbox = AddTextbox( MINOR_TEXTBOX_WIDTH, 26, "0" );
        collisionHeightTextbox.OnChangeDelegate =
            delegate( string OldValue, string NewValue ) {
                if ( CurrentEntityType != null )
                    int.TryParse( NewValue, out CurrentEntityType.BaseCollisionWithActorHeight );
            };
        EndRow();

        AddLabel( 5, 5, "" );

        BeginRow();
        AddLabel( LABEL_WIDTH, 26, Language.Current.GetValue("EditorGUI_CollisionWithSpellOffsetWidthHeight") );
        collisionWithSpellOffsetXTextbox = AddTextbox( MINOR_TEXTBOX_WIDTH, 26, "0" );
        collisionWithSpellOffsetXTextbox.OnChangeDelegate =
            delegate( string OldValue, string NewValue ) {
                if ( CurrentEntityType != null )
                    int.TryParse( NewValue, out CurrentEntityType.CollisionWithSpellOffsetX );
            };
        // Only the four spell-collision boxes set integer validation; the other textboxes rely on
        // TryParse alone.
        collisionWithSpellOffsetXTextbox.ValidationType = ZenmevelTextboxValidationType.INTEGER;
        collisionWithSpellOffsetYTextbox = AddTextbox( MINOR_TEXTBOX_WIDTH, 26, "0" );
        collisionWithSpellOffsetYTextbox.OnChangeDelegate =
            delegate( string OldValue, string NewValue ) {
                if ( CurrentEntityType != null )
                    int.TryParse( NewValue, out CurrentEntityType.CollisionWithSpellOffsetY );
            };
        collisionWithSpellOffsetYTextbox.ValidationType = ZenmevelTextboxValidationType.INTEGER;
        collisionWithSpellOffsetHalfWidthTextbox = AddTextbox( MINOR_TEXTBOX_WIDTH, 26, "0" );
        collisionWithSpellOffsetHalfWidthTextbox.OnChangeDelegate =
            delegate( string OldValue, string NewValue ) {
                if ( CurrentEntityType != null )
                    int.TryParse( NewValue, out CurrentEntityType.CollisionWithSpellOffsetHalfWidth );
            };
        collisionWithSpellOffsetHalfWidthTextbox.ValidationType = ZenmevelTextboxValidationType.INTEGER;
        // Gives the spell-collision half width, and the height below, a minimum of 0, while the
        // spell offsets X and Y have no minimum set here.
        collisionWithSpellOffsetHalfWidthTextbox.MinimumValueDelegate = delegate( ZenmevelTextbox a ) { return 0; };
        collisionWithSpellOffsetHeightTextbox = AddTextbox( MINOR_TEXTBOX_WIDTH, 26, "0" );
        collisionWithSpellOffsetHeightTextbox.OnChangeDelegate =
            delegate( string OldValue, string NewValue ) {
                if ( CurrentEntityType != null )
                    int.TryParse( NewValue, out CurrentEntityType.CollisionWithSpellOffsetHeight );
            };
        collisionWithSpellOffsetHeightTextbox.ValidationType = ZenmevelTextboxValidationType.INTEGER;
        collisionWithSpellOffsetHeightTextbox.MinimumValueDelegate = delegate( ZenmevelTextbox a ) { return 0; };
        EndRow();

        AddLabel( 5, 5, "" );

        BeginRow();
        AddLabel( LABEL_WIDTH, 26, Language.Current.GetValue("EditorGUI_CollisionWorldWEN") );
        collisionWorldWTextbox = AddTextbox( MINOR_TEXTBOX_WIDTH, 26, "0" );
        collisionWorldWTextbox.OnChangeDelegate =
            delegate( string OldValue, string NewValue ) {
                if ( CurrentEntityType != null )
                    int.TryParse( NewValue, out CurrentEntityType.CollisionWithWorldOffsetWest );
            };
        collisionWorldETextbox = AddTextbox( MINOR_TEXTBOX_WIDTH, 26, "0" );
        collisionWorldETextbox.OnChangeDelegate =
            delegate( string OldValue, string NewValue ) {
                if ( CurrentEntityType != null )
                    int.TryParse( NewValue, out CurrentEntityType.CollisionWithWorldOffsetEast );
            };
            collisionWorldNTextbox = AddTextbox( MINOR_TEXTBOX_WIDTH, 26, "0" );
        collisionWorldNTextbox.OnChangeDelegate =
            delegate( string OldValue, string NewValue ) {
                if ( CurrentEntityType != null )
                    int.TryParse( NewValue, out CurrentEntityType.CollisionWithWorldOffsetNorth );
            };
        EndRow();

        AddLabel( 5, 5, "" );

        BeginRow();
        AddLabel( LABEL_WIDTH, 26, Language.Current.GetValue("EditorGUI_EntranceNumber"), BitmapFontType.SommetBlackOutline, 14 );
        string entranceString = Language.Current.GetValue("EditorGUI_Entrance");
        // Offers fixed entrance slots 0 through 10, so at most eleven entrances can be selected
        // whatever the type actually holds.
        entranceSelect = AddSingleSelect<int>( HALF_WIDTH, 26,
            new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 },
            delegate( int NewlySelectedItem ) {
                CurrentEntranceIndex = NewlySelectedItem;
                SetEntranceDataFromSelected();
            },
            delegate( int Item ) {
                // Slots with no matching entrance, or any slot when the type has no entrance
                // array, get an empty label; for example, with three entrances only slots 0 to 2
                // show text.
                if ( CurrentEntityType == null ||
                     CurrentEntityType.StaticObjectSubData == null ||
                     CurrentEntityType.StaticObjectSubData.EntranceDefinitions == null ||
                     CurrentEntityType.StaticObjectSubData.EntranceDefinitions.Length <= Item )
                    return ""; else
                    return entranceString + " " + Item;
            } );
        // Ensures an entrance index is selected before any entity type is loaded.
        entranceSelect.SetSelectionToFirstItemIfCurrentlyNull();
        EndRow();

        BeginRow();
        AddLabel( LABEL_WIDTH, 26, Language.Current.GetValue("EditorGUI_EntranceXYWH") );
        entranceXTextbox = AddTextbox( MINOR_TEXTBOX_WIDTH, 26, "0" );
        entranceXTextbox.OnChangeDelegate =
            delegate( string OldValue, string NewValue ) {
                // Ignores the edit unless the current index points at an existing entrance, so
                // typing into these boxes never grows the array; the X, Y, width and height
                // handlers share this guard.
                if ( CurrentEntityType == null ||
                     CurrentEntityType.StaticObjectSubData == null ||
                     CurrentEntityType.StaticObjectSubData.EntranceDefinitions == null ||
                     CurrentEntityType.StaticObjectSubData.EntranceDefinitions.Length <= CurrentEntranceIndex ||
                     CurrentEntranceIndex < 0 ) return;
                // Uses a local so that failed parsing stores 0 into the footprint.
                int val = 0;
                int.TryParse( NewValue, out val );
                CurrentEntityType.StaticObjectSubData.EntranceDefinitions[CurrentEntranceIndex].RelativeFootprint.X = val;
            };
        entranceYTextbox = AddTextbox( MINOR_TEXTBOX_WIDTH, 26, "0" );
        entranceYTextbox.OnChangeDelegate =
            delegate( string OldValue, string NewValue ) {
                if ( CurrentEntityType == null ||
                     CurrentEntityType.StaticObjectSubData == null ||
                     CurrentEntityType.StaticObjectSubData.EntranceDefinitions == null ||
                     CurrentEntityType.StaticObjectSubData.EntranceDefinitions.Length <= CurrentEntranceIndex ||
                     CurrentEntranceIndex < 0 ) return;
                int val = 0;
                int.TryParse( NewValue, out val );
                CurrentEntityType.StaticObjectSubData.EntranceDefinitions[CurrentEntranceIndex].RelativeFootprint.Y = val;
            };
        entranceWidthTextbox = AddTextbox( MINOR_TEXTBOX_WIDTH, 26, "0" );
        entranceWidthTextbox.OnChangeDelegate =
            delegate( string OldValue, string NewValue ) {
                if ( CurrentEntityType == null ||
                     CurrentEntityType.StaticObjectSubData == null ||
                     CurrentEntityType.StaticObjectSubData.EntranceDefinitions == null ||
                     CurrentEntityType.StaticObjectSubData.EntranceDefinitions.Length <= CurrentEntranceIndex ||
                     CurrentEntranceIndex < 0 ) return;
                int val = 0;
                int.TryParse( NewValue, out val );
                CurrentEntityType.StaticObjectSubData.EntranceDefinitions[CurrentEntranceIndex].RelativeFootprint.Width = val;
            };
        entranceHeightTextbox = AddTextbox( MINOR_TEXTBOX_WIDTH, 26, "0" );
        entranceHeightTextbox.OnChangeDelegate =
            delegate( string OldValue, string NewValue ) {
                if ( CurrentEntityType == null ||
                     CurrentEntityType.StaticObjectSubData == null ||
                     CurrentEntityType.StaticObjectSubData.EntranceDefinitions == null ||
                     CurrentEntityType.StaticObjectSubData.EntranceDefinitions.Length <= CurrentEntranceIndex ||
                     CurrentEntranceIndex < 0 ) return;
                int val = 0;
                int.TryParse( NewValue, out val );
                CurrentEntityType.StaticObjectSubData.EntranceDefinitions[CurrentEntranceIndex].RelativeFootprint.Height = val;
            };
        EndRow();

        BeginRow();
        // Appends one entrance with a default footprint of x -50, y -100, width 100, height 100;
        // it does nothing for types without StaticObjectSubData.
        AddButton( HALF_WIDTH, 26, Language.Current.GetValue("EditorGUI_AddEntrance"), delegate() {
            if ( CurrentEntityType != null &&
                 CurrentEntityType.StaticObjectSubData != null ) {
                if ( CurrentEntityType.StaticObjectSubData.EntranceDefinitions == null )
                {
                    // The first entrance creates a one-element array instead of extending a null
                    // one.
                    CurrentEntityType.StaticObjectSubData.EntranceDefinitions = new EntranceDefinition[] { EntranceDefinition.Create( ZenmevelRectangle.Create( -50, -100, 100, 100 ) ) };
                } else {
                    // Builds a copy one element longer, because arrays cannot grow; for example,
                    // two entrances become three, with the new default at index 2.
                    EntranceDefinition[] newList = new EntranceDefinition[CurrentEntityType.StaticObjectSubData.EntranceDefinitions.Length + 1];
                    for ( int i = 0; i < CurrentEntityType.StaticObjectSubData.EntranceDefinitions.Length; i++ ) {
                        newList[i] = CurrentEntityType.StaticObjectSubData.EntranceDefinitions[i];
                    }
                    newList[newList.Length - 1] = EntranceDefinition.Create( ZenmevelRectangle.Create( -50, -100, 100, 100 ) );
                    CurrentEntityType.StaticObjectSubData.EntranceDefinitions = newList;
                }
                // Refreshes the fields for the selected index, which stays unchanged, so the new
                // entrance is shown only if that index now points at it.
                SetEntranceDataFromSelected();
            }
        } ).SetFont( BitmapFontType.SommetBlackOutline, 12 );
        AddButton( HALF_WIDTH, 26, Language.Current.GetValue("EditorGUI_DeleteSelectedEntrance"), delegate() {
            // Reads the dropdown directly; it matches CurrentEntranceIndex because the entrance
            // dropdown's callback sets that field.
            int indexToRemove = entranceSelect.GetSelectedItem();
            if ( CurrentEntityType != null &&
                 CurrentEntityType.StaticObjectSubData != null &&
                 CurrentEntityType.StaticObjectSubData.EntranceDefinitions != null &&
                 CurrentEntityType.StaticObjectSubData.EntranceDefinitions.Length > indexToRemove ) {
                // Copies every entrance except the removed one into an array one shorter, moving
                // later ones down; for example, removing index 1 of three keeps old 0 and old 2 as
                // new 0 and 1. Removing the only entrance leaves an empty array, not null.
                EntranceDefinition[] newList = new EntranceDefinition[CurrentEntityType.StaticObjectSubData.EntranceDefinitions.Length - 1];
                for ( int i = 0; i < CurrentEntityType.StaticObjectSubData.EntranceDefinitions.Length; i++ ) {
                    if ( i < indexToRemove ) {
                        newList[i] = CurrentEntityType.StaticObjectSubData.EntranceDefinitions[i];
                    } else if ( i > indexToRemove ) {
                        newList[i-1] = CurrentEntityType.StaticObjectSubData.EntranceDefinitions[i];
                    }
                }
                CurrentEntityType.StaticObjectSubData.EntranceDefinitions = newList;
                // If the selected index is now past the end, the fields fall back to zeros.
                SetEntranceDataFromSelected();
            }
        } ).SetFont( BitmapFontType.SommetBlackOutline, 12 );
        EndRow();

        AddLabel( 5, 5, "" );

        BeginRow();
        AddLabel( LABEL_WIDTH, 26, Language.Current.GetValue("EditorGUI_WeakspotNumber"), BitmapFontType.SommetBlackOutline, 14 );
        string weakspotString = Language.Current.GetValue("EditorGUI_Weakspot");
        // Mirrors the entrance dropdown with slots 0 through 10, but checks the Weakspots list
        // count instead of an array length.
        weakspotSelect = AddSingleSelect<int>( HALF_WIDTH, 26,
            new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 },
            delegate( int NewlySelectedItem ) {
                CurrentWeakspotIndex = NewlySelectedItem;
                SetWeakspotDataFromSelected();
            },
            delegate( int Item ) {
                if ( CurrentEntityType == null ||
                     CurrentEntityType.ActorSubData == null ||
                     CurrentEntityType.ActorSubData.Weakspots == null ||
                     CurrentEntityType.ActorSubData.Weakspots.Count <= Item )
                    return ""; else
                    return weakspotString + " " + Item;
            } );
        weakspotSelect.SetSelectionToFirstItemIfCurrentlyNull();
        EndRow();

        BeginRow();
        AddLabel( LABEL_WIDTH, 26, Language.Current.GetValue("EditorGUI_WeakspotType") );
        // Lists every entry of WeakspotTypeData.Lookup, and choosing one assigns it to the
        // selected weakspot.
        weakspotTypeSelect = AddSingleSelect<WeakspotTypeData>( HALF_WIDTH, 26,
            WeakspotTypeData.Lookup,
            delegate( WeakspotTypeData NewlySelectedItem ) {
                // Skips null selections and indexes with no weakspot, so setting the dropdown
                // while no valid weakspot is selected changes nothing.
                if ( NewlySelectedItem == null ) return;
                if ( CurrentEntityType == null ||
                     CurrentEntityType.ActorSubData == null ||
                     CurrentEntityType.ActorSubData.Weakspots == null ||
                     CurrentEntityType.ActorSubData.Weakspots.Count <= CurrentWeakspotIndex ||
                     CurrentWeakspotIndex < 0 )
                    return;
                CurrentEntityType.ActorSubData.Weakspots[CurrentWeakspotIndex].TypeData = NewlySelectedItem;
            },
            delegate( WeakspotTypeData Item ) {
                // Shows the text "null" for a null entry instead of failing on Item.Type.
                if ( Item == null ) return "null"; else
                    return Item.Type.ToString();
            } );
        weakspotTypeSelect.SetSelectionToFirstItemIfCurrentlyNull();
        EndRow();

        BeginRow();
        AddLabel( LABEL_WIDTH, 26, Language.Current.GetValue("EditorGUI_WeakspotXYWH") );
        weakspotXTextbox = AddTextbox( MINOR_TEXTBOX_WIDTH, 26, "0" );
        weakspotXTextbox.OnChangeDelegate =
            delegate( string OldValue, string NewValue ) {
                // The same guard as in the entrance boxes, applied to the weakspot list; each of
                // the four weakspot handlers writes only to an existing weakspot.
                if ( CurrentEntityType == null ||
                     CurrentEntityType.ActorSubData == null ||
                     CurrentEntityType.ActorSubData.Weakspots == null ||
                     CurrentEntityType.ActorSubData.Weakspots.Count <= CurrentWeakspotIndex ||
                     CurrentWeakspotIndex < 0 ) return;
                int val = 0;
                int.TryParse( NewValue, out val );
                CurrentEntityType.ActorSubData.Weakspots[CurrentWeakspotIndex].BaseRelativeRectangle.X = val;
            };
        weakspotYTextbox = AddTextbox( MINOR_TEXTBOX_WIDTH, 26, "0" );
        weakspotYTextbox.OnChangeDelegate =
            delegate( string OldValue, string NewValue ) {
                if ( CurrentEntityType == null ||
                     CurrentEntityType.ActorSubData == null ||
                     CurrentEntityType.ActorSubData.Weakspots == null ||
                     CurrentEntityType.ActorSubData.Weakspots.Count <= CurrentWeakspotIndex ||
                     CurrentWeakspotIndex < 0 ) return;
                int val = 0;
                int.TryParse( NewValue, out val );
                CurrentEntityType.ActorSubData.Weakspots[CurrentWeakspotIndex].BaseRelativeRectangle.Y = val;
            };
        weakspotWidthTextbox = AddTextbox( MINOR_TEXTBOX_WIDTH, 26, "0" );
        weakspotWidthTextbox.OnChangeDelegate =
            delegate( string OldValue, string NewValue ) {
                if ( CurrentEntityType == null ||
                     CurrentEntityType.ActorSubData == null ||
                     CurrentEntityType.ActorSubData.Weakspots == null ||
                     CurrentEntityType.ActorSubData.Weakspots.Count <= CurrentWeakspotIndex ||
                     CurrentWeakspotIndex < 0 ) return;
                int val = 0;
                int.TryParse( NewValue, out val );
                CurrentEntityType.ActorSubData.Weakspots[CurrentWeakspotIndex].BaseRelativeRectangle.Width = val;
            };
        weakspotHeightTextbox = AddTextbox( MINOR_TEXTBOX_WIDTH, 26, "0" );
        weakspotHeightTextbox.OnChangeDelegate =
            delegate( string OldValue, string NewValue ) {
                if ( CurrentEntityType == null ||
                     CurrentEntityType.ActorSubData == null ||
                     CurrentEntityType.ActorSubData.Weakspots == null ||
                     CurrentEntityType.ActorSubData.Weakspots.Count <= CurrentWeakspotIndex ||
                     CurrentWeakspotIndex < 0 ) return;
                int val = 0;
                int.TryParse( NewValue, out val );
                CurrentEntityType.ActorSubData.Weakspots[CurrentWeakspotIndex].BaseRelativeRectangle.Height = val;
            };
        EndRow();

        BeginRow();
        AddButton( HALF_WIDTH, 26, Language.Current.GetValue("EditorGUI_AddWeakspot"), delegate() {
            if ( CurrentEntityType != null &&
                 CurrentEntityType.ActorSubData != null ) {
                // Appends a 40 by 40 weakspot centred on the origin at -20, -20, with type
                // ExtraDamage_100Percent; it does nothing for types without ActorSubData.
                CurrentEntityType.ActorSubData.Weakspots.Add( Weakspot.Create(
                    ZenmevelRectangle.Create( -20, -20, 40, 40 ),
                    WeakspotType.ExtraDamage_100Percent ) );
                SetWeakspotDataFromSelected();
            }
        } ).SetFont( BitmapFontType.SommetBlackOutline, 12 );
        AddButton( HALF_WIDTH, 26, Language.Current.GetValue("EditorGUI_DeleteSelectedWeakspot"), delegate() {
            // Removes the weakspot at the dropdown's index; RemoveAt moves later weakspots down by
            // one, so the same slot then shows the next one.
            int indexToRemove = weakspotSelect.GetSelectedItem();
            if ( CurrentEntityType != null &&
                 CurrentEntityType.ActorSubData != null &&
                 CurrentEntityType.ActorSubData.Weakspots != null &&
                 CurrentEntityType.ActorSubData.Weakspots.Count > indexToRemove ) {
                CurrentEntityType.ActorSubData.Weakspots.RemoveAt( indexToRemove );
                // Refreshes the fields; when the index is now past the end, they reset to zeros
                // and the type dropdown goes back to its first entry.
                SetWeakspotDataFromSelected();
            }
        } ).SetFont( BitmapFontType.SommetBlackOutline, 12 );
        EndRow();

        AddLabel( 5,5, "" );

        BeginRow();
        AddLabel( LABEL_WIDTH, 26, Language.Current.GetValue("EditorGUI_ThisExtraPieceXY") );
        thisExtraPieceXTextbox = AddTextbox( MINOR_TEXTBOX_WIDTH, 26, "0" );
        thisExtraPieceXTextbox.OnChangeDelegate =
            delegate( string OldValue, string NewValue ) {
                if ( CurrentEntityType != null )
                    int.TryParse( NewValue, out CurrentEntityType.ThisExtraPieceLocationOffsetX );
            };
        thisExtraPieceYTextbox = AddTextbox( MINOR_TEXTBOX_WIDTH, 26, "0" );
        thisExtraPieceYTextbox.OnChangeDelegate =
            delegate( string OldValue, string NewValue ) {
                if ( CurrentEntityType != null )
                    int.TryParse( NewValue, out CurrentEntityType.ThisExtraPieceLocationOffsetY );
            };
        EndRow();

        AddLabel( 5, 5, "" );

        BeginRow();
        AddLabel( LABEL_WIDTH, 26, Language.Current.GetValue("EditorGUI_MagicEmissionOffsetXY") );
        magicEmissionOffsetXTextbox = AddTextbox( MINOR_TEXTBOX_WIDTH, 26, "0" );
        magicEmissionOffsetXTextbox.OnChangeDelegate =
            delegate( string OldValue, string NewValue ) {
                // These fields write only when ActorSubData exists, so for other types typing here
                // is ignored.
                if ( CurrentEntityType != null && CurrentEntityType.ActorSubData != null )
                    int.TryParse( NewValue, out CurrentEntityType.ActorSubData.BaseMagicEmissionPointOffset.X );
            };
        magicEmissionOffsetYTextbox = AddTextbox( MINOR_TEXTBOX_WIDTH, 26, "0" );
        magicEmissionOffsetYTextbox.OnChangeDelegate =
            delegate( string OldValue, string NewValue ) {
                if ( CurrentEntityType != null && CurrentEntityType.ActorSubData != null )
                    int.TryParse( NewValue, out CurrentEntityType.ActorSubData.BaseMagicEmissionPointOffset.Y );
            };
        EndRow();

        AddLabel( 5, 5, "" );

        BeginRow();
        reloadAllImagesButton = AddButton( HALF_WIDTH, 26, Language.Current.GetValue("EditorGUI_ReloadAllImages"), delegate() {
            // Unloads the images of the selected type only, passing false, and does nothing when
            // no type is selected.
            if ( CurrentEntityType != null )
                CurrentEntityType.UnloadAllImages(false);
        } );
        reloadAllImagesButton.SetFont( BitmapFontType.SommetBlackOutline, 12 );
        saveChangesToDiskButton = AddButton( HALF_WIDTH, 26, Language.Current.GetValue("EditorGUI_saveChangesToDiskButton"), delegate() {
            // Saves the external configuration of all entity types, not only the one being edited,
            // so edits to earlier selections are written as well.
            GameEntityTypeData.SaveAllExternalConfigurationDataToDisk();
        } );
        saveChangesToDiskButton.SetFont( BitmapFontType.SommetBlackOutline, 12 );
        EndRow();

        // Must follow the creation of every control, because the selection event it fires writes
        // into all the textboxes.
        PopulateEntityTypes();

        SetFromControls();
        // Positions the window at 7, 7 once its contents are laid out.
        SetX( 7 );
        SetY( 7 );
    }

    /// <summary>
    /// Shows the footprint of the selected entrance of the current type. When there is no type, no
    /// static-object data, no entrance array, or the index is out of range, all four boxes show 0
    /// instead.
    /// </summary>
    private void SetEntranceDataFromSelected()
    {
        if ( CurrentEntityType == null ||
             CurrentEntityType.StaticObjectSubData == null ||
             CurrentEntityType.StaticObjectSubData.EntranceDefinitions == null ||
             CurrentEntityType.StaticObjectSubData.EntranceDefinitions.Length <= CurrentEntranceIndex ||
             CurrentEntranceIndex < 0 ) {
            entranceXTextbox.SetText( "0" );
            entranceYTextbox.SetText( "0" );
            entranceWidthTextbox.SetText( "0" );
            entranceHeightTextbox.SetText( "0" );
        } else {
            // Reads the four values of the rectangle and writes them into the textboxes as text.
            ZenmevelRectangle myRec = CurrentEntityType.StaticObjectSubData.EntranceDefinitions[CurrentEntranceIndex].RelativeFootprint;
            entranceXTextbox.SetText( myRec.X.ToString() );
            entranceYTextbox.SetText( myRec.Y.ToString() );
            entranceWidthTextbox.SetText( myRec.Width.ToString() );
            entranceHeightTextbox.SetText( myRec.Height.ToString() );
        }
    }

    /// <summary>
    /// Shows the rectangle and type of the selected weakspot. When no weakspot exists at
    /// CurrentWeakspotIndex, all four boxes show 0 and the type dropdown returns to its first
    /// entry.
    /// </summary>
    private void SetWeakspotDataFromSelected() {
        if ( CurrentEntityType == null ||
             CurrentEntityType.ActorSubData == null ||
             CurrentEntityType.ActorSubData.Weakspots == null ||
             CurrentEntityType.ActorSubData.Weakspots.Count <= CurrentWeakspotIndex ||
             CurrentWeakspotIndex < 0 ) {
            weakspotXTextbox.SetText( "0" );
            weakspotYTextbox.SetText( "0" );
            weakspotWidthTextbox.SetText( "0" );
            weakspotHeightTextbox.SetText( "0" );
            weakspotTypeSelect.SetSelectedItemByIndex( 0 );
        } else {
            ZenmevelRectangle myRec = CurrentEntityType.ActorSubData.Weakspots[CurrentWeakspotIndex].BaseRelativeRectangle;
            weakspotXTextbox.SetText( myRec.X.ToString() );
            weakspotYTextbox.SetText( myRec.Y.ToString() );
            weakspotWidthTextbox.SetText( myRec.Width.ToString() );
            weakspotHeightTextbox.SetText( myRec.Height.ToString() );
            // Selects the weakspot's own type object in the dropdown, which lists
            // WeakspotTypeData.Lookup.
            weakspotTypeSelect.SetSelectedItem( CurrentEntityType.ActorSubData.Weakspots[CurrentWeakspotIndex].TypeData );
        }
    }

    /// <summary>
    /// Control references are null until SubclassInit creates them; PopulateEntityTypes checks
    /// entitySelect for that reason.
    /// </summary>
    private ZenmevelSingleSelectDropdown<GameEntityTypeData> entitySelect = null;
    private ZenmevelTextbox mainOffsetXTextbox = null;
    private ZenmevelTextbox mainOffsetYTextbox = null;

    private ZenmevelTextbox collisionHalfWidthTextbox = null;
    private ZenmevelTextbox collisionHeightTextbox = null;

    private ZenmevelTextbox collisionWithSpellOffsetXTextbox = null;
    private ZenmevelTextbox collisionWithSpellOffsetYTextbox = null;
    private ZenmevelTextbox collisionWithSpellOffsetHalfWidthTextbox = null;
    private ZenmevelTextbox collisionWithSpellOffsetHeightTextbox = null;

    private ZenmevelSingleSelectDropdown<int> entranceSelect = null;
    /// <summary>
    /// Set by the entrance dropdown and never clamped to the current type, so it can exceed the
    /// entrance count; every reader checks it against the array length first.
    /// </summary>
    public int CurrentEntranceIndex = 0;
    private ZenmevelTextbox entranceXTextbox = null;
    private ZenmevelTextbox entranceYTextbox = null;
    private ZenmevelTextbox entranceWidthTextbox = null;
    private ZenmevelTextbox entranceHeightTextbox = null;
    
    private ZenmevelTextbox collisionWorldETextbox = null;
    private ZenmevelTextbox collisionWorldWTextbox = null;
    private ZenmevelTextbox collisionWorldNTextbox = null;
    
    private ZenmevelTextbox thisExtraPieceXTextbox = null;
    private ZenmevelTextbox thisExtraPieceYTextbox = null;

    private ZenmevelSingleSelectDropdown<int> weakspotSelect = null;
    /// <summary>
    /// Set by the weakspot dropdown and, like the entrance index, can exceed the number of
    /// weakspots after a type change or a delete, which is why each use checks it against the
    /// count.
    /// </summary>
    public int CurrentWeakspotIndex = 0;
    private ZenmevelTextbox weakspotXTextbox = null;
    private ZenmevelTextbox weakspotYTextbox = null;
    private ZenmevelTextbox weakspotWidthTextbox = null;
    private ZenmevelTextbox weakspotHeightTextbox = null;
    private ZenmevelSingleSelectDropdown<WeakspotTypeData> weakspotTypeSelect = null;

    private ZenmevelTextbox magicEmissionOffsetXTextbox = null;
    private ZenmevelTextbox magicEmissionOffsetYTextbox = null;
    
    private ZenmevelButton reloadAllImagesButton = null;
    private ZenmevelButton saveChangesToDiskButton = null;
}

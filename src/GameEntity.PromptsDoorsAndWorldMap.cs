/*
 * Draws the on-screen prompts for the locally controlled character, finds the dungeon node behind
 * a door, and draws entities on the world map plus an off-screen arrow. Each render call decides
 * on one main prompt in priority order through a single HasDrawnMainMessage flag, and draws an NPC
 * or message-object dialogue panel separately. Entrance prompts call the door resolver with no
 * AbilityUseResult, so rendering only looks dungeons up; the simulation path passes a Result,
 * which lets the resolver create a missing child dungeon. World-map drawing asks
 * CalculateImageToUseOnWorldMap for a sprite, and that call also rewrites the actor's stance and
 * facing from world-map movement.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class GameEntity {
/// <summary>
/// Draws prompts only for the entity that the local account currently controls; any other entity
/// passes through with nothing drawn. It returns early for types flagged never to render or
/// interact, while the new-character menu is about to draw, or when the entity has no chunk. Main
/// prompts are tried in this order: text interjection, death, invalid chunk, entrance, interactable
/// entity. The dialogue panel does not depend on that order.
/// </summary>
public void RenderAnyMessagesForLocalPlayer(UnityRenderer R)
{
    if (this.TypeData.DoNotRenderOrInteractAtAll)
        return;
    if (PickNewCharacterMenu.Instance.ShouldBeDrawnNextGUIFrame)
        return;
    if (this.CurrentChunk == null)
        return;

    // The LocalPlayerAccount null check comes first so that single-entity views with no local
    // account draw nothing instead of failing on the property access.
    if (Game.Instance.LocalPlayerAccount != null && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity == this)
    {

        // The talking target is cleared on every call for the controlled entity, so it only
        // reflects this frame; the dialogue block further down sets it again if a qualifying NPC
        // is still in range.
        if (this.PlayerCharacterInstanceSubData != null)
            this.PlayerCharacterInstanceSubData.CurrentlyTalkingToNPC = null;

        // Once set, this flag stops every lower-priority main prompt below from drawing, so at
        // most one prompt claims the space near the character.
        bool HasDrawnMainMessage = false;

        if (this.PlayerCharacterInstanceSubData != null)
        {
            // An active text interjection sets the flag without drawing anything here. That hides
            // the death, invalid-chunk, entrance and interaction prompts, but the dialogue panel
            // can still appear.
            if (this.PlayerCharacterInstanceSubData.InTextInterjection != TextInterjectionType.None)
                HasDrawnMainMessage = true;
        }

        // A dead player's prompt wins over the invalid-chunk and entrance prompts. It also sets
        // the flag even when a text interjection has already set it.
        if (this.IsDeadPlayer && this.CharacterInstanceSubData != null)
        {
            HasDrawnMainMessage = true;
            // The anchor is the character's location with 20 added to Y, converted through
            // PointToCursor to screen units; the text is anchored Down from that point.
            ZenmevelPoint point = Game.Instance.PointToCursor(this.CurrentLocation.X, this.CurrentLocation.Y + 20);
            string stringID;
            // The message key follows world progress: one key before the crystal is smashed,
            // another after the smash while the game is not lost, and a third once the game is
            // lost. Each key is formatted with the entity's effective name and the interact
            // binding description, in that order.
            if (!World.Instance.HasOblivionCrystalBeenSmashed)
                stringID = "MessageDeadCharacter";
            else if (!World.Instance.GameHasBeenLost)
                stringID = "MessageDeadCharacter_SacrificeNPC";
            else
                stringID = "MessageDeadCharacter_JustAsBadAsOverlord";
            // Every prompt in this method uses a maximum text width of the screen width minus 80,
            // so a 1280-wide screen allows 1200 units before wrapping.
            R.DrawSpriteTextAutosized(string.Format(Language.Current.GetValue(stringID),
                this.GetEffectiveEntityName(),
                Game.Instance.GameSettings.GetHumanReadableBindingDescription(KeyBind.Interact)),
                point.X, point.Y, Game.Instance.ActualWidth - 80, 0, 0, AnchorLocation.Down,
                ColorMath.White, BitmapFontType.SommetBlackSmallPlain, 15f, DrawIn.ScreenUnits,
                NonWindowFadeDisplayType.MessageDeadCharacter, true, Game.defPanelTextWhite, DrawLayer.PreGUI_Popups);
        }
        // The invalid-chunk check runs only when no earlier prompt claimed the flag, and it is
        // given this entity so the chunk can judge validity against it. It reuses the
        // dead-character fade type.
        if (!HasDrawnMainMessage && this.CurrentChunk != null && this.CurrentChunk.CalculateChunkIsInvalid(this))
        {
            HasDrawnMainMessage = true;
            ZenmevelPoint point = Game.Instance.PointToCursor(this.CurrentLocation.X, this.CurrentLocation.Y + 20);
            R.DrawSpriteTextAutosized(string.Format(Language.Current.GetValue("MessageInvalidChunk"),
                Game.Instance.GameSettings.GetHumanReadableBindingDescription(KeyBind.Interact)),
                point.X, point.Y, Game.Instance.ActualWidth - 80, 0, 0, AnchorLocation.Down,
                ColorMath.White, BitmapFontType.SommetBlackSmallPlain, 15f, DrawIn.ScreenUnits,
                NonWindowFadeDisplayType.MessageDeadCharacter, true, Game.defPanelTextWhite, DrawLayer.PreGUI_Popups);
        }

        

        // Entrance prompts come only after interjection, death and invalid-chunk prompts have all
        // been ruled out.
        if (!HasDrawnMainMessage)
        {

            int CollidingEntranceIndex;
            // The chunk tests this entity's regular actor collision rectangle against its
            // entrances and reports, through the out parameter, which entrance definition on the
            // colliding entity was touched.
            GameEntity collidingEntrance = this.CurrentChunk.GetCollidingEntrance(this.GetCollisionRectangle(CollisionType.WithActor, CollisionFlavor.Regular), out CollidingEntranceIndex);
            if (collidingEntrance != null && collidingEntrance.GetShouldRender())
            {
                EntranceDefinition definition = collidingEntrance.TypeData.GetEntranceDefinitionByIndex(CollidingEntranceIndex);
                // If the reported index has no definition, the first definition is used instead;
                // an entrance type with no definitions at all shows no prompt.
                if (definition == null)
                    definition = collidingEntrance.TypeData.GetEntranceDefinitionByIndex(0);
                if (definition != null)
                {
                    // The prompt is placed at the entrance's spawn point plus 20 in Y, not at the
                    // player.
                    ZenmevelPoint spawnPoint = definition.GetSpawnPoint(collidingEntrance);
                    ZenmevelPoint point = Game.Instance.PointToCursor(spawnPoint.X, spawnPoint.Y + 20);

                    
                    // No AbilityUseResult reaches the resolver from here, so a door into a child
                    // dungeon that has never been generated returns null instead of creating the
                    // dungeon.
                    DungeonNode node = collidingEntrance.GetLinkedDungeonNodeBehindDoorNonSim(CollidingEntranceIndex, false);
                    
                    bool isLeavingThisDungeon = false;
                    bool leadingIntoOwnedChildDungeon = false;
                    // An empty string means the door is not locked; otherwise the variable holds
                    // the language key of the lock message to show.
                    string lockedMessageType = "";
                    if (node != null)
                    {
                        // Lock rules depend on whether the target node has ever been generated in
                        // this region: a fresh node uses the unexplored-door rules, and a
                        // generated node uses the all-doors rules.
                        if (!node.GetHasEverBeenGenerated(this.CurrentChunk.Region))
                        {
                            if (this.CurrentChunk.CalculateAreUnexploredDoorsLocked(node))
                                lockedMessageType = this.CurrentChunk.CalculateUnexploredDoorsLockedMessageType(node);
                        }
                        else
                        {
                            if (this.CurrentChunk.CalculateAreAllDoorsLocked(node))
                                lockedMessageType = this.CurrentChunk.CalculateAllDoorsLockedMessageType(node);
                        }

                        // A node that belongs to another dungeon means the door leaves the current
                        // dungeon. If that dungeon's ParentDungeonID is the current dungeon's ID,
                        // the door leads into a child dungeon owned by this one.
                        if (node.Dungeon != this.CurrentChunk.Metadata.DungeonNode.Dungeon)
                        {
                            isLeavingThisDungeon = true;
                            if (node.Dungeon.ParentDungeonID == this.CurrentChunk.Metadata.DungeonNode.Dungeon.DungeonID)
                                leadingIntoOwnedChildDungeon = true;
                        }
                    }

                    // Every branch below draws text, so the entrance prompt claims the main
                    // message whenever a definition was found, locked or not.
                    HasDrawnMainMessage = true;
                    // For a secret interior entrance, a null node means the resolver found no
                    // generated vent-outflow or mainframe node in this dungeon, so the
                    // blocked-passage message is shown.
                    if (node == null && collidingEntrance.TypeData.StaticObjectSubData.DoorType == DoorType.InteriorSecretEntrance)
                    {
                        R.DrawSpriteTextAutosized(string.Format(Language.Current.GetValue("MessageSecretPassageBlocked"),
                            Game.Instance.GameSettings.GetHumanReadableBindingDescription(KeyBind.Interact)),
                            point.X, point.Y, Game.Instance.ActualWidth - 80, 0, 0, AnchorLocation.Down,
                            ColorMath.White, BitmapFontType.SommetBlackSmallPlain, 15f, DrawIn.ScreenUnits,
                            NonWindowFadeDisplayType.MessageEntrance, true, Game.defPanelTextWhite, DrawLayer.PreGUI_Popups);
                    }
                    else if (lockedMessageType != "")
                    {
                        // Lock messages are drawn straight from the language table with no
                        // formatting, so they carry no interact binding text.
                        R.DrawSpriteTextAutosized(Language.Current.GetValue(lockedMessageType),
                            point.X, point.Y, Game.Instance.ActualWidth - 80, 0, 0, AnchorLocation.Down,
                            ColorMath.White, BitmapFontType.SommetBlackSmallPlain, 15f, DrawIn.ScreenUnits,
                            NonWindowFadeDisplayType.MessageEntrance, true, Game.defPanelTextWhite, DrawLayer.PreGUI_Popups);
                    }
                    else
                    {
                        // World-map exits are handled first because the resolver returns null for
                        // them, which leaves both leaving flags false. Underground nodes use the
                        // tunnels variant of the message.
                        if (collidingEntrance.TypeData.StaticObjectSubData.DoorType == DoorType.WorldMapExit)
                        {
                            string stringID = "MessageExitToWorldMap";
                            if (this.CurrentChunk.Metadata.DungeonNode.IsUnderground)
                                stringID = "MessageEntranceReturnToWorldMapTunnels";

                            R.DrawSpriteTextAutosized(string.Format(Language.Current.GetValue(stringID),
                                Game.Instance.GameSettings.GetHumanReadableBindingDescription(KeyBind.Interact)),
                                point.X, point.Y, Game.Instance.ActualWidth - 80, 0, 0, AnchorLocation.Down,
                                ColorMath.White, BitmapFontType.SommetBlackSmallPlain, 15f, DrawIn.ScreenUnits,
                                NonWindowFadeDisplayType.MessageEntrance, true, Game.defPanelTextWhite, DrawLayer.PreGUI_Popups);
                        }
                        else
                        {
                            // The default key covers doors that stay inside the current dungeon.
                            // When a door leaves the dungeon, the key depends on whether the
                            // current node is underground (with nomad burrows treated separately)
                            // and, above ground, on whether the target is an owned child dungeon.
                            string stringID = "MessageEntrance";
                            if (isLeavingThisDungeon)
                            {
                                if (this.CurrentChunk.Metadata.DungeonNode.IsUnderground)
                                {
                                    if (isLeavingThisDungeon)
                                    {
                                        if (this.CurrentChunk.Metadata.DungeonNode.NodeType == DungeonNodeType.UndergroundNomadBurrow)
                                            stringID = "MessageEntranceReturnFromResistanceHidout";
                                        else
                                            stringID = "MessageEntranceReturnToSurfaceTunnels";
                                    }
                                }
                                else
                                {
                                    if (leadingIntoOwnedChildDungeon)
                                    {
                                        // Going into an owned child dungeon through a resistance
                                        // hide uses its own key; every other child-dungeon door
                                        // uses the plain go-inside key.
                                        if (collidingEntrance.TypeData.BaseTypeIgnoringElite == GameEntityType.ResistanceHide)
                                            stringID = "MessageEntranceGoInsideResistanceHidout";
                                        else
                                            stringID = "MessageEntranceGoInside";
                                    }
                                    else
                                        stringID = "MessageEntranceGoOutside";
                                }
                            }
                            // This switch runs after the leaving logic, so the three secret door
                            // types override whatever key was picked there. For example, an
                            // InteriorSecretExit in an OverlordKeep dungeon shows
                            // MessageInteriorSecretExit even when isLeavingThisDungeon is true,
                            // and in any other dungeon style it shows the blocked variant.
                            switch (collidingEntrance.TypeData.StaticObjectSubData.DoorType)
                            {
                                case DoorType.InteriorSecretEntrance:
                                    stringID = "MessageInteriorSecretEntrance";
                                    break;
                                case DoorType.InteriorSecretExit:
                                    if (this.CurrentChunk.Metadata.DungeonNode.Dungeon.Style == DungeonGenerationStyle.OverlordKeep)
                                        stringID = "MessageInteriorSecretExit";
                                    else
                                        stringID = "MessageInteriorSecretExitBlocked";
                                    break;
                                case DoorType.ExteriorSecretBuildingExit:
                                    stringID = "MessageExteriorSecretBuildingExit";
                                    break;
                            }

                            R.DrawSpriteTextAutosized(string.Format(Language.Current.GetValue(stringID),
                                Game.Instance.GameSettings.GetHumanReadableBindingDescription(KeyBind.Interact)),
                                point.X, point.Y, Game.Instance.ActualWidth - 80, 0, 0, AnchorLocation.Down,
                                ColorMath.White, BitmapFontType.SommetBlackSmallPlain, 15f, DrawIn.ScreenUnits,
                                NonWindowFadeDisplayType.MessageEntrance, true, Game.defPanelTextWhite, DrawLayer.PreGUI_Popups);
                        }
                    }
                }
            }
        }

        // Set when an NPC dialogue panel is drawn, so that a message object is only considered
        // when no NPC qualifies.
        bool drewDialogue = false;

        
        {
            // The NPC search is called with true and 70. Wordless allies, mercenaries, entities
            // without character data and this entity itself are all rejected before a panel is
            // drawn.
            GameEntity collidingNPC = this.GetCollidingNPC(true,70);
            if (collidingNPC != null && collidingNPC.CharacterInstanceSubData != null
                && collidingNPC.TypeData.ActorSubData.NonPlayableNPCType != NonPlayableNPCType.WordlessAlly
                && !collidingNPC.GetHasCondition(OngoingConditionType.IsMercenary)
                && collidingNPC != this)
            {
                // Recording the NPC here is the only place that sets CurrentlyTalkingToNPC again
                // after it was cleared at the top of the method.
                drewDialogue = true;
                if (this.PlayerCharacterInstanceSubData != null)
                    this.PlayerCharacterInstanceSubData.CurrentlyTalkingToNPC = collidingNPC;

                // The portrait frame is drawn at the screen position 16, 40. The dialogue text
                // starts at 162 on the first axis and 43 on the second, which keeps it beside the
                // portrait.
                int offsetX = 40;

                // The portrait comes from the NPC's own PortraitIndex. If no image is returned,
                // the frame and portrait are skipped and only the text is drawn.
                GameImage portraitImage = collidingNPC.TypeData.ActorSubData.GetPortraitImage(collidingNPC.CharacterInstanceSubData.PortraitIndex);
                if (portraitImage != null)
                {

                    // The nine-part frame is sized to the portrait's sprite and drawn before the
                    // portrait, on the same dialogue layer, so the portrait sits on top of it.
                    R.Draw9PartSprite(Game.defPanelTextWhite,
                        16, offsetX, portraitImage.SpriteWidth, portraitImage.SpriteHeight, true, DrawIn.ScreenUnits,
                        NonWindowFadeDisplayTypeData.Fade(NonWindowFadeDisplayType.DialogueNPC, ColorMath.White),
                        DrawLayer.GUI_Dialogue);

                    R.DrawImage(portraitImage, 16, offsetX,
                    	            NonWindowFadeDisplayTypeData.Fade(NonWindowFadeDisplayType.DialogueNPC, ColorMath.White),
                    	            ShaderType.NormalImmuneToDiffuseOffsets,
                                    0, 0,
                        DrawFrom.UpperLeftScreen, DrawLayer.GUI_Dialogue);
                }

                // The text width is the screen width minus 80, capped at 650. A 1280-wide screen
                // gives 1200, which is clamped to 650; a 600-wide screen gives 520, which is kept.
                int textWidth = Game.Instance.ActualWidth - 80;
                if (textWidth > 650)
                    textWidth = 650;
                // The text is the NPC's current dialogue line, taken from its character data. It
                // is anchored down-left and uses the frame variant that extends to the left.
                R.DrawSpriteTextAutosized(collidingNPC.CharacterInstanceSubData.GetCurrentDialogueString(collidingNPC),
                    162, offsetX + 3, textWidth, 8, 3, AnchorLocation.DownLeft,
                    ColorMath.White, BitmapFontType.SommetBlackSmallPlain, 16, DrawIn.ScreenUnits,
                    NonWindowFadeDisplayType.DialogueNPC, false, Game.defPanelTextWhiteExtendsLeft, DrawLayer.GUI_Dialogue);
            
            }
        }

        
        if (!drewDialogue)
        {
            // A message object only produces a panel when it has actor data and a non-empty
            // MessageToShow.
            GameEntity messageObject = this.GetCollidingMessageObject();
            if (messageObject != null && messageObject.ActorInstanceSubData != null
                && messageObject.ActorInstanceSubData.MessageToShow != "")
            {
                drewDialogue = true;
                
                // Message objects always use portrait index 0 of their type, unlike NPCs, which
                // choose a portrait per instance.
                GameImage portraitImage = messageObject.TypeData.ActorSubData.GetPortraitImage(0);
                
                int offsetX = 40;

                R.Draw9PartSprite(Game.defPanelTextWhite,
                    16, offsetX, portraitImage.SpriteWidth, portraitImage.SpriteHeight, true, DrawIn.ScreenUnits,
                    NonWindowFadeDisplayTypeData.Fade(NonWindowFadeDisplayType.DialogueNPC, ColorMath.White),
                    DrawLayer.GUI_Dialogue);

                R.DrawImage(portraitImage, 16, offsetX,
                                NonWindowFadeDisplayTypeData.Fade(NonWindowFadeDisplayType.DialogueNPC, ColorMath.White),
                                ShaderType.NormalImmuneToDiffuseOffsets,
                                0, 0,
                    DrawFrom.UpperLeftScreen, DrawLayer.GUI_Dialogue);

                int textWidth = Game.Instance.ActualWidth - 80;
                if (textWidth > 650)
                    textWidth = 650;
                // The layout matches the NPC panel exactly, including the 650 cap on text width,
                // so both kinds of panel occupy the same screen space.
                R.DrawSpriteTextAutosized(messageObject.ActorInstanceSubData.MessageToShow,
                    162, offsetX + 3, textWidth, 8, 3, AnchorLocation.DownLeft,
                    ColorMath.White, BitmapFontType.SommetBlackSmallPlain, 16, DrawIn.ScreenUnits,
                    NonWindowFadeDisplayType.DialogueNPC, false, Game.defPanelTextWhiteExtendsLeft, DrawLayer.GUI_Dialogue);
            }
        }

        // Interaction prompts have the lowest priority and appear only when no interjection,
        // death, invalid-chunk or entrance prompt set the flag.
        if (!HasDrawnMainMessage)
        {
            GameEntity collidingEntity = this.GetCollidingEntityWithInteractionPossibility();
            if (collidingEntity != null)
            {
                // Interaction prompts are anchored to the interactable entity's location plus 20
                // in Y, not to the player.
                ZenmevelPoint point = Game.Instance.PointToCursor(collidingEntity.CurrentLocation.X, collidingEntity.CurrentLocation.Y + 20);
                // Each interface type has its own language key. Types not listed here draw nothing
                // and leave the flag unset.
                switch (collidingEntity.TypeData.PlayerInteractionInterfaceType)
                {
                    case PlayerInteractionInterfaceType.InteriorFastTravelExit:
                        HasDrawnMainMessage = true;
                        R.DrawSpriteTextAutosized(string.Format(Language.Current.GetValue("PressConfirmToExitBuilding"),
                            Game.Instance.GameSettings.GetHumanReadableBindingDescription(KeyBind.Interact)),
                            point.X, point.Y, Game.Instance.ActualWidth - 80, 0, 0, AnchorLocation.Down,
                            ColorMath.White, BitmapFontType.SommetBlackSmallPlain, 15f, DrawIn.ScreenUnits,
                            NonWindowFadeDisplayType.MessageNPC, true, Game.defPanelTextWhite, DrawLayer.PreGUI_Popups);
                        break;
                    case PlayerInteractionInterfaceType.PlayGameEndingCutscene:
                        HasDrawnMainMessage = true;
                        R.DrawSpriteTextAutosized(string.Format(Language.Current.GetValue("PressConfirmToExamineDemonaicasRemains"),
                            Game.Instance.GameSettings.GetHumanReadableBindingDescription(KeyBind.Interact)),
                            point.X, point.Y, Game.Instance.ActualWidth - 80, 0, 0, AnchorLocation.Down,
                            ColorMath.White, BitmapFontType.SommetBlackSmallPlain, 15f, DrawIn.ScreenUnits,
                            NonWindowFadeDisplayType.MessageNPC, true, Game.defPanelTextWhite, DrawLayer.PreGUI_Popups);
                        break;
                    case PlayerInteractionInterfaceType.MageClassSelection:
                        HasDrawnMainMessage = true;
                        R.DrawSpriteTextAutosized(string.Format(Language.Current.GetValue("PressConfirmToChangeMageClass"),
                            Game.Instance.GameSettings.GetHumanReadableBindingDescription(KeyBind.Interact)),
                            point.X, point.Y, Game.Instance.ActualWidth - 80, 0, 0, AnchorLocation.Down,
                            ColorMath.White, BitmapFontType.SommetBlackSmallPlain, 15f, DrawIn.ScreenUnits,
                            NonWindowFadeDisplayType.MessageNPC, true, Game.defPanelTextWhite, DrawLayer.PreGUI_Popups);
                        break;
                    case PlayerInteractionInterfaceType.PerkSelection:
                        HasDrawnMainMessage = true;
                        R.DrawSpriteTextAutosized(string.Format(Language.Current.GetValue("PressConfirmToChangePerks"),
                            Game.Instance.GameSettings.GetHumanReadableBindingDescription(KeyBind.Interact)),
                            point.X, point.Y, Game.Instance.ActualWidth - 80, 0, 0, AnchorLocation.Down,
                            ColorMath.White, BitmapFontType.SommetBlackSmallPlain, 15f, DrawIn.ScreenUnits,
                            NonWindowFadeDisplayType.MessageNPC, true, Game.defPanelTextWhite, DrawLayer.PreGUI_Popups);
                        break;
                    case PlayerInteractionInterfaceType.TreasureChest:
                        HasDrawnMainMessage = true;
                        // The flag is set before the account lookup, so a chest with no associated
                        // account still blocks later prompts while drawing nothing.
                        PlayerAccount user = this.GetAssociatedPlayerAccount();
                        if (user != null)
                        {
                            // The item name shown for the chest comes from an equipment piece
                            // built from a seed: the chest's PrimaryKeyID plus its chunk's seed
                            // for non-serialized content. GetName receives the negation of this
                            // character's IsFemale.
                            string equipmentName = EquipmentPiece.CreateBrandNewFromRandomSeed
                                ((int)collidingEntity.PrimaryKeyID + collidingEntity.CurrentChunk.RandomSeedForGeneratingNonSerializedStuff).GetName(!this.TypeData.ActorSubData.IsFemale);
                            string message;
                            // If this player already has equipment and another player in the chunk
                            // has none, the cannot-open message is shown with only the item name
                            // and no interact binding.
                            if (user.CurrentEquipment != null && this.CurrentChunk.GetIsThereAnotherPlayerWithoutEquipmentInChunk(user))
                            {
                                message = string.Format(Language.Current.GetValue("CannotPressConfirmToOpenTreasureChest"),
                                    equipmentName);
                            }
                            else
                            {
                                message = string.Format(Language.Current.GetValue("PressConfirmToOpenTreasureChest"),
                                    Game.Instance.GameSettings.GetHumanReadableBindingDescription(KeyBind.Interact),
                                    equipmentName);
                            }
                            R.DrawSpriteTextAutosized(message,
                                point.X, point.Y, Game.Instance.ActualWidth - 80, 0, 0, AnchorLocation.Down,
                                ColorMath.White, BitmapFontType.SommetBlackSmallPlain, 15f, DrawIn.ScreenUnits,
                                NonWindowFadeDisplayType.MessageNPC, true, Game.defPanelTextWhite, DrawLayer.PreGUI_Popups);
                        }
                        break;
                    case PlayerInteractionInterfaceType.TreasureChestAmmo:
                        HasDrawnMainMessage = true;
                        R.DrawSpriteTextAutosized(string.Format(Language.Current.GetValue("PressConfirmToOpenAmmoChest"),
                                Game.Instance.GameSettings.GetHumanReadableBindingDescription(KeyBind.Interact)),
                                point.X, point.Y, Game.Instance.ActualWidth - 80, 0, 0, AnchorLocation.Down,
                                ColorMath.White, BitmapFontType.SommetBlackSmallPlain, 15f, DrawIn.ScreenUnits,
                                NonWindowFadeDisplayType.MessageNPC, true, Game.defPanelTextWhite, DrawLayer.PreGUI_Popups);
                        break;
                    // An entity with no interaction interface still prompts if its type transforms
                    // on interaction. The message key comes from its type data, and the name of
                    // the type it becomes is the second format argument.
                    case PlayerInteractionInterfaceType.None:
                        if (collidingEntity.TypeData.TransformsIntoUponPlayerInteraction != GameEntityType.None)
                        {
                            HasDrawnMainMessage = true;
                            R.DrawSpriteTextAutosized(string.Format(Language.Current.GetValue(collidingEntity.TypeData.MessageToShowAboutTransformationUponPlayerInteraction),
                                Game.Instance.GameSettings.GetHumanReadableBindingDescription(KeyBind.Interact),
                                GameEntityTypeData.Lookup[(int)collidingEntity.TypeData.TransformsIntoUponPlayerInteraction].Name),
                                point.X, point.Y, Game.Instance.ActualWidth - 80, 0, 0, AnchorLocation.Down,
                                ColorMath.White, BitmapFontType.SommetBlackSmallPlain, 15f, DrawIn.ScreenUnits,
                                NonWindowFadeDisplayType.MessageNPC, true, Game.defPanelTextWhite, DrawLayer.PreGUI_Popups);
                        }
                        break;
                }
            }
        }
        
    }
}

/// <summary>
/// This overload passes a null AbilityUseResult, so the full resolver can only find existing child
/// dungeons and never creates one.
/// </summary>
public DungeonNode GetLinkedDungeonNodeBehindDoorNonSim(int EntranceIndexBeingStoodAt, bool AllowDebugLogging)
{
    
    return this.GetLinkedDungeonNodeBehindDoorNonSim(EntranceIndexBeingStoodAt, AllowDebugLogging, null);
}

/// <summary>
/// Finds the dungeon node on the far side of this door by switching on DoorType. World-map exits
/// return null. Secret interior doors search the current dungeon's node list. Inward inter-dungeon
/// doors and exterior secret exits look up their child dungeon, and create it only when Result
/// marks this process as the generator. All other doors follow DirectionOfDoor to a parent node,
/// the parent dungeon or a sub-chunk. Null means no destination was found.
/// </summary>
public DungeonNode GetLinkedDungeonNodeBehindDoorNonSim(int EntranceIndexBeingStoodAt, bool AllowDebugLogging, AbilityUseResult Result)
{
    if (this.TypeData.StaticObjectSubData == null)
        return null;
    if (this.TypeData.StaticObjectSubData.DoorType == DoorType.WorldMapExit)
        return null;
    // Every branch after this point reads the current chunk's dungeon node, so a missing chunk,
    // metadata or node ends resolution with null; the message is logged only when logging is
    // allowed.
    if (this.CurrentChunk == null || this.CurrentChunk.Metadata == null || this.CurrentChunk.Metadata.DungeonNode == null)
    {
        if (AllowDebugLogging)
            ZenmevelDebugging.ZenmevelDebugLog("Null current dungeon node!", Verbosity.Displayed);
        return null;
    }
    if (this.TypeData.StaticObjectSubData.DoorType == DoorType.InteriorSecretEntrance)
    {
        // The whole list is scanned and the last generated vent-outflow or mainframe node is kept,
        // so with several candidates the later one in list order wins. If none has been generated,
        // the result is null.
        List<DungeonNode> nodes = this.CurrentChunk.Metadata.DungeonNode.Dungeon.DungeonNodeList;
        DungeonNode node = null;
        for (int i = 0; i < nodes.Count; i++)
        {
            DungeonNode d = nodes[i];
            switch (d.NodeType)
            {
                case DungeonNodeType.InteriorVerticalWithVentOutflow:
                case DungeonNodeType.InteriorSkelebotMainframe:
                    if (d.GetHasEverBeenGenerated(this.CurrentChunk.Region))
                        node = d;
                    break;
            }
        }
        return node;
    }
    if (this.TypeData.StaticObjectSubData.DoorType == DoorType.InteriorSecretExit)
    {
        // Returns the first vent-intake node in list order, without checking whether it has been
        // generated.
        List<DungeonNode> nodes = this.CurrentChunk.Metadata.DungeonNode.Dungeon.DungeonNodeList;
        for (int i = 0; i < nodes.Count; i++)
        {
            DungeonNode d = nodes[i];
            switch (d.NodeType)
            {
                case DungeonNodeType.InteriorHorizontalWithVentIntake:
                    return d;
            }
        }
        return null;
    }
    if (this.TypeData.StaticObjectSubData.DoorType == DoorType.InterDungeonInward)
    {
        // The region finds a child dungeon by the PrimaryKeyID of the door entity that contains
        // it.
        DungeonMetadata childDungeon = this.CurrentChunk.Region.FindDungeonByContainingGameEntityID(this.PrimaryKeyID);
        if (childDungeon == null)
        {
            //that means the other dungeon has not yet been generated
            if (Result != null && Result.IsBeingGeneratedByThisProcess)
            {
                // Creation happens only when Result says this process is generating. The flag on
                // this door's type chooses between the region's underground generator and an
                // interior dungeon built from the door's static data.
                if (this.TypeData.StaticObjectSubData.UsesRegionUndergroundPopulationScripts)
                    childDungeon = this.CurrentChunk.Region.CreateUndergroundDungeon(this.PrimaryKeyID, this.TypeData.FinalType,
                        this.CurrentChunk.Metadata.DungeonNode);
                else
                    childDungeon = this.TypeData.StaticObjectSubData.CreateInteriorDungeon(this.PrimaryKeyID, this.TypeData.FinalType,
                        this.CurrentChunk.Region, this.CurrentChunk.Metadata.DungeonNode);
                
            }
            else
            {
                if (AllowDebugLogging)
                    ZenmevelDebugging.ZenmevelDebugLog("Could not find childDungeon for exterior-leading-in " + this.TypeData.FinalType
                        + " (" + this.PrimaryKeyID + ")!", Verbosity.Displayed);
            }
        }
        if (childDungeon == null)
        {
            if (AllowDebugLogging)
                ZenmevelDebugging.ZenmevelDebugLog("No child dungeon!", Verbosity.Displayed);
            return null;
        }
        if (childDungeon.DungeonNodeList.Count == 0)
        {
            if (AllowDebugLogging)
                ZenmevelDebugging.ZenmevelDebugLog("No dungeon nodes in child dungeon!", Verbosity.Displayed);
            return null;
        }
        // Entering a child dungeon through an inward door always lands on the first node in its
        // list.
        return childDungeon.DungeonNodeList[0];
    }
    if (this.TypeData.StaticObjectSubData.DoorType == DoorType.ExteriorSecretBuildingExit)
    {
        // The exterior secret exit leads into the building whose door is nearest to its left: the
        // door entity with the greatest X that is still below this exit's X. For example, with
        // doors at X 100 and 250 and this exit at 300, the door at 250 is picked.
        GameEntity entityToGoInto = null;
        GameEntity subEntity = null;
        for (int i = 0; i < this.CurrentChunk.GameEntities.Count; i++)
        {
            subEntity = this.CurrentChunk.GameEntities[i];
            if (subEntity.TypeData.StaticObjectSubData != null
                && subEntity.TypeData.StaticObjectSubData.DoorType != DoorType.None
                && subEntity.CurrentLocation.X < this.CurrentLocation.X)
            {
                if (entityToGoInto == null || entityToGoInto.CurrentLocation.X < subEntity.CurrentLocation.X)
                    entityToGoInto = subEntity;
            }
        }
        // The nearest door to the left must be an inward inter-dungeon door. Any other door type,
        // or no door at all, means there is no building to enter, and the result is null.
        if (entityToGoInto == null || entityToGoInto.TypeData.StaticObjectSubData.DoorType != DoorType.InterDungeonInward)
        {
            if (AllowDebugLogging)
                ZenmevelDebugging.ZenmevelDebugLog("Could not find valid entityToGoInto " + this.TypeData.FinalType + " (" + this.PrimaryKeyID + ")!", Verbosity.Displayed);
            return null;
        }

    
        // The child dungeon is found, or created when this process is generating, from the chosen
        // building door's key, type and chunk, not from this exit's.
        DungeonMetadata childDungeon = this.CurrentChunk.Region.FindDungeonByContainingGameEntityID(entityToGoInto.PrimaryKeyID);
        if (childDungeon == null)
        {
            //that means the other dungeon has not yet been generated
            if (Result != null && Result.IsBeingGeneratedByThisProcess)
            {
                if (entityToGoInto.TypeData.StaticObjectSubData.UsesRegionUndergroundPopulationScripts)
                {
                    childDungeon = this.CurrentChunk.Region.CreateUndergroundDungeon(
                        entityToGoInto.PrimaryKeyID, entityToGoInto.TypeData.FinalType, entityToGoInto.CurrentChunk.Metadata.DungeonNode);
                }
                else
                {
                    childDungeon = entityToGoInto.TypeData.StaticObjectSubData.CreateInteriorDungeon(
                        entityToGoInto.PrimaryKeyID, entityToGoInto.TypeData.FinalType,
                        entityToGoInto.CurrentChunk.Region, entityToGoInto.CurrentChunk.Metadata.DungeonNode);
                }
            }
            else
            {
                if (AllowDebugLogging)
                    ZenmevelDebugging.ZenmevelDebugLog("Could not find childDungeon for ExteriorSecretBuildingExit " + this.TypeData.FinalType
                        + " (" + this.PrimaryKeyID + ")!", Verbosity.Displayed);
            }
        }
        if (childDungeon == null)
        {
            if (AllowDebugLogging)
                ZenmevelDebugging.ZenmevelDebugLog("No child dungeon!", Verbosity.Displayed);
            return null;
        }
        if (childDungeon.DungeonNodeList.Count == 0)
        {
            if (AllowDebugLogging)
                ZenmevelDebugging.ZenmevelDebugLog("No dungeon nodes in child dungeon!", Verbosity.Displayed);
            return null;
        }
        // Inside the building, the target is the first node whose HasExtraExit is not
        // FourDirection.Length. If every node has that value, null is returned after logging.
        for (int i = 0; i < childDungeon.DungeonNodeList.Count; i++)
        {
            DungeonNode node = childDungeon.DungeonNodeList[i];
            if (node.HasExtraExit != FourDirection.Length)
                return node;
        }
        if (AllowDebugLogging)
            ZenmevelDebugging.ZenmevelDebugLog("Could not find node with an extra exit to go to!!", Verbosity.Displayed);
        return null;
    }


    // The remaining door types are routed by DirectionOfDoor, and a value of FourDirection.Length
    // ends resolution with null.
    FourDirection directionOfDoor = this.TypeData.StaticObjectSubData.DirectionOfDoor;
    if (directionOfDoor == FourDirection.Length)
        return null;

    // A door that faces the node's ParentDirection leads back to the parent node. At a dungeon
    // root with no parent node, it leads instead to the first node of the dungeon named by
    // ParentDungeonID, and a missing or empty parent dungeon gives null.
    if (directionOfDoor == this.CurrentChunk.Metadata.DungeonNode.ParentDirection)
    {
        if (this.CurrentChunk.Metadata.DungeonNode.ParentNode != null)
            return this.CurrentChunk.Metadata.DungeonNode.ParentNode;
        else
        {
            DungeonMetadata parentDungeon = this.CurrentChunk.Region.FindDungeonByID(this.CurrentChunk.Metadata.DungeonNode.Dungeon.ParentDungeonID);
            if (parentDungeon == null || parentDungeon.DungeonNodeList.Count == 0)
                return null;
            return parentDungeon.DungeonNodeList[0];
        }
    }
    else if (this.CurrentChunk.Metadata.DungeonNode.HasExtraExit == directionOfDoor.Opposite() 
        || this.CurrentChunk.Metadata.DungeonNode.HasExtraExit == directionOfDoor)
    {
        // A door whose direction equals the node's HasExtraExit, or the opposite of it, also
        // leaves the dungeon, landing on the first node of the parent dungeon.
        DungeonMetadata parentDungeon = this.CurrentChunk.Region.FindDungeonByID(this.CurrentChunk.Metadata.DungeonNode.Dungeon.ParentDungeonID);
        if (parentDungeon == null || parentDungeon.DungeonNodeList.Count == 0)
            return null;
        return parentDungeon.DungeonNodeList[0];
    }
    else
    {
        // Any other door leads down into a sub-chunk: the first entry in SubChunks whose
        // ParentDirection equals directionOfDoor.Opposite(). If none matches, the result is null.
        FourDirection desiredDirection = directionOfDoor.Opposite();
        List<DungeonNode> nodes = this.CurrentChunk.Metadata.DungeonNode.SubChunks;
        for (int i = 0; i < nodes.Count; i++)
        {
            DungeonNode d = nodes[i];
            if (d.ParentDirection == desiredDirection)
                return d;
        }
        return null;
    }
}

/// <summary>
/// The simulation entry point always reports 0 through EntranceIndexToFind and returns null for
/// types without static-object data. Otherwise it passes Result through to the full resolver, which
/// is the path where a missing child dungeon can be created.
/// </summary>
public DungeonNode GetLinkedDungeonNodeBehindDoorSim(int EntranceIndexBeingStoodAt, bool AllowDebugLogging, out int EntranceIndexToFind, AbilityUseResult Result)
{
    EntranceIndexToFind = 0;
    if (this.TypeData.StaticObjectSubData == null)
        return null;

    return this.GetLinkedDungeonNodeBehindDoorNonSim(EntranceIndexBeingStoodAt, AllowDebugLogging, Result);
}

/// <summary>
/// Draws this entity on the world map around CenterScreenPoint. Player characters first get a
/// standing overlay at the upper-left corner of their region, offset by the viewport's origin. Only
/// actor-category entities then draw a sprite; every other category draws nothing more.
/// </summary>
public void RenderOnWorldMap(UnityRenderer R, ZenmevelRectangle ViewportRectangleInWorldCoordinates, ZenmevelPoint CenterScreenPoint, bool DrawAtHalfSize)
{
    if (this.TypeData.FinalType == GameEntityType.PlayerJustCreatedAccountIntermediateState)
        return;

    bool isRemotePlayer = false;
    if (this.PlayerCharacterInstanceSubData != null)
    {
        //If its a remote player thats not finished joining, then draw a special way
        if (Game.Instance.ProcessMode == ProcessMode.MultiplayerClient
            && Game.Instance.RunStatus != RunStatus.GameStart)
        {
            // A player counts as remote only on a multiplayer client whose run status is not
            // GameStart, and only when the player's account key differs from the local account's
            // key.
            PlayerAccount user = this.GetAssociatedPlayerAccount();
            if (user != null && user.PlayerPrimaryKeyID != Game.Instance.LocalPlayerAccount.PlayerPrimaryKeyID)
                isRemotePlayer = true;
        }

        // The region lookup only finds regions that have already been generated. When it finds
        // none, the overlay is skipped but the character sprite is still drawn.
        Region region = World.Instance.FindRegionAtWorldMapLocationOnlyAfterGenerated(this.PlayerCharacterInstanceSubData.WorldMapLocationSim);
        if (region != null)
        {
            R.DrawImage(RegionTypeData.imgCharacterStandingOverlay,
                region.RegionRectangleInWorldCoordinates.X - ViewportRectangleInWorldCoordinates.X,
                region.RegionRectangleInWorldCoordinates.Y - ViewportRectangleInWorldCoordinates.Y,
                Game.Instance.WorldMapEntityDiffuse.CurrentColor, ShaderType.Normal, 0, 0,
                DrawFrom.UpperLeftScreen, DrawLayer.WorldMap_LandBackgroundUnsorted);
        }
    }

    
    bool flippedX;
    IGameImage image;

    switch (this.TypeData.Category)
    {
        case GameEntityCategory.Actor:
            // Passing false keeps the movement-based pose. The call may also change this actor's
            // stance and facing, as a side effect that other renders of the actor will see.
            image = this.CalculateImageToUseOnWorldMap(false, out flippedX);
            if (image == null)
            {
                GameEntityInstanceActorSubData instData = this.ActorInstanceSubData;
                ZenmevelDebugging.TellTheDeveloper(this.TypeData.FinalType + "," + instData.Stance + ", " + instData.Facing + "," + instData.CurrentAnimationIndex + " null!");
                break;
            }
            // If the image is still loading, the whole draw is skipped for this call.
            if (image.CheckIfNeedsToLoad())
                return;

            // Sprites are drawn at 0.4 scale, or 0.2 at half size. A negative image Y offset is
            // clamped to 0, and a positive one is scaled to match: an offset of 50 becomes 20 at
            // 0.4 and 10 at 0.2.
            float scaleFactor = .4f;
            if (DrawAtHalfSize)
                scaleFactor /= 2.0f;
            int offsetY = this.GetMainImageOffsetY();
            if (offsetY < 0)
                offsetY = 0;
            if(offsetY > 0)
                offsetY = Mathf.RoundToInt( offsetY * scaleFactor );

            // The extra 32 is added after scaling, so remote players still joining are shifted by
            // the same amount at either size.
            if (isRemotePlayer)
                offsetY += 32;
        
            // The sprite is drawn from its bottom-center at the screen point and is mirrored
            // horizontally when the image calculation reported a flip.
            R.DrawImageScaled(image, CenterScreenPoint.X,
                                CenterScreenPoint.Y + offsetY, ColorMath.White, ShaderType.Normal,
                                0, 0, scaleFactor, flippedX, false, false, DrawFrom.BottomCenterScreen, AnchorLocation.Center, DrawLayer.WorldMap_LandBackgroundUnsorted);
            break;
    }
}

/// <summary>
/// Returns the world-map sprite for this entity and reports whether to mirror it. Entities without
/// player data use frame 0 of the Magic stance and are never mirrored. For players, stance and
/// facing are first rewritten on the shared actor data from the world-map movement multipliers, and
/// the image is then chosen from that stance and the current animation index.
/// </summary>
public IGameImage CalculateImageToUseOnWorldMap(bool UseStandingPose, out bool FlipMainX)
{
    GameEntityInstanceActorSubData actorData = this.ActorInstanceSubData;

    if (this.PlayerCharacterInstanceSubData == null)
    {
        FlipMainX = false;
        // A load is requested here, and RenderOnWorldMap checks again and skips the frame if the
        // image is not ready yet.
        IGameImage toReturn = this.TypeData.ActorSubData.ImageSet.GetActorMainImage(ActorImageStance.Magic, 0);
        toReturn.CheckIfNeedsToLoad();
        return toReturn;
    }

    if (this.PlayerCharacterInstanceSubData != null)
    {
        // Both multipliers are rounded before the standing test, so magnitudes up to 0.5 count as
        // still; for example, X 0.3 and Y -0.4 both round to 0. X of -0.2 with Y of 3 fails the
        // standing test and walks west, while an X of exactly 0 with nonzero Y leaves the stance
        // unchanged.
        if (Mathf.RoundToInt(this.PlayerCharacterInstanceSubData.WorldMapMovementSpeedXMultiplierNonSim) == 0
            && Mathf.RoundToInt(this.PlayerCharacterInstanceSubData.WorldMapMovementSpeedYMultiplierNonSim) == 0)
        {
            actorData.Stance = ActorImageStance.Standing;
        }
        else if (this.PlayerCharacterInstanceSubData.WorldMapMovementSpeedXMultiplierNonSim < 0)
        {
            // Leftward movement sets a walking stance facing west, and rightward movement does the
            // same facing east; TimeSinceLastFacingChange is set to 10000 before each SetFacing
            // call.
            actorData.Stance = ActorImageStance.Walk;
            actorData.TimeSinceLastFacingChange = 10000;
            actorData.SetFacing(ActorFacingDirection.West, true);
        }
        else if (this.PlayerCharacterInstanceSubData.WorldMapMovementSpeedXMultiplierNonSim > 0)
        {
            actorData.Stance = ActorImageStance.Walk;
            actorData.TimeSinceLastFacingChange = 10000;
            actorData.SetFacing(ActorFacingDirection.East, true);
        }

    }
    // The sprite is mirrored only when the actor faces west and its type allows flipping by
    // facing, so an east-facing or standing sprite keeps its drawn orientation.
    FlipMainX = actorData.Facing == ActorFacingDirection.West && this.TypeData.ActorSubData.CanFlipImageBasedOnFacing;
    
    return this.TypeData.ActorSubData.ImageSet.GetActorMainImage(actorData.Stance, actorData.CurrentAnimationIndex);
}

/// <summary>
/// Draws an up-arrow above this entity, snapped so that it stays on screen, and returns true only
/// when the arrow was drawn. A scale of zero or less, a pending new-character menu, or an arrow
/// image that is still loading all return false with nothing drawn.
/// </summary>
public bool RenderOffscreenLocationIndicator(UnityRenderer R, DrawLayer Layer)
{
    
    if (this.CurrentScaleSim <= 0)
        return false;
    if (PickNewCharacterMenu.Instance.ShouldBeDrawnNextGUIFrame)
        return false;

    ZenmevelPoint unscaledPoint = this.CurrentLocation;

    GameImage imageToUse = Game.imgUpArrow;
    if (imageToUse.CheckIfNeedsToLoad())
        return false;
    
    // The arrow's top sits above the entity's collision height, with an 8-unit gap and the arrow's
    // own height. For example, Y 300 with collision height 60 and sprite height 16 gives 300 - 60
    // - 8 - 16 = 216.
    int y = unscaledPoint.Y - this.GetEffectiveCollisionWithActorHeight() - 8 - imageToUse.SpriteHeight;

    // Subtracting half the sprite width centers the arrow horizontally on the entity's X before
    // the point is converted to screen coordinates.
    int xLeft = this.CurrentLocation.X - imageToUse.SpriteHalfWidth;

    ZenmevelPoint point = Game.Instance.PointToCursor( xLeft, y );

    //snap the point to the screen
    point = Game.SnapPointToScreen(imageToUse.SpriteWidth, imageToUse.SpriteHeight, point);

    // The arrow is drawn from its upper-left corner at the snapped point, on the layer the caller
    // chose.
    R.DrawImage(imageToUse, point.X, point.Y, DrawFrom.UpperLeftScreen, Layer);
    
    return true;
}
}

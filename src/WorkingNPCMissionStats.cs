/*
 * Builds eligibility and display data for one NPC on one dispatch mission type. Create returns
 * null for an NPC that lacks entity or ally data, is not an actor, has no stamina, is flagged for
 * removal, cannot be an NPC or is not a recruited survivor. Otherwise the private constructor
 * records the NPC's ID, name and optional portrait and works out IsNPCWillingToGoOnMission. That
 * flag then drives the button text, which tints an unwilling NPC and adds a note to its name.
 */
using System.Collections.Generic;

/// <summary>
/// For a particular NPC and a particular mission type, determines the stats of that NPC on that mission
/// </summary>
public class WorkingNPCMissionStats {
    readonly DispatchMissionTypeData ForMissionTypeData;

    public static WorkingNPCMissionStats Create( NPCStateDescriptor NPCs, DispatchMissionTypeData ForMissionTypeData, Region TargetRegion, bool CareAboutCosmetics) {
        if ( NPCs == null ) return null;
        NPCStateDescriptor ThisNPC = NPCs;
		if ( ThisNPC == null || ThisNPC.Entity == null || ThisNPC.Entity.CharacterInstanceSubData == null ||
			ThisNPC.Entity.TypeData.Category != GameEntityCategory.Actor || ThisNPC.AllyData == null ||
			ThisNPC.Entity.CurrentStamina <= 0f || ThisNPC.Entity.ToBeRemovedAfterShrinks ||
			ThisNPC.Entity.DoNotSetDirectly_ToBeRemovedNow )
			return null;
		if ( !ThisNPC.Entity.TypeData.ActorSubData.GetCanBeNPC( true, true, true ) )
			return null;
		
		if ( ThisNPC.AllyData.SurvivorState != SurvivorState.RecruitedSurvivor)
			return null;

		return new WorkingNPCMissionStats( NPCs, ForMissionTypeData, TargetRegion, CareAboutCosmetics );
    }

    /// <summary>
    /// These lists get one entry per constructed object, except Portrait, which stays empty unless
    /// cosmetics were requested.
    /// </summary>
    public List<long> NPCID = new List<long>();
    public List<string> Name = new List<string>();
    public List<string> ProfessionName = new List<string>();
    public List<IGameImage> Portrait = new List<IGameImage>();

    public bool IsNPCWillingToGoOnMission = true;

    private WorkingNPCMissionStats( NPCStateDescriptor NPCs, DispatchMissionTypeData ForMissionTypeData, Region TargetRegion, bool CareAboutCosmetics ) {
        this.ForMissionTypeData = ForMissionTypeData;
        NPCStateDescriptor CurrentNPC = NPCs;
        NPCID.Add(CurrentNPC.Entity.PrimaryKeyID);
        Name.Add(CurrentNPC.Entity.GetEffectiveEntityName());
        if (CareAboutCosmetics)
            Portrait.Add(CurrentNPC.Entity.TypeData.ActorSubData.PortraitImages[CurrentNPC.Entity.CharacterInstanceSubData.PortraitIndex]);
        if (CurrentNPC.AllyData == null) //shouldn't happen due to checks in factory method, but to be safe
            IsNPCWillingToGoOnMission = false;
        else if (!ForMissionTypeData.GetEffectiveIsFreeAction() && CurrentNPC.AllyData.HasActedThisTurn)
            IsNPCWillingToGoOnMission = false; //only restrict characters who have already acted this turn in missions where it is not a free action to do so
        // An empty reason string means the mission allows the NPC, and any non-empty text marks it
        // unwilling.
        string MayNPCGoOnMissionFailureReason = ForMissionTypeData.GetMayParticipateInMissionIn(CurrentNPC, TargetRegion);
        if ( MayNPCGoOnMissionFailureReason.Length > 0)
            IsNPCWillingToGoOnMission = false;
    }

    public string GetTextForDispatchSpecificNPCInterfaceButton() {
        // The temporary buffer is released in the finally block, so it is returned even if a
        // lookup throws.
        ZenmevelCharacterBuffer b = ZenmevelCharacterBuffer.AcquireTemporaryBuffer();
        try {
            if (!IsNPCWillingToGoOnMission)
                b.Add(ColorMath.LightRedString);
            // An object with no name writes an empty string instead of throwing.
            b.Add(Name.Count > 0 ? Name[0] : "");
            if (!IsNPCWillingToGoOnMission) {
                b.Add(" (");
                b.Add(Language.Current.GetValue("NPCIsUnwilling"));
                b.Add(")");
            }
            // Switches back to white after the red text so later text is not tinted.
            if (!IsNPCWillingToGoOnMission)
                b.Add(ColorMath.WhiteString);
            return b.ToString();
        } finally {
            ZenmevelCharacterBuffer.ReleaseTemporaryBuffer();
        }
    }

    /// <summary>
    /// The group name is simply the first recorded name, or empty if there is none.
    /// </summary>
    public string GetEffectiveGroupName() {
        return Name.Count > 0 ? Name[0] : "";
    }
}

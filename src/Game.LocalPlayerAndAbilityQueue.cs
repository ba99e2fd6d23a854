using System;
using System.Collections.Generic;

public partial class Game {
    #region Local player
    public PlayerAccount LocalPlayerAccount = null;
    public int LocalPlayerNumber = -1;

    public void SetLocalPlayerAccount( PlayerAccount Account ) {
        this.LocalPlayerAccount = Account;
    }

    /// <summary>
    /// A character starts with full health and ammo and without negative conditions.
    /// </summary>
    public void InitializeCharacterWithBasicLoadout( GameEntity Entity ) {
        if ( Entity == null )
            return;
        Entity.FullyRestoreHealthAndAmmoAndRemoveNegativeConditions();
    }
    #endregion

    #region Ability queue
    private readonly List<QueuedAbilityUse> queuedAbilityUses = new List<QueuedAbilityUse>();
    private readonly List<QueuedAbilityUse> workingQueuedAbilityUses = new List<QueuedAbilityUse>();
    /// <summary>
    /// Uses this client sent to the server; each leaves when the server echoes its message ID.
    /// </summary>
    public readonly List<QueuedAbilityUse> queuedAbilityUsesThisProcessHasSentAndIsWaitingOnResponse = new List<QueuedAbilityUse>();
    /// <summary>
    /// The use being deserialized or executed right now; null between uses.
    /// </summary>
    public QueuedAbilityUse IsInAbilityDeserializationOrProcessing = null;
    public bool IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing = false;
    public bool IsClientWaitingForResponseToSentChunkTransitionQueueingAbilityMessage = false;

    public void QueueAbilityUse( QueuedAbilityUse Use ) {
        QueueAbilityUse( Use, false );
    }

    /// <summary>
    /// A use that resolves being stuck in an invalid chunk goes to the front of the queue.
    /// </summary>
    public void QueueAbilityUse( QueuedAbilityUse Use, bool IsToResolveBeingStuckInInvalidChunk ) {
        if ( Use == null )
            return;
        if ( IsToResolveBeingStuckInInvalidChunk )
            queuedAbilityUses.Insert( 0, Use );
        else
            queuedAbilityUses.Add( Use );
    }

    public void CancelAllQueuedAbilityUses() {
        queuedAbilityUses.Clear();
        queuedAbilityUsesThisProcessHasSentAndIsWaitingOnResponse.Clear();
        IsClientWaitingForResponseToSentChunkTransitionQueueingAbilityMessage = false;
    }

    public bool GetHasQueuedAbilityUses() {
        return queuedAbilityUses.Count > 0;
    }

    public bool GetAreThereAnyPendingAbilityUsesForEntity( GameEntity Entity ) {
        return GetAreThereAnyPendingAbilityUsesForEntity( Entity, (AbilityType[])null );
    }

    public bool GetAreThereAnyPendingAbilityUsesForEntity( GameEntity Entity, AbilityType Type ) {
        return GetAreThereAnyPendingAbilityUsesForEntity( Entity, new AbilityType[] { Type } );
    }

    /// <summary>
    /// Null or empty Types counts a use of any type.
    /// </summary>
    public bool GetAreThereAnyPendingAbilityUsesForEntity( GameEntity Entity, AbilityType[] Types ) {
        if ( Entity == null )
            return false;
        if ( IsPendingFor( queuedAbilityUses, Entity, Types ) )
            return true;
        return IsPendingFor( queuedAbilityUsesThisProcessHasSentAndIsWaitingOnResponse, Entity, Types );
    }

    private static bool IsPendingFor( List<QueuedAbilityUse> Uses, GameEntity Entity, AbilityType[] Types ) {
        for ( int i = 0; i < Uses.Count; i++ ) {
            QueuedAbilityUse use = Uses[i];
            if ( use.UsingEntityID != Entity.PrimaryKeyID )
                continue;
            if ( Types == null || Types.Length == 0 )
                return true;
            for ( int j = 0; j < Types.Length; j++ )
                if ( use.Ability != null && use.Ability.TypeData.RawType == Types[j] )
                    return true;
        }
        return false;
    }

    /// <summary>
    /// Runs every use queued before this step began. A deferred use stays queued for the next
    /// step; uses queued while processing wait for the next step too.
    /// </summary>
    private void ProcessQueuedAbilityUses() {
        if ( queuedAbilityUses.Count == 0 )
            return;
        workingQueuedAbilityUses.Clear();
        workingQueuedAbilityUses.AddRange( queuedAbilityUses );
        queuedAbilityUses.Clear();
        int deferredInsertAt = 0;
        for ( int i = 0; i < workingQueuedAbilityUses.Count; i++ ) {
            QueuedAbilityUse use = workingQueuedAbilityUses[i];
            bool isDone;
            IsInAbilityDeserializationOrProcessing = use;
            try {
                isDone = use.TryExecute();
            } catch ( Exception e ) {
                isDone = true;
                MainCameraLogic.Instance.LogWritten( "QueueAbilityUse: " + e.ToString(), e.StackTrace, UnityEngine.LogType.Error, e );
            } finally {
                IsInAbilityDeserializationOrProcessing = null;
            }
            if ( !isDone ) {
                queuedAbilityUses.Insert( deferredInsertAt++, use );
                continue;
            }
            if ( use.IsWaitingOnResponseFromServer ) {
                queuedAbilityUsesThisProcessHasSentAndIsWaitingOnResponse.Add( use );
                continue;
            }
            if ( use.InnerQueuedAbilityUseToQueueAfterCompletionOfThisOne != null )
                QueueAbilityUse( use.InnerQueuedAbilityUseToQueueAfterCompletionOfThisOne );
            // A player's own actions keep the world clock going.
            if ( use.UsingEntityID > 0 && World.Instance.GetPlayerControllingEntityID( use.UsingEntityID ) != null )
                SecondsSinceProcessHasProcessedAnAbilityThatKeepsTheWorldClockGoing = 0f;
            use.CleanupAfterUse();
        }
        workingQueuedAbilityUses.Clear();

        for ( int i = 0; i < queuedAbilityUsesThisProcessHasSentAndIsWaitingOnResponse.Count; i++ )
            queuedAbilityUsesThisProcessHasSentAndIsWaitingOnResponse[i].SecondsSinceSentToTheServer += GameDeltaTime;
    }
    #endregion
}

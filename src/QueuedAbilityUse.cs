/*
 * Represents one requested use of an ability along with the context it may need: acting and target
 * entity IDs, chunk and region IDs, points, magnitudes and optional extras. The same object
 * travels between processes as a delimited stream. The Create overloads build instances, and the
 * three-argument one takes a message ID from a shared wrapping counter. SerializeTo and
 * DeserializeFrom must keep the same field order, with a leading bit-flag integer that says which
 * optional fields follow. TryExecute resolves the chunk and entities from their IDs and then runs
 * the ability, relays it to clients or requests it from the server, depending on process mode and
 * multiplayer model. It returns false only when the ability defers, and every rejection returns
 * true.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Most fields default to -1, None or null to mean "not set", and SerializeTo relies on those
/// defaults to decide which optional groups it can leave out.
/// </summary>
public class QueuedAbilityUse
{
    /// <summary>
    /// Shared by all instances and read only by the three-argument Create, which hands out the
    /// current value and then advances it. It starts at 1 and wraps back to 1 before reaching
    /// int.MaxValue, so IDs from that counter always lie between 1 and int.MaxValue - 1.
    /// </summary>
    private static int NextMessageID = 1;
    
    public string StringValueToActOn;

    public AbilityType AbilityTypeToTelegraph;
    public float FloatMagnitude;
    /// <summary>
    /// Create sets this from the local account on multiplayer clients and to -1 elsewhere.
    /// DeserializeFrom overwrites it with the received value, and TryExecute compares it with the
    /// local account when deciding whether to wait on the server.
    /// </summary>
    public int SendingPlayerAccountID = -1; //used in multiplayer to identify who stuck this in the queue
    /// <summary>
    /// Left at -1 only by the private constructor; each Create overload assigns it, either from the
    /// caller or from NextMessageID.
    /// </summary>
    public int MessageID = -1;
    /// <summary>
    /// TryExecute looks up a chunk only when both this and ExecutionContextRegionID are zero or
    /// more. With either at -1 the use runs with no chunk, and any server broadcast goes to all
    /// players instead of one chunk.
    /// </summary>
    public int ExecutionContextChunkID = -1;
    public int ExecutionContextRegionID = -1;
    /// <summary>
    /// TryExecute resolves the acting entity only when this is above zero, so -1 and 0 both leave
    /// it null without rejecting the use.
    /// </summary>
    public long UsingEntityID = -1;
    /// <summary>
    /// Same rule as UsingEntityID: only values above zero trigger a lookup, and a lookup that finds
    /// nothing rejects the use.
    /// </summary>
    public long TargetEntityID = -1;
    public int TargetChunkID = -1;
    /// <summary>
    /// Besides being serialized, this filters recipients on the server when the ability's type data
    /// asks for sending to all players in a region.
    /// </summary>
    public int TargetRegionID = -1;
    public int TargetMacrogameLocationID = -1;
    /// <summary>
    /// Sent as two integers, X then Y, and read back the same way into the fields of the new
    /// instance.
    /// </summary>
    public ZenmevelPoint OriginPoint = ZenmevelPoint.ZeroZeroPoint;
    public ZenmevelPoint TargetPoint = ZenmevelPoint.ZeroZeroPoint;
    public int Magnitude = 0;
    /// <summary>
    /// SerializeTo and TryExecute dereference this without a null check. Its type data also decides
    /// whether OngoingConditionTypeToRemove is written and how Result is serialized.
    /// </summary>
    public Ability Ability = null;
    public int TargetEntranceIndex = -1;
    /// <summary>
    /// Only sent when the ability's base type is StopUsingOngoingCondition. For any other ability
    /// the receiver keeps None.
    /// </summary>
    public OngoingConditionType OngoingConditionTypeToRemove = OngoingConditionType.None;
    public long SelectingNewCharacterID = -1;
    /// <summary>
    /// Sent as a bool flag and, when true, followed by its own serialized form.
    /// </summary>
    public MacrogameRequestForEntityGeneration MacrogameRequestForEntityGenerationToFulfill = null;
    /// <summary>
    /// Serialized recursively inside this use's stream, so a chain of follow-up uses travels as one
    /// message and is rebuilt by the recursive DeserializeFrom.
    /// </summary>
    public QueuedAbilityUse InnerQueuedAbilityUseToQueueAfterCompletionOfThisOne = null;

    public int TargetDungeonID = -1;
    public int TargetDungeonNodeID = -1;
    public int TargetMissionID = -1;
    public int AffectedWeakspotIndex = -1;
    public int TargetMacrogameEnvironmentalThreatID = -1;
    public int EnvironmentalThreatAttackProfileIndex = -1;
    public GameEntityType TargetEntityType = GameEntityType.None;
    /// <summary>
    /// Always sent, but DeserializeFrom clears it again unless the receiving game is in developer
    /// mode.
    /// </summary>
    public bool UsingDevDebugOverride = false;

    public int TargetPlayerAccountID = -1;
    public bool SpawnDirectlyOnPoint = false;
    public AdminCommandType AdminCommandType = AdminCommandType.None;
    public TimePeriod TargetTimePeriod = TimePeriod.None;

    /// <summary>
    /// Null or empty lists are not written at all. A received use therefore has null here rather
    /// than an empty list in both cases.
    /// </summary>
    public List<long> NPCIDs = null;

    /// <summary>
    /// This type and the three fields after it are written as a group only when this type is not
    /// None. Otherwise the name and portrait values do not survive a round trip.
    /// </summary>
    public TextInterjectionType TextInterjectionType = TextInterjectionType.None;
    public string TextInterjectionTargetName = "";
    public GameEntityType TextInterjectionTargetPortraitEntityType = GameEntityType.None;
    public int TextInterjectionTargetPortraitEntityIndex = 0;

    /// <summary>
    /// -1 means absent: the value is written, and its flag bit set, only when it differs from -1.
    /// </summary>
    public int TargetGenderOrdinal = -1;

    /// <summary>
    /// Same convention as TargetGenderOrdinal: it is written only when it is not -1.
    /// </summary>
    public int CreatedByEntityCreatedByMessageID = -1;

    /// <summary>
    /// Carries no bool of its own in the stream; its presence is signalled only through the
    /// WorldResyncData bit of the leading flags.
    /// </summary>
    public WorldResyncData WorldResyncData = null;
    
    /// <summary>
    /// Written behind a bool flag. TryExecute replaces it with a fresh result before each local
    /// execution, and otherwise uses the one already attached, such as one built by
    /// DeserializeFrom.
    /// </summary>
    public AbilityUseResult Result = null;
    
    /// <summary>
    /// SerializeTo does not write this, so it must be set on the receiving side. In TryExecute,
    /// true (or single player) selects the branch that runs and relays without requesting again.
    /// </summary>
    public bool HasAlreadyBeenProcessed = false; //transient, do not serialize
    /// <summary>
    /// Connection that sent this use to the server. The server's relay in the already-processed
    /// branch skips this connection so the sender does not get its own use echoed back.
    /// </summary>
    public int CameFromMultiplayerClientConnectionIndex = -1; //transient, do not serialize

    public float SecondsSinceSentToTheServer = 0f;
    /// <summary>
    /// Set by TryExecute on a client after sending a request, and only when the model is not a
    /// preprocess-on-client one and this client is the sender. It is not part of the serialized
    /// form.
    /// </summary>
    public bool IsWaitingOnResponseFromServer = false;
    
    /// <summary>
    /// Private so that instances come only from the Create overloads, which always assign a message
    /// ID.
    /// </summary>
    private QueuedAbilityUse()
    {
    }
    /// <summary>
    /// Creates a use with no target (TargetEntityID -1) and a fresh message ID, through the
    /// three-argument overload.
    /// </summary>
    public static QueuedAbilityUse Create( long UsingEntityID, Ability Ability )
    {
        return Create( UsingEntityID, -1, Ability );
    }
    /// <summary>
    /// Uses the given message ID as is, touches neither NextMessageID nor SendingPlayerAccountID,
    /// and leaves every other field at its default. DeserializeFrom relies on this so that rebuilt
    /// uses keep their original ID.
    /// </summary>
    public static QueuedAbilityUse Create( long UsingEntityID, long TargetEntityID, Ability Ability, int MessageID )
    {
        return new QueuedAbilityUse()
        {
            UsingEntityID = UsingEntityID,
            TargetEntityID = TargetEntityID,
            Ability = Ability,
            MessageID = MessageID
        };
    }
    /// <summary>
    /// Creates a use with the next shared message ID and tags who queued it.
    /// </summary>
    public static QueuedAbilityUse Create( long UsingEntityID, long TargetEntityID, Ability Ability )
    {
        // Example: with NextMessageID at 5, this use gets MessageID 5 and the counter moves to 6.
        QueuedAbilityUse toReturn = QueuedAbilityUse.Create(UsingEntityID, TargetEntityID, Ability, QueuedAbilityUse.NextMessageID);
        // On a multiplayer client the local account's key is recorded so the server knows who
        // queued the use. Single player and the server use -1.
        if (Game.Instance.ProcessMode == ProcessMode.MultiplayerClient)
            toReturn.SendingPlayerAccountID = Game.Instance.LocalPlayerAccount.PlayerPrimaryKeyID;
        else
            toReturn.SendingPlayerAccountID = -1;
        QueuedAbilityUse.NextMessageID++;
        // When the counter reaches int.MaxValue it is reset to 1, so int.MaxValue itself is never
        // handed out and IDs never turn negative.
        if (QueuedAbilityUse.NextMessageID >= int.MaxValue)
            QueuedAbilityUse.NextMessageID = 1;
        return toReturn;
    }
    public static QueuedAbilityUse Create( GameEntity UsingEntity, GameEntity TargetEntity, Ability Ability )
    {
        return Create( UsingEntity == null ? -1 : UsingEntity.PrimaryKeyID,
            TargetEntity == null ? -1 : TargetEntity.PrimaryKeyID,
            Ability );
    }

    /// <summary>
    /// Writes the leading flags integer to ExternalOutputBuffer, followed by the rest of the fields
    /// as written into a pooled inner buffer. Each value after the first gets a delimiter in front
    /// of it. The order here must match DeserializeFrom field by field, and conditional fields must
    /// use the same conditions on both sides.
    /// </summary>
    public void SerializeTo( ZenmevelSerializationBuffer ExternalOutputBuffer )
    {
        // Collects one bit per optional group written further down. It can only be emitted once
        // all of them have been checked, which is why the body goes to a separate buffer first.
        QueuedAbilityUseField packed = QueuedAbilityUseField.None;

        // Taken from a small static pool. The finally block below returns it even when a nested
        // serializer throws.
        ZenmevelSerializationBuffer Buffer = GetInnerSerializationBuffer();
        try
        {
            // Clearing is needed because a pooled buffer keeps whatever it held from its previous
            // use.
            Buffer.Clear();

            // Written first, with no leading delimiter, because the flags integer and its
            // delimiter already precede it in the final output.
            Ability.SerializeTo(Buffer);
            Buffer.AddDelimiterAnd( SendingPlayerAccountID );
            Buffer.AddDelimiterAnd( MessageID );

            Buffer.AddDelimiterAnd( UsingEntityID );
            Buffer.AddDelimiterAnd( TargetEntityID );
            Buffer.AddDelimiterAnd( ExecutionContextChunkID );
            Buffer.AddDelimiterAnd( ExecutionContextRegionID );
            Buffer.AddDelimiterAnd( TargetChunkID );
            Buffer.AddDelimiterAnd( TargetRegionID );
            Buffer.AddDelimiterAnd( TargetMacrogameLocationID );

            Buffer.AddDelimiterAnd( OriginPoint.X );
            Buffer.AddDelimiterAnd( OriginPoint.Y );
            Buffer.AddDelimiterAnd( TargetPoint.X );
            Buffer.AddDelimiterAnd( TargetPoint.Y );

            Buffer.AddDelimiterAnd( Magnitude );
            Buffer.AddDelimiterAnd( TargetEntranceIndex );
            Buffer.AddDelimiterAnd( StringValueToActOn );

            // The receiver makes the same check on its own deserialized ability, so both sides
            // agree on whether this integer is present.
            if ( Ability.TypeData.BaseType == AbilityType.StopUsingOngoingCondition )
                Buffer.AddDelimiterAnd( (int)OngoingConditionTypeToRemove );

            Buffer.AddDelimiterAnd( (int)AbilityTypeToTelegraph );

            Buffer.AddDelimiterAnd( SelectingNewCharacterID );

            if ( MacrogameRequestForEntityGenerationToFulfill == null )
                Buffer.AddDelimiterAnd( false );
            else
            {
                // The extra delimiter after the flag is needed because the nested writer starts
                // without a delimiter of its own.
                Buffer.AddDelimiterAnd( true );
                Buffer.AddDelimiter();
                MacrogameRequestForEntityGenerationToFulfill.SerializeTo( Buffer );
            }

            if (InnerQueuedAbilityUseToQueueAfterCompletionOfThisOne == null)
                Buffer.AddDelimiterAnd(false);
            else
            {
                Buffer.AddDelimiterAnd(true);
                Buffer.AddDelimiter();
                // This nested call takes the second pooled buffer while this one holds the first.
                // A third level gets a newly allocated buffer, so nesting depth affects allocation
                // but not the output.
                InnerQueuedAbilityUseToQueueAfterCompletionOfThisOne.SerializeTo(Buffer);
            }

            Buffer.AddDelimiterAnd( TargetDungeonID );
            Buffer.AddDelimiterAnd( TargetDungeonNodeID );
            Buffer.AddDelimiterAnd(TargetMissionID);
            Buffer.AddDelimiterAnd(AffectedWeakspotIndex);
            Buffer.AddDelimiterAnd(TargetMacrogameEnvironmentalThreatID);
            Buffer.AddDelimiterAnd(EnvironmentalThreatAttackProfileIndex);
            Buffer.AddDelimiterAnd(FloatMagnitude); //decided to just always write out for simplicity
            Buffer.AddDelimiterAnd( (int)TargetEntityType );
            Buffer.AddDelimiterAnd( UsingDevDebugOverride ); //alright, we can afford to always write out a bool by this point; yeah, this is getting to be a bandwidth hog
            Buffer.AddDelimiterAnd( TargetPlayerAccountID ); //ditto on always writing out
            Buffer.AddDelimiterAnd( SpawnDirectlyOnPoint ); //ditto on always writing out
            Buffer.AddDelimiterAnd( (int)this.AdminCommandType ); 

            // Each optional group is written only when it differs from its default, and each sets
            // its own bit in packed. The receiver reads the groups in this same order, guided by
            // those bits.
            if ( this.TargetTimePeriod != TimePeriod.None )
            {
                packed |= QueuedAbilityUseField.TargetTimePeriod;
                Buffer.AddDelimiterAnd( (int)TargetTimePeriod );
            }

            // Written as the count followed by each ID. Example: NPCIDs {7, 9} gives the values 2,
            // 7, 9 and sets the NPCIDList bit.
            if ( this.NPCIDs != null && this.NPCIDs.Count > 0 )
            {
                packed |= QueuedAbilityUseField.NPCIDList;
                Buffer.AddDelimiterAnd( this.NPCIDs.Count );
                for ( int i = 0; i < NPCIDs.Count; i++ )
                {
                    Buffer.AddDelimiterAnd( this.NPCIDs[i] );
                }
            }

            if (TextInterjectionType != TextInterjectionType.None)
            {
                packed |= QueuedAbilityUseField.TextInterjectionFields;
                Buffer.AddDelimiterAnd( (int)this.TextInterjectionType );
                Buffer.AddDelimiterAnd( this.TextInterjectionTargetName );
                Buffer.AddDelimiterAnd( (int)this.TextInterjectionTargetPortraitEntityType );
                Buffer.AddDelimiterAnd( this.TextInterjectionTargetPortraitEntityIndex );
            }

            if (TargetGenderOrdinal != -1)
            {
                packed |= QueuedAbilityUseField.TargetGenderOrdinal;
                Buffer.AddDelimiterAnd(this.TargetGenderOrdinal);
            }

            if (CreatedByEntityCreatedByMessageID != -1)
            {
                packed |= QueuedAbilityUseField.CreatedByEntityCreatedByMessageID;
                Buffer.AddDelimiterAnd(this.CreatedByEntityCreatedByMessageID);
            }

            // Unlike the other optional groups, this object writes itself directly with no
            // delimiter added here.
            if (WorldResyncData != null)
            {
                packed |= QueuedAbilityUseField.WorldResyncData;
                WorldResyncData.SerializeTo(Buffer);
            }
            
            // The result is serialized with the ability's type data, which DeserializeFrom also
            // passes when reading it back.
            if (Result == null)
                Buffer.AddDelimiterAnd(false);
            else
            {
                Buffer.AddDelimiterAnd(true);
                Buffer.AddDelimiter();
                Result.SerializeTo(Ability.TypeData, Buffer);
            }

            //at the very end, so that the numbers all line up from the serialization overall.
            //deserialization will then verify that the type matches what is assumed, if there are any special cases
            ExternalOutputBuffer.Add((int)packed);
            // The flags integer comes first in the final output, followed by the inner buffer's
            // text appended raw. DeserializeFrom therefore reads the flags before anything else.
            ExternalOutputBuffer.AddDelimiter();

            ExternalOutputBuffer.AddRaw(Buffer.ToString());
        }
        finally
        {
            // Releases the borrowed buffer. Freshly allocated buffers match neither pooled one and
            // are simply dropped.
            ReleaseInnerSerializationBuffer(Buffer);
        }
    }

    /// <summary>
    /// Two reusable buffers, each with an in-use flag. Together they cover one top-level use plus
    /// one nested follow-up without allocating.
    /// </summary>
    private static readonly ZenmevelSerializationBuffer firstTempSerializationBuffer = new ZenmevelSerializationBuffer();
    private static bool firstTempSerializationBufferIsCurrentlyInUse = false;
    private static readonly ZenmevelSerializationBuffer secondTempSerializationBuffer = new ZenmevelSerializationBuffer();
    private static bool secondTempSerializationBufferIsCurrentlyInUse = false;
    /// <summary>
    /// Hands out the first free pooled buffer and marks it in use. When both are taken it logs and
    /// returns a new buffer, so callers always get a usable buffer regardless of nesting depth.
    /// </summary>
    private static ZenmevelSerializationBuffer GetInnerSerializationBuffer()
    {
        //Note: NEVER USE THIS METHOD RECURSIVELY / IN DEEPER CALLS! Would cause a mess
        if (firstTempSerializationBufferIsCurrentlyInUse == false)
        {
            firstTempSerializationBufferIsCurrentlyInUse = true;
            return firstTempSerializationBuffer;
        }
        if (secondTempSerializationBufferIsCurrentlyInUse == false)
        {
            secondTempSerializationBufferIsCurrentlyInUse = true;
            return secondTempSerializationBuffer;
        }
        
        ZenmevelDebugging.ZenmevelDebugLog("QueuedAbilityUse:GetInnerSerializationBuffer: ran out of temporary buffers, had to create new!", Verbosity.Silent);
        return new ZenmevelSerializationBuffer();
    }
    /// <summary>
    /// Clears the in-use flag of whichever pooled buffer is passed in. A buffer from neither pool
    /// changes nothing.
    /// </summary>
    private static void ReleaseInnerSerializationBuffer(ZenmevelSerializationBuffer Buffer)
    {
        if (Buffer == secondTempSerializationBuffer)
            secondTempSerializationBufferIsCurrentlyInUse = false;
        else if (Buffer == firstTempSerializationBuffer)
            firstTempSerializationBufferIsCurrentlyInUse = false;
    }
    
    /// <summary>
    /// Reads fields in exactly the order SerializeTo wrote them, starting with the flags integer.
    /// Optional groups are read only when their bit is set, so absent groups keep their defaults on
    /// the new object.
    /// </summary>
    public static QueuedAbilityUse DeserializeFrom( ZenmevelDeserializationBuffer InputBuffer )
    {
        //note that this does NOT populate the abilityUse or entityUsing because that requires more context,
        //so that's just a matter of them being null
        QueuedAbilityUseField packed = (QueuedAbilityUseField)InputBuffer.ReadInt32();
        // The ability is read before any field that depends on it, because its base type decides
        // whether the ongoing condition field is present.
        Ability outputAbility = global::Ability.DeserializeFrom(InputBuffer);
        int sendingPlayerID = InputBuffer.ReadInt32();
        int messageID = InputBuffer.ReadInt32();
        long usingEntityID = InputBuffer.ReadInt64();
        long targetEntityID = InputBuffer.ReadInt64();
        // The four-argument Create keeps the received message ID and does not advance the local
        // counter. The sender ID is then copied from the stream, replacing the default.
        QueuedAbilityUse outputAbilityUse = Create( usingEntityID, targetEntityID, outputAbility, messageID );
        outputAbilityUse.SendingPlayerAccountID = sendingPlayerID;
        
        outputAbilityUse.ExecutionContextChunkID = InputBuffer.ReadInt32();
        outputAbilityUse.ExecutionContextRegionID = InputBuffer.ReadInt32();
        outputAbilityUse.TargetChunkID = InputBuffer.ReadInt32();
        outputAbilityUse.TargetRegionID = InputBuffer.ReadInt32();
        outputAbilityUse.TargetMacrogameLocationID = InputBuffer.ReadInt32();
        outputAbilityUse.OriginPoint.X = InputBuffer.ReadInt32();
        outputAbilityUse.OriginPoint.Y = InputBuffer.ReadInt32();
        outputAbilityUse.TargetPoint.X = InputBuffer.ReadInt32();
        outputAbilityUse.TargetPoint.Y = InputBuffer.ReadInt32();

        outputAbilityUse.Magnitude = InputBuffer.ReadInt32();
        outputAbilityUse.TargetEntranceIndex = InputBuffer.ReadInt32();
        outputAbilityUse.StringValueToActOn = InputBuffer.ReadString();

        // Mirrors the check in SerializeTo, using the just-deserialized ability's type data.
        if ( outputAbility.TypeData.BaseType == AbilityType.StopUsingOngoingCondition )
            outputAbilityUse.OngoingConditionTypeToRemove = (OngoingConditionType)InputBuffer.ReadInt32();

        outputAbilityUse.AbilityTypeToTelegraph = (AbilityType)InputBuffer.ReadInt32();

        outputAbilityUse.SelectingNewCharacterID = InputBuffer.ReadInt64();

        if ( InputBuffer.ReadBool() )
            outputAbilityUse.MacrogameRequestForEntityGenerationToFulfill = MacrogameRequestForEntityGeneration.DeserializeFrom(InputBuffer, 60);

        // The nested use is rebuilt by recursion, reading its own flags integer first. It is fully
        // read, including its own result, before this use's Result guard is set below.
        if (InputBuffer.ReadBool())
            outputAbilityUse.InnerQueuedAbilityUseToQueueAfterCompletionOfThisOne = QueuedAbilityUse.DeserializeFrom(InputBuffer);

        outputAbilityUse.TargetDungeonID = InputBuffer.ReadInt32();
        outputAbilityUse.TargetDungeonNodeID = InputBuffer.ReadInt32();
        outputAbilityUse.TargetMissionID = InputBuffer.ReadInt32();
        outputAbilityUse.AffectedWeakspotIndex = InputBuffer.ReadInt32();
        outputAbilityUse.TargetMacrogameEnvironmentalThreatID = InputBuffer.ReadInt32();
        outputAbilityUse.EnvironmentalThreatAttackProfileIndex = InputBuffer.ReadInt32();
        outputAbilityUse.FloatMagnitude = InputBuffer.ReadFloat();
        outputAbilityUse.TargetEntityType = (GameEntityType)InputBuffer.ReadInt32();
        outputAbilityUse.UsingDevDebugOverride = InputBuffer.ReadBool();
        // The debug override is honoured only when the receiving game is in developer mode.
        // Otherwise the received true is discarded.
        if (outputAbilityUse.UsingDevDebugOverride && !Game.Instance.IsDeveloperMode)
            outputAbilityUse.UsingDevDebugOverride = false;
        outputAbilityUse.TargetPlayerAccountID = InputBuffer.ReadInt32();
        outputAbilityUse.SpawnDirectlyOnPoint = InputBuffer.ReadBool();
        outputAbilityUse.AdminCommandType = (AdminCommandType)InputBuffer.ReadInt32();

        // Each optional group is read only when its flag bit was set by the writer, in the same
        // order they were written.
        if ((packed & QueuedAbilityUseField.TargetTimePeriod) != 0)
            outputAbilityUse.TargetTimePeriod = (TimePeriod)InputBuffer.ReadInt32();

        if ((packed & QueuedAbilityUseField.NPCIDList) != 0)
        {
            outputAbilityUse.NPCIDs = new List<long>();
            // The count is written only for non-empty lists, so it is at least 1 here.
            int count = InputBuffer.ReadInt32();
            for ( int i = 0; i < count; i++ )
            {
                outputAbilityUse.NPCIDs.Add( InputBuffer.ReadInt64() );
            }
        }

        if ( (packed & QueuedAbilityUseField.TextInterjectionFields) != 0 )
        {
            outputAbilityUse.TextInterjectionType = (TextInterjectionType)InputBuffer.ReadInt32();
            outputAbilityUse.TextInterjectionTargetName = InputBuffer.ReadString();
            outputAbilityUse.TextInterjectionTargetPortraitEntityType = (GameEntityType)InputBuffer.ReadInt32();
            outputAbilityUse.TextInterjectionTargetPortraitEntityIndex = InputBuffer.ReadInt32();
        }

        if ((packed & QueuedAbilityUseField.TargetGenderOrdinal) != 0)
            outputAbilityUse.TargetGenderOrdinal = InputBuffer.ReadInt32();

        if ((packed & QueuedAbilityUseField.CreatedByEntityCreatedByMessageID) != 0)
            outputAbilityUse.CreatedByEntityCreatedByMessageID = InputBuffer.ReadInt32();

        if ((packed & QueuedAbilityUseField.WorldResyncData) != 0)
            outputAbilityUse.WorldResyncData = WorldResyncData.DeserializeFrom(InputBuffer);
        
        // Reading the result is guarded by a game-wide marker. It must be null on entry, or an
        // exception is thrown. It is set to this use while the result is read, and the finally
        // block clears it even if reading fails.
        if (InputBuffer.ReadBool())
        {
            if (Game.Instance.IsInAbilityDeserializationOrProcessing != null)
                throw new Exception("AbilityUseResult.DeserializeFrom called from within ability deserialization or processing");
            Game.Instance.IsInAbilityDeserializationOrProcessing = outputAbilityUse;
            try
            {
                outputAbilityUse.Result = AbilityUseResult.DeserializeFrom(outputAbility.TypeData, InputBuffer);
            }
            finally
            {
                Game.Instance.IsInAbilityDeserializationOrProcessing = null;
            }
        }
        return outputAbilityUse;
    }

    /// <summary>
    /// Resolves chunk and entities, then takes one of three paths. Uses that are already processed,
    /// or in single player, are run and, on the server, relayed. Unprocessed uses on the server are
    /// run and broadcast. Unprocessed uses on a client may run locally and are then requested from
    /// the server. Returns false only when the ability asks to defer; rejections and assertion
    /// cases return true.
    /// </summary>
    public bool TryExecute()
    {
        AbilityTypeData Data = this.Ability.GetEffectiveTypeData();
        AbilityMultiplayerModelType Model = AbilityMultiplayerModelType.NotSet;
        // In single player the model stays NotSet, so none of the model switches below match
        // anything.
        if ( Game.Instance.ProcessMode != ProcessMode.SinglePlayer )
            Model = this.Ability.GetEffectiveMultiplayerModelType();

        Chunk Chunk = null;
        // The chunk is looked up only with both IDs set, and the lookup is asked to keep the chunk
        // alive.
        if ( ExecutionContextChunkID >= 0 && ExecutionContextRegionID >= 0 )
        {
            Chunk = World.Instance.GetChunkByPrimaryKeyID(ExecutionContextChunkID, ExecutionContextRegionID, Keepalive: true);
            if ( Chunk == null )
            {
                // A missing chunk rejects the use on the server, or when the ability cannot move a
                // player entity between chunks. Otherwise the use continues with Chunk null.
                if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerServer || !Data.CanActuallyChangeWhichChunkAPlayerEntityIsIn )
                {
                    // The log is skipped when rejection messages are suppressed, or when the
                    // missing chunk is the one this process last dropped from memory.
                    if(!Data.SuppressRejectedAbilityUseMessages && ExecutionContextChunkID != World.Instance.IDOfLastChunkDumpedFromMemoryAsClientNonSim)
                        ZenmevelDebugging.ZenmevelDebugLog( "QueuedAbilityUse.Execute:rejected " + this.Ability.TypeData.RawType.ToString() + " due to ExecutionContextChunkID " + ExecutionContextChunkID + " not found (last dropped was "
                            + World.Instance.IDOfLastChunkDumpedFromMemoryAsClientNonSim + ") " + Game.Instance.ProcessMode, Verbosity.Silent );
                    return true; 
                }
            }
        }
        
        GameEntity UsingEntity = null;
        // Entity lookup order: the chunk first, then any player's controlled entity, then, for
        // abilities that can have macrogame consequences, an NPC descriptor. If all three fail,
        // the use is rejected.
        if ( UsingEntityID > 0 )
        {
            if ( Chunk != null )
            {
                UsingEntity = Chunk.GetEntityByPrimaryKeyID( UsingEntityID );
            }
            if ( UsingEntity == null )
            {
                // This fallback finds player-controlled entities even when Chunk is null or does
                // not hold the entity.
                for ( int i = 0; i < World.Instance.AllPlayerAccounts.Count; i++ )
                {
                    PlayerAccount Account = World.Instance.AllPlayerAccounts[i];
                    
                    if (Account.CurrentlyControlledEntity == null) 
                        continue;
                    
                    if (Account.CurrentlyControlledEntity.PrimaryKeyID == UsingEntityID)
                    {
                        UsingEntity = Account.CurrentlyControlledEntity;
                        break;
                    }
                }
            }

            if (UsingEntity == null && Data.CanHaveMacrogameConsequences)
            {
                NPCStateDescriptor UsingDescriptor = World.Instance.FindDescriptorForNPC(UsingEntityID);
                if (UsingDescriptor != null)
                    UsingEntity = UsingDescriptor.Entity;
            }

            if ( UsingEntity == null )
            {
                if (!Data.SuppressRejectedAbilityUseMessages)
                    ZenmevelDebugging.ZenmevelDebugLog("QueuedAbilityUse.Execute:rejected " + this.Ability.TypeData.RawType.ToString() + " due to usingEntityID " + UsingEntityID + " not found:" + (Chunk != null) + " " + Game.Instance.ProcessMode, Verbosity.Silent);
                return true; 
            }
        }
        
        GameEntity TargetEntity = null;
        // Target lookup: the chunk first, then an NPC descriptor only for abilities that target
        // NPCs or talking to them. If not found, the use is rejected.
        if ( TargetEntityID > 0 )
        {
            if ( Chunk != null )
            {
                TargetEntity = Chunk.GetEntityByPrimaryKeyID( TargetEntityID );
            }

            if ( TargetEntity == null && (Data.IsUsedToTargetTalkingToNPC || Data.CanBeUsedToTargetNPC))
            {
                NPCStateDescriptor UsingDescriptor = World.Instance.FindDescriptorForNPC(TargetEntityID);
                if (UsingDescriptor != null)
                    TargetEntity = UsingDescriptor.Entity;
            }

            if ( TargetEntity == null )
            {
                if ( !Data.SuppressRejectedAbilityUseMessages )
                {
                    // Rejections for a missing target are logged only in developer mode, unlike
                    // the other rejection logs.
                    if(Game.Instance.IsDeveloperMode)
                        ZenmevelDebugging.ZenmevelDebugLog("QueuedAbilityUse.Execute:rejected " + this.Ability.TypeData.RawType.ToString() + " due to targetEntityID " + TargetEntityID + " not found. " + Game.Instance.ProcessMode, Verbosity.Silent);
                }
                return true;
            }
        }
        // Single player always takes this branch. In multiplayer it is taken only for uses marked
        // as already processed, such as ones received from elsewhere.
        if(HasAlreadyBeenProcessed || Game.Instance.ProcessMode == ProcessMode.SinglePlayer ) //if it's already been handled, or if we're in single player (which handles everything inline)
        {
            // A server should not get already-processed uses for client-only or server-processed
            // models. These are asserted in developer mode and dropped. Preprocess models fall
            // through and are run here.
            if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerServer )
            {
                switch ( Model )
                {
                    case AbilityMultiplayerModelType.ProcessOnClientOnly:
                        if ( Game.Instance.IsDeveloperMode )
                            ZenmevelDebugging.ProcessAssertionFailure("QueuedAbilityUse.TryExecute: ProcessMode==MultiplayerServer but Model==ProcessOnClientOnly! (" + this.Ability.TypeData.RawType + ")");
                        return true;
                    case AbilityMultiplayerModelType.MustBeRequestedByServerProcessOnServerPlaybackOnClients:
                    case AbilityMultiplayerModelType.MayBeRequestedByClientOrServerProcessOnServerPlaybackOnClients:
                    case AbilityMultiplayerModelType.MustBeRequestedByClientProcessOnServerPlaybackOnClients:
                        if ( Game.Instance.IsDeveloperMode )
                            ZenmevelDebugging.ProcessAssertionFailure("QueuedAbilityUse.TryExecute: ProcessMode==MultiplayerServer, Model==(prefix)ProcessOnServerEchoToClients, but was already processed on client! (" + this.Ability.TypeData.RawType + ")");
                        return true;
                }
            }
            // A client-only use should never arrive as already processed, so it is dropped.
            if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerClient )
            {
                switch ( Model )
                {
                    case AbilityMultiplayerModelType.ProcessOnClientOnly:
                        if ( Game.Instance.IsDeveloperMode )
                            ZenmevelDebugging.ProcessAssertionFailure("QueuedAbilityUse.TryExecute: ProcessMode==MultiplayerClient and Model==ProcessOnClientOnly but was already processed! (" + this.Ability.TypeData.RawType + ")");
                        return true;
                }
            }

            // Only single player creates a fresh result here. In multiplayer this branch reuses
            // the result already attached to the use.
            if(Game.Instance.ProcessMode == ProcessMode.SinglePlayer)
                this.Result = AbilityUseResult.CreateNew();
            
            // Runs the ability with the resolved entities. Either entity may be null when its ID
            // was not above zero.
            AbilityUseResultType Result = this.Ability.TryExecute( UsingEntity, TargetEntity, this, this.Result );

            if ( Result == AbilityUseResultType.DeferExecution )
                return false;

            // Here an unset result type throws, while the other branches only assert and return
            // true.
            if ( this.Result.ResultType == AbilityUseResultType.Unknown )
                throw new Exception("QueuedAbilityUse.Execute: SinglePlayer case: Ability.Execute (" + this.Ability.TypeData.RawType + ") did not populate this.Result.ResultType!");

            // After running an already-processed use, the server relays it unless the type data
            // marks it as not for remote clients. The originating connection is skipped.
            if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerServer )
            {
                if ( !this.Ability.GetEffectiveTypeData().ShouldNotBeSentToRemoteClients )
                {
                    ZenmevelSerializationBuffer Buffer = ZenmevelSerializationBuffer.AcquireTemporaryBuffer();
                    try
                    {
                        this.SerializeTo( Buffer );
                        // With no chunk, or when all clients must process it, the use goes to
                        // every player. Otherwise it goes only to players in the chunk.
                        if ( Chunk == null || this.Ability.GetEffectiveTypeData().MustBeProcessedByAllClients )
                            World.Instance.ServerOnlySendToAllPlayersExcept(
                                NetworkMessageType.C_NotifyOfAbilityUse,
                                Buffer,
                                this.CameFromMultiplayerClientConnectionIndex );
                        else
                            Chunk.ServerOnlySendToAllPlayersInChunkExcept(
                                NetworkMessageType.C_NotifyOfAbilityUse,
                                Buffer,
                                this.CameFromMultiplayerClientConnectionIndex );
                    }
                    finally
                    {
                        ZenmevelSerializationBuffer.ReleaseTemporaryBuffer();
                    }
                }
            }
        }
        else //otherwise, do the actual ability use and then serialize and send it out to everyone
        {
            // Only the models listed below may be run by the server on its own initiative. Any
            // other model is asserted and dropped.
            if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerServer )
            {
                //First, check to see if this model is even appropriate for this branch
                switch ( Model )
                {
                    case AbilityMultiplayerModelType.MustBeRequestedByServerProcessOnServerPlaybackOnClients:
                    case AbilityMultiplayerModelType.MayBeRequestedByClientOrServerProcessOnServerPlaybackOnClients:
                    case AbilityMultiplayerModelType.MustBeRequestedByClientProcessOnServerPlaybackOnClients:
                    case AbilityMultiplayerModelType.PreprocessOnClientOrServerPlaybackOnServerAndRemoteClients:
                        break; //fine, do it below
                    default:
                        //otherwise however...
                        if ( Game.Instance.IsDeveloperMode )
                            ZenmevelDebugging.ProcessAssertionFailure("QueuedAbilityUse.TryExecute: ProcessMode==MultiplayerServer, Model!=MayBeRequestedByClientOrServerProcessOnServerEchoToClients or MustBeRequestedByServerProcessOnServerEchoToClients, but was requested by server! (" + this.Ability.TypeData.RawType + ")");
                        return true; //false would cause an infinite loop
                }
                
                // A fresh result is created for each server run, so results from earlier attempts
                // are not reused.
                this.Result = AbilityUseResult.CreateNew();
                AbilityUseResultType Result = this.Ability.TryExecute( UsingEntity, TargetEntity, this, this.Result );

                if ( Result == AbilityUseResultType.DeferExecution )
                    return false;
                
                if ( this.Result.ResultType == AbilityUseResultType.Unknown )
                {
                    if ( Game.Instance.IsDeveloperMode )
                        ZenmevelDebugging.ProcessAssertionFailure("QueuedAbilityUse.Execute: MultiplayerServer case: Ability.Execute (" + this.Ability.TypeData.RawType + ") did not populate this.Result.ResultType!");
                    return true;
                }
                
                // Uses whose execution hit an exception are never broadcast.
                if ( this.Result.ResultType == AbilityUseResultType.ExceptionOccurredDoNotEchoUnderAnyCircumstances )
                    return true;

                // Uses that can queue a chunk switch, or that must not reach remote clients, are
                // sent only to the account controlling the acting entity, if any.
                if ( this.Ability.GetEffectiveTypeData().CanQueueProcessChunkSwitchAbilityUse || this.Ability.GetEffectiveTypeData().ShouldNotBeSentToRemoteClients )
                {
                    //We don't need any check for the entity being in a chunk and sent to the other clients above, because the Transport Service ability (and similar) handle cross-chunk movement
                    PlayerAccount Account = World.Instance.GetPlayerControllingEntity( UsingEntity );
                    if ( Account != null )
                    {
                        ZenmevelSerializationBuffer Buffer = ZenmevelSerializationBuffer.AcquireTemporaryBuffer();
                        try
                        {
                            this.SerializeTo( Buffer );
                            Account.ServerOnlySendMessageToThisAccount( NetworkMessageType.C_NotifyOfAbilityUse, Buffer );
                        }
                        finally
                        {
                            ZenmevelSerializationBuffer.ReleaseTemporaryBuffer();
                        }
                    }
                }
                else
                {
                    int intendedRecipient = -1;
                    // The result may send a chunk to one intended recipient and return that
                    // account. Its connection is then excluded from the broadcast below; -1
                    // excludes nobody.
                    PlayerAccount intendedRecipientAccount = this.Result.SendChunkToIntendedRecipientAndReturnThatRecipient(UsingEntity, this);
                    if ( intendedRecipientAccount != null )
                        intendedRecipient = intendedRecipientAccount.CurrentConnectionIndex;
                    
                    ZenmevelSerializationBuffer Buffer = ZenmevelSerializationBuffer.AcquireTemporaryBuffer();
                    try
                    {
                        this.SerializeTo( Buffer );

                        // Per-account loop used when there is no chunk or all clients must process
                        // the use. It skips disconnected accounts, the intended recipient, and,
                        // for region-wide abilities, players outside TargetRegionID.
                        if ( Chunk == null || this.Ability.GetEffectiveTypeData().MustBeProcessedByAllClients )
                        {
                            for ( int i = 0; i < World.Instance.AllPlayerAccounts.Count; i++ )
                            {
                                PlayerAccount Account = World.Instance.AllPlayerAccounts[i];
                                if ( Account.CurrentConnectionIndex < 0 )
                                    continue; //don't send to disconnected players
                                if ( Account.CurrentConnectionIndex == intendedRecipient ) //don't send the original
                                    continue;
                                //This last bit covers also sending to all players in region
                                if (this.Ability.GetEffectiveTypeData().ShouldBeSentToAllPlayersInRegion)
                                {
                                    // A player is kept only if it controls an entity in a chunk
                                    // whose region equals TargetRegionID. Players with no
                                    // controlled entity or no current chunk are skipped.
                                    if (!(Account.CurrentlyControlledEntity != null && Account.CurrentlyControlledEntity.CurrentChunk != null &&
                                        Account.CurrentlyControlledEntity.CurrentChunk.RegionPrimaryKeyID == this.TargetRegionID))
                                        continue;
                                }
                                Account.ServerOnlySendMessageToThisAccount( NetworkMessageType.C_NotifyOfAbilityUse, Buffer );
                            }
                        }
                        else
                            Chunk.ServerOnlySendToAllPlayersInChunkExcept( NetworkMessageType.C_NotifyOfAbilityUse, Buffer, intendedRecipient );
                    }
                    finally
                    {
                        ZenmevelSerializationBuffer.ReleaseTemporaryBuffer();
                    }
                }
            }
            //CLIENT CASE 2: send off any abilities that are set to be requested by clients
            else if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerClient ) //not SP or MPS and not handled
            {
                // Before requesting anything, the client checks its authority. Without permission
                // to request uses for the acting entity, only monster melee attacks the client may
                // issue as AI commands get through. A target that needs targeting permission must
                // also grant it. A refusal returns true.
                if (UsingEntity != null && !UsingEntity.GetRoleOfThisProcessInSimulatingThisEntity().GetMayRequestAbilityUsesForThisEntity() &&
                    (!Data.IsMonsterMeleeAttackForNetworkingPurposes || !UsingEntity.GetRoleOfThisProcessInSimulatingThisEntity().GetMayIssueMeleeAttackAICommandsForThisEntity()))
                {
                    if (Game.Instance.IsDeveloperMode)
                        ZenmevelDebugging.ZenmevelDebugLog("QueuedAbilityUse.TryExecute:refused to send " + this.Ability.TypeData.RawType.ToString() + " because this client's role (" + UsingEntity.GetRoleOfThisProcessInSimulatingThisEntity()
                            + ") in processing the using entity (#" + UsingEntity.PrimaryKeyID + ", player account " + (UsingEntity.GetAssociatedPlayerAccount() == null ? "null" : (UsingEntity.GetAssociatedPlayerAccount().PlayerPrimaryKeyID.ToString())) + ") does not grant authority to initiate ability uses", Verbosity.Silent);
                    return true; //return true to avoid infinite loops
                }
                else if (TargetEntity != null && !Data.DoesNotRequireTargetingPermissionNetworkingPurposes && !TargetEntity.GetRoleOfThisProcessInSimulatingThisEntity().GetMayRequestAbilityUsesTargetingThisEntity())
                {
                    if (Game.Instance.IsDeveloperMode)
                        ZenmevelDebugging.ZenmevelDebugLog("QueuedAbilityUse.TryExecute:refused to send " + this.Ability.TypeData.RawType.ToString() + " because this client's role (" + TargetEntity.GetRoleOfThisProcessInSimulatingThisEntity()
                            + " in processing the target entity (#" + TargetEntity.PrimaryKeyID + ", player account " + (TargetEntity.GetAssociatedPlayerAccount() == null ? "null" : (TargetEntity.GetAssociatedPlayerAccount().PlayerPrimaryKeyID.ToString())) + ") does not grant authority to initiate abilities uses targeting it", Verbosity.Silent);
                    return true; //return true to avoid infinite loops
                }
                
                // Preprocess models and client-only run the ability locally first. Every other
                // model leaves execution to the server and only sends the request.
                switch ( Model )
                {
                    case AbilityMultiplayerModelType.PreprocessOnClientPlaybackOnServerAndRemoteClients:
                    case AbilityMultiplayerModelType.ProcessOnClientOnly:
                    case  AbilityMultiplayerModelType.PreprocessOnClientOrServerPlaybackOnServerAndRemoteClients:
                        //on client, this branch does the actual work of processing the ability, since it runs on the client
                        this.Result =  AbilityUseResult.CreateNew();
                        AbilityUseResultType Result = this.Ability.TryExecute( UsingEntity, TargetEntity, this, this.Result );
                        if ( Result == AbilityUseResultType.DeferExecution )
                            return false;
                        
                        if ( this.Result.ResultType == AbilityUseResultType.Unknown )
                        {
                            if ( Game.Instance.IsDeveloperMode )
                                ZenmevelDebugging.ProcessAssertionFailure("QueuedAbilityUse.Execute: MultiplayerClient process-on-client-first case: Ability.Execute (" + this.Ability.TypeData.RawType + ") did not populate this.Result.ResultType!");
                            return true;
                        }

                        if ( this.Result.ResultType == AbilityUseResultType.ExceptionOccurredDoNotEchoUnderAnyCircumstances )
                            return true; //in this case, don't do any actual sends to the server

                        break;
                    
                    default: //other branches do it on the server, so do nothing at all here on the client but send the message
                        break;
                }

                // Client-only uses never reach the server. All other models send an
                // S_RequestAbilityUse message.
                if ( Model != AbilityMultiplayerModelType.ProcessOnClientOnly ) //if ProcessOnClientOnly, don't send to the server at all
                {
                    ZenmevelSerializationBuffer Buffer = ZenmevelSerializationBuffer.AcquireTemporaryBuffer();
                    try
                    {
                        this.SerializeTo( Buffer );
                        // The flag is set only for models the server processes, and only when this
                        // client is the one that queued the use.
                        if ( !( Model == AbilityMultiplayerModelType.PreprocessOnClientPlaybackOnServerAndRemoteClients ||
                             Model == AbilityMultiplayerModelType.PreprocessOnClientOrServerPlaybackOnServerAndRemoteClients ||
                             SendingPlayerAccountID != Game.Instance.LocalPlayerAccount.PlayerPrimaryKeyID ) )
                        {
                            IsWaitingOnResponseFromServer = true;
                        }
                        // The request is sent before the camera flag is set. If sending throws,
                        // the flag stays unset and the temporary buffer is still released.
                        NetworkClientWrapper.Instance.SendMessageToServer( NetworkMessageType.S_RequestAbilityUse, Buffer.ToString() );

                        //If we're about to queue an ability use which could cause a chunk transition, we want to take control of the camera.
                        //We also want to stop camera from moving until we get the response from the server that the transition has occured.
                        if (Game.Instance.RunStatus != RunStatus.GameStart && 
                            this.UsingEntityID == Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID && 
                            this.Ability.GetEffectiveTypeData().CanQueueProcessChunkSwitchAbilityUse)
                        {
                            Game.Instance.IsClientWaitingForResponseToSentChunkTransitionQueueingAbilityMessage = true;
                        }
                    }
                    finally
                    {
                        ZenmevelSerializationBuffer.ReleaseTemporaryBuffer();
                    }
                }
            }
        }
        return true;
    }
    
    /// <summary>
    /// Has an effect only when a result is attached, and passes the call on to it.
    /// </summary>
    public void CleanupAfterUse()
    {
        if ( Result != null )
            Result.CleanupAfterUse();
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class Ability {
	public AbilityTypeData TypeData;


	public List<OngoingConditionType> Modifiers = null;
	
	bool hasPlayedSoundEffect = false;

	bool hasTriggeredFadeOut = false;

	private Ability() {}
	public static Ability Create(AbilityTypeData TypeData) {
		return new Ability() {
			TypeData = TypeData
		};
	}

    public static Ability Create(AbilityType Type) {
        return new Ability() {
            TypeData = AbilityTypeData.Lookup[(int) Type]
        };
    }

    public static Ability CreateItemRelated(AbilityType Type) {
        return new Ability() {
            TypeData = AbilityTypeData.Lookup[(int)Type]
        };
    }

	//this is just to be faster than comparing raw types every time
	public bool GetIsSameAbilityAs(Ability OtherAbility) {
		// Only the raw type counts; modifiers and other state are ignored.
		if ( this.TypeData.RawType != OtherAbility.TypeData.RawType ) return false;
		return true;
	}

	/// <summary>
	/// Returns true when the ability may go ahead now. It returns false only while a fade-out is
	/// pending, so callers retry until it reports true.
	/// </summary>
	bool HasFadedOut(GameEntity UsingEntity, bool ForceUseMainMenuBackground, bool MakeEntityInvincible, AbilityUseResult Result ) {
		if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerServer ) {
			return true;
		} else if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerClient && !Result.IsBeingGeneratedByThisProcess ) {
			return true;
		} else if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerClient &&
			( Game.Instance.IsInAbilityDeserializationOrProcessing == null || Game.Instance.IsInAbilityDeserializationOrProcessing.Ability.TypeData.BaseType != AbilityType.WithdrawFromTimeBeforeChunkTransition ) ) {
			return true;
		} else if ( Game.Instance.IsCrossChunkEffectExit ) {
            hasTriggeredFadeOut = true;
            return false;
		} else {
			// The flag makes the fade queue only once per ability instance; a later call goes on
			// to return true.
			if (!hasTriggeredFadeOut) {
				hasTriggeredFadeOut = true;

				if (Game.Instance.ProcessMode != ProcessMode.MultiplayerServer && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity == UsingEntity) {
                    // Queued cross-chunk effects are cleared so the new fade-out is the only one
                    // in the queue.
                    if (Game.Instance.QueuedCrossChunkEffects.Count > 0) Game.Instance.QueuedCrossChunkEffects.Clear();
					Chunk UseChunk = ForceUseMainMenuBackground ? null : Game.Instance.GetChunkOfAudioVisualRelevance( false );
					Game.Instance.AddQueuedCrossChunkEffect(new CrossChunkEffect(UseChunk, true));
					return false;
				}
			}
		}
		return true;
	}
	
    public AbilityUseResultType TryExecute( GameEntity UsingEntity, GameEntity TargetEntity, QueuedAbilityUse QueuedAbilityUse, AbilityUseResult Result ) {
        //if we're the author of the ability use, results are designed to communciate useful information upon return 
        if (Result.IsBeingGeneratedByThisProcess) {
            Result.ResultType = AbilityUseResultType.Unknown;
        }
        //if we're just playing back effects, don't expect results, and instead expect to be populated with information
        else {
            // Playback needs the author's result to compare with, so an unset result here cannot
            // be checked.
            if (Result.ResultType == AbilityUseResultType.Unknown) throw new Exception("Ability.TryExecute:" + TypeData.RawType + ": IsActuallySimulatingThisAsChunkOwner is false but Result.ResultType has not been populated!");
        }
        //process the skill
        AbilityUseResultType UseResultType = TryExecuteInner(UsingEntity, TargetEntity, QueuedAbilityUse, Result);

        //if it was processed by the author of the skill, let us finally populate the result object, if not, check to make sure our playback produced the same results as the generator, otherwise report no result
        if (Result.IsBeingGeneratedByThisProcess) Result.ResultType = UseResultType; else if(Result.ResultType != UseResultType) {
            // Some result types may come back from playback in place of the author's result
            // without it being treated as a mismatch; which ones is set per ability type.
            bool IsExceptionForIncomprehensibleReasons = TypeData.ResultTypesThatDoNotRepresentBugsIfPlaybackReturnsThemInsteadOfWhatGenerationReturned.Contains(UseResultType);
            if (!IsExceptionForIncomprehensibleReasons) {

                if (Game.Instance.IsDeveloperMode) ZenmevelDebugging.ProcessAssertionFailure("Ability.TryExecute:"+TypeData.RawType + ": client's result type '"+ UseResultType + "' does not match owner's result type '" +Result.ResultType + "'");
                // A mismatch is reported with this type so the result is not echoed onward.
                return AbilityUseResultType.ExceptionOccurredDoNotEchoUnderAnyCircumstances; //this it to tell the pump to not bother with this result.
            }
        }
        return Result.ResultType;
    }
}

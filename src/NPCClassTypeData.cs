/*
 * Builds one static data record per NPCClassType, holding power limits, movement rates, a
 * localized name and sprite images. Initialize fills Lookup once for every value from None up to
 * Length - 1, so callers can index it by (int)ClassType. None gets zero stats, no name and no
 * images. For real classes the constructor loads a 27-frame sheet and splits it into three banks
 * of nine images.
 */
using System;
using UnityEngine;

public class NPCClassTypeData {
	public NPCClassType Type;
	public int StartingPower = 0;
	public int MaxPower = 0;
	public int BaseMovementRate = 0;
	public int ExtraMovementRatePerSwampCastle = 0;
	public IGameImage UnrecruitedImage = null;
	public IGameImage[] NormalImagesByPower = null;
	public IGameImage[] MovingImagesByPower = null;
	public IGameImage[] WoundedImagesByPower = null;

	/// <summary>
	/// Null for every slot until Initialize runs; NPCAllyData reads StartingPower and MaxPower from
	/// here.
	/// </summary>
	public static NPCClassTypeData[] Lookup = new NPCClassTypeData[(int)NPCClassType.Length];
	private static bool HasInitialized = false;

	public string Name = "";

	public NPCClassTypeData( NPCClassType Type ) {
		this.Type = Type;

		string AnimatorName = "";
		switch( this.Type ) {
			case NPCClassType.None:
			case NPCClassType.Length:
				break;
			case NPCClassType.Scout:
				this.StartingPower = 2;
				this.MaxPower = 4;
				this.BaseMovementRate = 12;
				this.ExtraMovementRatePerSwampCastle = 4;
				AnimatorName = "NPCScout";
				break;
			case NPCClassType.Skirmisher:
				this.StartingPower = 3;
				this.MaxPower = 7;
				this.BaseMovementRate = 8;
				this.ExtraMovementRatePerSwampCastle = 3;
				AnimatorName = "NPCNormal";
				break;
			case NPCClassType.Soldier:
				this.StartingPower = 4;
				this.MaxPower = 9;
				this.BaseMovementRate = 6;
				this.ExtraMovementRatePerSwampCastle = 2;
				AnimatorName = "NPCSoldier";
				break;
			default:
				ZenmevelDebugging.TellTheDeveloper( "NPCClassTypeData.ctor: no switch case defined for enum value '" + this.Type.ToString() + "'!" );
				break;
		}

		// None and Length leave AnimatorName empty, so they skip the language lookup and all image
		// loading.
		if ( AnimatorName != "" ) {
			this.Name = Language.Current.GetValue("NPCClass_" + this.Type);
			this.UnrecruitedImage = Game.Instance.LoadImage( "Misc/" + AnimatorName + "ToRecruit", 32, CompressionType.None, TextureWrapMode.Clamp );
			this.NormalImagesByPower = new IGameImage[9];
			this.MovingImagesByPower = new IGameImage[9];
			this.WoundedImagesByPower = new IGameImage[9];
			// Frames 0-8 fill the normal bank, 9-17 the wounded bank and 18-26 the moving bank;
			// nine slots match the largest MaxPower set here, 9.
			OtherAnimator Animator = OtherAnimator.Create( "Misc/" + AnimatorName, 27, false, 10f, CompressionType.None, TextureWrapMode.Clamp, 32, SpriteDict.d256, true );
			for ( int i = 0; i < 9; i++ ) {
				NormalImagesByPower[i] = Animator.Images[i];
				WoundedImagesByPower[i] = Animator.Images[9 + i];
				MovingImagesByPower[i] = Animator.Images[18 + i];
			}
		}
	}
	
	public static void Initialize() {
		// Later calls return at once, so the images are loaded only once.
		if ( HasInitialized ) return;
		HasInitialized = true;

		NPCClassTypeData Data;
		for ( NPCClassType Type = NPCClassType.None; Type < NPCClassType.Length; Type++ ) {
			Data = new NPCClassTypeData( Type );
			Lookup[(int)Type] = Data;
		}
	}
}

public partial class GameEntityTypeStaticObjectSubData {
    public OtherAnimator[][] AnimatorsByRegionStatus;
    public void SetHSVIfNeeded(UnityRenderer R) {
        // When UseIceAgeHue is false, the renderer's NextHueShift is left unchanged.
        if (UseIceAgeHue) R.NextHueShift = TileLayerTypeData.IceAgeHue;
    }
}


/// <summary>
/// Holds one entrance as a rectangle relative to a building and turns it into world positions by
/// adding the building's current location to its X and Y. Instances come only from Create, since
/// the constructor is private. GetAbsoluteCenterPoint returns the moved rectangle's center, and
/// GetSpawnPoint returns its bottom-center point with an argument of -1.
/// </summary>
public class EntranceDefinition {
        public ZenmevelRectangle RelativeFootprint;

        #region constructors
        private EntranceDefinition()
        {
        }

        public static EntranceDefinition Create( ZenmevelRectangle RelativeFootprint )
        {
            return new EntranceDefinition() { RelativeFootprint = RelativeFootprint };
        }

        #endregion

        public ZenmevelPoint GetAbsoluteCenterPoint( GameEntity BuildingEntity )
        {
            ZenmevelRectangle AbsRect = this.RelativeFootprint;
            AbsRect.X += BuildingEntity.CurrentLocation.X;
            AbsRect.Y += BuildingEntity.CurrentLocation.Y;
            return AbsRect.CalculateCenterPoint();
        }

        public ZenmevelPoint GetSpawnPoint( GameEntity BuildingEntity )
        {
            ZenmevelRectangle AbsRect = this.RelativeFootprint;
            AbsRect.X += BuildingEntity.CurrentLocation.X;
            AbsRect.Y += BuildingEntity.CurrentLocation.Y;
            //move us up one more to just AFTER the entrance
            return AbsRect.CalculateBottomCenterPoint( -1 );
        }
        
}

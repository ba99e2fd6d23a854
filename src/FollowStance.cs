/// <summary>
/// Names five follow stances, from None through creator and monsters to anyone.
/// </summary>
public enum FollowStance {
    None,

    FollowsCreator,

    FollowsMonsters,

    FollowsIAmOnThePlayerTeam,
    FollowsAnyone,
}

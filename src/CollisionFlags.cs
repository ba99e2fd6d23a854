/// <summary>
/// Options for a collision check; combined with bitwise OR.
/// </summary>
[System.Flags]
public enum CollisionFlags {
    None = 0,
    IgnoreCharactersWhenWeAreBothCharactersOrMonsters = 1,
    IgnoreMonstersWhenWeAreBothCharactersOrMonsters = 2,
    IgnoreGhostlyConstraints = 4,
    KeepsCheckingEvenAfterFoundEntityToCollideWith = 8,
    IgnoreEntitiesThatAreHavingTheirMovementPlayedBack = 16,
}

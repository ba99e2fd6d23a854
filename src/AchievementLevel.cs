/// <summary>
/// Medal level of an achievement, shown by AchievementsWindow.
/// </summary>
public enum AchievementLevel {
    Bronze,
    Silver,
    Gold,
}

/// <summary>
/// Has a single member, FriendlyNPC=0, so an unset value already means FriendlyNPC.
/// </summary>
public enum MacrogameRequestForEntityGenerationType : int {
  FriendlyNPC=0
}

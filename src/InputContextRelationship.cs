/// <summary>
/// How two input contexts relate; None=0 is the default, with no Length member.
/// </summary>
public enum InputContextRelationship : int {
  None=0,
  Overrides=1,
  OverridedBy=2
  
}

/*
 * Declares what a drawable game image offers: a material chosen per shader type and immediate-draw
 * flag, its texture and load state, sprite sizes, sorting and rotation flags, and calls to repair
 * or unload the texture.
 */
using UnityEngine;

public interface IGameImage {
  int ID { get; }
  Material GetMaterial(FinalShaderType ShaderType, bool IsForImmediateDraw);
  Texture2D GetTexture();
  bool CheckIfNeedsToLoad();
  bool IsImmuneToOverallRotations { get; set; }
  bool IsTextureReady { get; }
  bool ShouldSkipSortingBasedOnShader { get; set; }
  bool ShouldInvertSortingBasedOnDrawOrder { get; set; }
  int SpriteWidth { get; }
  int SpriteHalfWidth { get; }
  int SpriteHeight { get; }
  int SpriteHalfHeight { get; }
  string ImageDisplayName { get; }
  void TryToRepairMissingTexture();
  void UnloadTexture();
  TextureWrapMode WrapMode { get; }
}

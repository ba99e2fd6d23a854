/*
 * Declares skew calls that rewrite bounds, four side offsets or a vertex array in place through
 * ref parameters.
 */
using UnityEngine;

public interface IZenmevelSkews {
  void CalculateSkews();
  void SkewBoundingValues(ref float x, ref float y, ref float right, ref float bottom);
  void SkewOffsetValues(ref int OffsetWest, ref int OffsetNorth, ref int OffsetEast, ref int OffsetSouth);
  void SkewVertices(ref Vector3[] vertices, float width, float height);
}

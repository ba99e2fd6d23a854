// Stand-in for Vectrosity's VectorLine (outside line-drawing code the engine project compiled in): a line's
// points, colour, width and type, with a colour and half-thickness for each segment. Nothing is drawn.
using UnityEngine;

public class VectorLine {
	internal string name;
	public Vector2[] points2;
	internal Color color;
	internal float lineWidth;
	internal LineType lineType;

	/// <summary>Per-segment colours as set, and as last applied by Vector.UpdateLineColors.</summary>
	internal Color[] segmentColors;
	internal Color[] appliedSegmentColors;
	internal float[] segmentHalfThicknesses;

	public VectorLine (string lineName, Vector2[] linePoints, Color color, float width, LineType lineType) {
		name = lineName;
		points2 = linePoints;
		this.color = color;
		lineWidth = width;
		this.lineType = lineType;

		// A discrete line pairs its points into separate segments; a continuous one joins each point to the next.
		int segments = lineType == LineType.Discrete ? linePoints.Length / 2 : System.Math.Max (linePoints.Length - 1, 0);
		segmentColors = new Color[segments];
		appliedSegmentColors = new Color[segments];
		segmentHalfThicknesses = new float[segments];
		for (int i = 0; i < segments; i++) {
			segmentColors[i] = color;
			appliedSegmentColors[i] = color;
			segmentHalfThicknesses[i] = width / 2f;
		}
	}
}

// Stand-in for Vectrosity's Vector (outside line-drawing code the engine project compiled in): sets the colours
// and thicknesses a VectorLine keeps. A renderer, so drawing does nothing.
using UnityEngine;

public class Vector {
	/// <summary>The colour waits until UpdateLineColors unless applyNow is set.</summary>
	public static void SetColorForLine (VectorLine line, int index, Color color, bool applyNow) {
		line.segmentColors[index] = color;
		if (applyNow)
			line.appliedSegmentColors[index] = color;
	}

	public static void SetHalfThicknessOfLine (VectorLine line, int index, float halfThickness) {
		line.segmentHalfThicknesses[index] = halfThickness;
	}

	public static void UpdateLineColors (VectorLine line) {
		System.Array.Copy (line.segmentColors, line.appliedSegmentColors, line.segmentColors.Length);
	}

	public static void DrawLine (VectorLine line) {
	}

	public static void DestroyLine (ref VectorLine line) {
		line = null;
	}
}

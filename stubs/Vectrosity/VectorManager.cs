// Stand-in for Vectrosity's VectorManager (outside line-drawing code the engine project compiled in): the lines
// registered for visibility tracking, each with the RefInt that holds its place in the list. Nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class VectorManager {
	static readonly List<VectorLine> lines = new List<VectorLine> ();
	static readonly List<Transform> transforms = new List<Transform> ();
	static readonly List<RefInt> objectNumbers = new List<RefInt> ();

	public static void VisibilitySetup (Transform thisTransform, VectorLine line, out RefInt objectNum) {
		objectNum = new RefInt (lines.Count);
		lines.Add (line);
		transforms.Add (thisTransform);
		objectNumbers.Add (objectNum);
	}

	public static void DrawArrayLine2 (int i) {
	}

	/// <summary>The entries after the removed one move down a place, and their RefInts follow them.</summary>
	public static void VisibilityRemove (int objectNumber) {
		if (objectNumber < 0 || objectNumber >= lines.Count) return;
		lines.RemoveAt (objectNumber);
		transforms.RemoveAt (objectNumber);
		objectNumbers.RemoveAt (objectNumber);
		for (int i = objectNumber; i < objectNumbers.Count; i++)
			objectNumbers[i].i = i;
	}
}

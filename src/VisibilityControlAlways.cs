/*
 * Registers a VectorLine with VectorManager's visibility tracking in Setup and draws it once.
 * OnDestroy unregisters it and destroys the line, guarded so it runs only once.
 */
using UnityEngine;

[AddComponentMenu ("Vectrosity/VisibilityControlAlways")]
public class VisibilityControlAlways : MonoBehaviour {
	
	RefInt				m_objectNumber;
	VectorLine			vectorLine;

	public RefInt objectNumber {
		get {return m_objectNumber;}
	}

	public void Setup (VectorLine line) {
		VectorManager.VisibilitySetup (transform, line, out m_objectNumber);
		VectorManager.DrawArrayLine2 (m_objectNumber.i);
		vectorLine = line;
	}

	bool destroyed = false;
	void OnDestroy () {
		if (destroyed) return;
		destroyed = true;
		VectorManager.VisibilityRemove (m_objectNumber.i);
		Vector.DestroyLine (ref vectorLine);
	}
}

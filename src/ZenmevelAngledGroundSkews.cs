/*
 * Holds four corner Y skews for an angled ground quad and applies them to its vertices in
 * SkewVertices; the other skew methods leave their arguments unchanged. Equals compares all four
 * skews.
 */
using UnityEngine;

public class ZenmevelAngledGroundSkews : IZenmevelSkews
{
	public int NWYSkew;

	public int SWYSkew;

	public int NEYSkew;

	public int SEYSkew;

	public ZenmevelAngledGroundSkews(int NWYSkew, int SWYSkew, int NEYSkew, int SEYSkew)
	{
		this.NWYSkew = NWYSkew;
		this.SWYSkew = SWYSkew;
		this.NEYSkew = NEYSkew;
		this.SEYSkew = SEYSkew;
	}

	public override bool Equals(object obj)
	{
		if (obj == null || !(obj is ZenmevelAngledGroundSkews))
		{
			return false;
		}
		ZenmevelAngledGroundSkews other = (ZenmevelAngledGroundSkews)obj;
		return this.NWYSkew == other.NWYSkew && this.SWYSkew == other.SWYSkew && this.NEYSkew == other.NEYSkew && this.SEYSkew == other.SEYSkew;
	}

	public override int GetHashCode()
	{
		return base.GetHashCode();
	}

	public void CalculateSkews()
	{
	}

	public void SkewBoundingValues(ref float x, ref float y, ref float right, ref float bottom)
	{
	}

	public void SkewOffsetValues(ref int OffsetWest, ref int OffsetNorth, ref int OffsetEast, ref int OffsetSouth)
	{
	}

	/// <summary>
	/// vertices needs at least four entries, which land top-left, bottom-left, bottom-right and
	/// top-right. Each corner moves by its own skew on both axes. With width 100, height 50 and
	/// NWYSkew 5, vertex 0 goes to (5, 45); with SEYSkew 5, vertex 2 goes to (105, -5).
	/// </summary>
	public void SkewVertices(ref Vector3[] vertices, float width, float height)
	{
		vertices[0].x = this.NWYSkew;
		vertices[0].y = height - this.NWYSkew;
		vertices[0].z = 0f;
		vertices[1].x = -this.SWYSkew;
		vertices[1].y = -this.SWYSkew;
		vertices[1].z = 0f;
		vertices[2].x = 0f + width + this.SEYSkew;
		vertices[2].y = -this.SEYSkew;
		vertices[2].z = 0f;
		vertices[3].x = 0f + width - this.NEYSkew;
		vertices[3].y = height - this.NEYSkew;
		vertices[3].z = 0f;
	}
}

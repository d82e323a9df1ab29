// Stand-in for Vectrosity (absent): a line keeps its points and colour; drawing counts the draws.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Vectrosity
{
	public class VectorLine
	{
		public List<Vector2> points2 = new List<Vector2>();
		public Color color = Color.white;
		public int drawCount;

		public void Draw() { drawCount++; }
	}

	public class VectorObject2D : RawImage
	{
		public VectorLine vectorLine = new VectorLine();

		public void ClearMesh() { vectorLine.points2.Clear(); }
	}
}

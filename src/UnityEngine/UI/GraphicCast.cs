/*
 * Graphic whose mesh is always cleared, so it renders nothing visible.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UnityEngine.UI
{
	public class GraphicCast : Graphic
	{
		protected override void OnPopulateMesh( VertexHelper vh )
		{
			vh.Clear();
		}
	}
}

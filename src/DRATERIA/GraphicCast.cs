/*
 * UI Graphic that clears its generated mesh, so it draws nothing while still acting as a raycast
 * target.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DRATERIA
{
    /// <summary>
    /// <para>当たり判定だけ行う</para>
    /// </summary>
    public class GraphicCast : Graphic
    {
        protected override void OnPopulateMesh(VertexHelper vh)
        {
            base.OnPopulateMesh(vh);
            vh.Clear();
        }
    }
}

/*
 * Draws nothing: it clears the mesh the base fills, yet remains a UI Graphic that raycasts can
 * hit.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CommonLibrary
{
    public class GraphicCast : Graphic
    {
        protected override void OnPopulateMesh(VertexHelper vh)
        {
            base.OnPopulateMesh(vh);

            vh.Clear();
        }
    }
}

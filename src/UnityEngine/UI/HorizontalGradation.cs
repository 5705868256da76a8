/*
 * Mesh effect that tints a UI graphic's vertices from leftColor to rightColor, with the blend
 * shifted by Offset. ModifyMesh applies it only while the component is active. Simple images and
 * non-Image graphics colour each quad's corners, Sliced images use horizontal position across the
 * whole mesh, and other image types are left unchanged.
 */
namespace UnityEngine.UI
{
    /// <summary>
    /// 左右方向のグラデーションを付けるエフェクトです。
    /// </summary>
    public class HorizontalGradation : BaseMeshEffect
    {
        [Range(-1.5f, 1.5f)]
        [SerializeField]
        float Offset;

        [SerializeField]
        Color leftColor = Color.white;

        [SerializeField]
        Color rightColor = Color.white;

        void ModifyVertices(VertexHelper vh)
        {
            var image = graphic as Image;
            if (image != null && image.type != Image.Type.Simple)
            {
                if (image.type == Image.Type.Sliced)
                {
                    ModifySliceVertices(vh);
                }
            }
            else
            {
                ModifySimpleVertices(vh);
            }
        }

        void ModifySimpleVertices(VertexHelper vh)
        {
            int rightIndexA, rightIndexB;
            if (graphic is Text)
            {
                // Within each group of four vertices, these two corner indices get blend 1 and the
                // other two get 0.
                rightIndexA = 1;
                rightIndexB = 2;
            }
            else
            {
                rightIndexA = 2;
                rightIndexB = 3;
            }

            var vertex = new UIVertex();
            for (var i = 0; i < vh.currentVertCount; i++)
            {
                vh.PopulateUIVertex(ref vertex, i);
                var corner = i % 4;
                var rate = (corner == rightIndexA || corner == rightIndexB) ? 1f : 0f;
                // Color.Lerp clamps its t, so an Offset of 1 or more turns every vertex
                // rightColor, and -1 or less turns every vertex leftColor.
                vertex.color = Color.Lerp(leftColor, rightColor, rate + Offset);
                vh.SetUIVertex(vertex, i);
            }
        }

        void ModifySliceVertices(VertexHelper vh)
        {
            var vertex = new UIVertex();
            vh.PopulateUIVertex(ref vertex, 0);
            var left = vertex.position.x;
            // The x of vertex 0 and of vertex 27 serve as the left and right edges; a vertex
            // midway between them gets rate 0.5.
            vh.PopulateUIVertex(ref vertex, 27);
            var right = vertex.position.x;
            var width = right - left;

            for (var i = 0; i < vh.currentVertCount; i++)
            {
                vh.PopulateUIVertex(ref vertex, i);
                var rate = (vertex.position.x - left) / width;
                vertex.color = Color.Lerp(leftColor, rightColor, rate + Offset);
                vh.SetUIVertex(vertex, i);
            }
        }

        public override void ModifyMesh(VertexHelper vh)
        {
            if (!IsActive())
            {
                return;
            }
            ModifyVertices(vh);
        }
    }
}

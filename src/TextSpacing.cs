/*
 * Widens text letter spacing by editing the UI mesh. Each character is shifted right in proportion
 * to its index, and the shifted positions are written back into the VertexHelper.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

[AddComponentMenuAttribute("UI/Effects/TextSpacing")]
public class TextSpacing : BaseMeshEffect

{
    public float _textSpacing = 1;

    public override void ModifyMesh(VertexHelper vh)
    {

        if (!IsActive() || vh.currentVertCount == 0)
        {
            return;
        }
        List<UIVertex> vertexList = new List<UIVertex>();
        vh.GetUIVertexStream(vertexList);
        int count = vh.currentIndexCount;
        // The stream holds 6 vertices per character. Starting at 6 leaves the first character in
        // place, and character n moves by n times the spacing.
        for (int i = 6; i < count; i++)
        {
            UIVertex uiVertex = vertexList[i];
            uiVertex.position += new Vector3(_textSpacing * (i / 6), 0, 0);
            vertexList[i] = uiVertex;
            if (i % 6 <= 2)
            {
                // A character's quad stores 4 vertices. Stream slots 0–2 map to vertices 0–2 and
                // slot 4 maps to vertex 3. For example, i=10 is character 1, slot 4, which gives
                // vertex 7.
                vh.SetUIVertex(uiVertex, (i / 6 * 4 + i % 6));
            }
            if (i % 6 == 4)
            {
                vh.SetUIVertex(uiVertex, (i / 6 * 4 + i % 6 - 1));
            }
        }
    }
}

/*
 * Animates the child arcs in a loop: each one slides left while growing, then jumps back to x 120
 * at its starting size.
 */
using UnityEngine;

public class MatchViewArcs : MonoBehaviour
{
    private RectTransform[] matchArcArray;
    private float incremental = 75f;
    void Start()
    {
        matchArcArray = GetComponentsInChildren<RectTransform>();
    }

    void Update()
    {
        // Index 0 is this object's own RectTransform and stays still. At 150 units per second, an
        // arc takes 1.8 s to go from 120 to -150.
        for (int i = 1; i < matchArcArray.Length; i++)
        {
            matchArcArray[i].anchoredPosition = new Vector2(matchArcArray[i].anchoredPosition.x - 2 * incremental * Time.deltaTime, 0);
            matchArcArray[i].sizeDelta = new Vector2(matchArcArray[i].rect.width + incremental * Time.deltaTime, matchArcArray[i].rect.height + 3.9691358f * incremental * Time.deltaTime);
            if (matchArcArray[i].anchoredPosition.x <= -incremental * 2)
            {
                matchArcArray[i].anchoredPosition = new Vector2(120, 0);
                matchArcArray[i].sizeDelta = new Vector2(65.56f, 260.22f);
            }
        }
    }
}

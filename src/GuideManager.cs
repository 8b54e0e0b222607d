/*
 * Lazily instantiates one guide item prefab under the tagged canvas the first time guideItem is
 * read, then caches it. IsGuideItemExist checks that cache without creating anything, and Reset
 * destroys the object and clears the cache.
 */
using UnityEngine;

public class GuideManager : MonoBehaviour
{
    GuideItem _guideItem;
    public GuideItem guideItem
    {
        get
        {
            // Unity's overloaded null check also treats a destroyed item as null, so the next read
            // instantiates a fresh one.
            if (_guideItem == null)
            {
                _guideItem = InstantiateItem();
            }

            return _guideItem;
        }
    }

    public bool IsGuideItemExist
    {
        get
        {
            return _guideItem != null;
        }
    }

    GuideItem InstantiateItem()
    {
        string prefabPath = "Prefabs/UI/Guide/GuideItem";
        Transform transCanvasRoot = GameObject.FindGameObjectWithTag("Canvas").transform;
        GameObject guideItemPrefab = MiraResLoader.LoadOneObject_Base(prefabPath) as GameObject;
        GameObject guideItemGO = Instantiate(guideItemPrefab, transCanvasRoot);
        return guideItemGO.GetComponent<GuideItem>();
    }

    public void Reset() {
        if (_guideItem != null){
            Destroy(_guideItem.gameObject);
            _guideItem = null;
        }
    }
}

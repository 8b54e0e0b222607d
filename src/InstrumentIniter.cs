/*
 * Reskins a UI hierarchy for one instrument from an asset bundle that holds a JSON config, an
 * optional sprite atlas and prefabs or textures. Reset builds a default bundle path from the
 * instrument and the GameObject name. Awake applies the config once when GlobalData.CurrInstrument
 * matches, and InitByCurrInstrument can apply it again later. The static InitGameObjectByConfig
 * does the work: it loads the bundle, finds the config and atlas, walks the "configs" entries to
 * move transforms, set sprites, textures, sizes and colours or spawn prefabs, then queues the
 * bundle for unloading.
 */
using SimpleJson;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.U2D;
using UnityEngine.UI;

public class InstrumentIniter : MonoBehaviour
{
    /// <summary>
    /// Relative path handed to ResLoader.LoadBundle. Reset fills it as
    /// "&lt;instrument&gt;/configs/&lt;object name&gt;" in lower case, so Guitar on an object named
    /// TopBar gives "guitar/configs/topbar".
    /// </summary>
    [SerializeField] string configBundle;
    /// <summary>
    /// 是否在Awake就进行初始化
    /// </summary>
    [HideInInspector]
    public bool InitedInAwake;
    /// <summary>
    /// Awake and InitByCurrInstrument act only when this value equals GlobalData.CurrInstrument.
    /// </summary>
    [SerializeField] Instrument Instrument = Instrument.Guitar;

    private void Reset()
    {
        // When other InstrumentIniter components already sit on this GameObject, this one takes
        // the largest of their instrument values plus 10. If the others hold 0 and 10, this one
        // gets 20, which is above every existing value.
        var inits = gameObject.GetComponents<InstrumentIniter>();
        if (inits != null && inits.Length > 1)
        {
            int maxId = 0;
            foreach (var init in inits)
            {
                if (init == this) continue;
                if (maxId < (int)init.Instrument)
                    maxId = (int)init.Instrument;
            }
            Instrument = (Instrument)(maxId + 10);
        }
        // Built after the instrument value is settled, so the path uses the adjusted value.
        configBundle = string.Format("{0}/configs/{1}", this.Instrument, this.gameObject.name).ToLower();
    }

    private void Awake()
    {
        // The flag is a public serialized field, so a copy made by Instantiate from an already
        // initialised object carries true and does not apply the config again.
        if (InitedInAwake)
            return;
        // Skips components for other instruments and components whose bundle path was never
        // filled.
        if (GlobalData.CurrInstrument != this.Instrument || string.IsNullOrEmpty(configBundle))
            return;
        InitGameObjectByConfig(transform, configBundle);
        InitedInAwake = true;
    }
    /// <summary>
    /// Reapplies whenever the instrument matches, with no check of InitedInAwake or an empty path,
    /// so each call loads the bundle again.
    /// </summary>
    public void InitByCurrInstrument()
    {
        if (GlobalData.CurrInstrument == this.Instrument)
        {
            InitGameObjectByConfig(transform, configBundle);
        }
    }

    /// <summary>
    /// parent is the root that "self" and the child paths in the config are resolved against.
    /// </summary>
    public static void InitGameObjectByConfig(Transform parent, string relabundlePath)
    {
        var _bundle = ResLoader.LoadBundle(relabundlePath);

        var allNames = _bundle.GetAllAssetNames();

        JsonNode json = null;

        SpriteAtlas atlas = null;

        // Scans every asset name; if several end in .json or .spriteatlas, the last one listed is
        // kept.
        for (int i = 0; i < allNames.Length; i++)
        {
            var name = allNames[i];
            if (name.EndsWith(".json"))
            {
                TextAsset asset = _bundle.LoadAsset(name) as TextAsset;
                json = JsonNode.Parse(asset.text);
            }
            else if (name.EndsWith(".spriteatlas"))
            {
                atlas = _bundle.LoadAsset(name) as SpriteAtlas;
            }
        }

        // Each entry in "configs" describes one transform; without such an array nothing is
        // changed before the bundle is released.
        JsonArray array = json["configs"] as JsonArray;
        if (array != null)
        {
            for (int i = 0; i < array.Count; i++)
            {
                JsonNode node = array[i] as JsonNode;
                var source = (string)node["source"];
                // "self" targets parent itself; any other value is a Transform.Find path, so
                // "Panel/Icon" finds Icon under the child Panel.
                Transform source_transform = source == "self" ? parent : parent.Find(source);

                // Logs and skips the entry on a missing transform.
                if (source_transform == null)
                {
                    Logger.Log("debug", "source is null:" + source);
                    continue;
                }

                // Each axis is overridden only when its key exists, so an entry with only
                // "localPosition.y": 40 keeps x and z and sets y to 40.
                Vector3 localposition = source_transform.localPosition;

                if (node["localPosition.x"] != null)
                {
                    localposition.x = (float)node["localPosition.x"];
                }
                if (node["localPosition.y"] != null)
                {
                    localposition.y = (float)node["localPosition.y"];
                }
                if (node["localPosition.z"] != null)
                {
                    localposition.z = (float)node["localPosition.z"];
                }
                source_transform.localPosition = localposition;

                // Objects with a Graphic are restyled; objects without one can instead receive an
                // instantiated prefab.
                Graphic graphic = source_transform.GetComponent<Graphic>();
                if (graphic != null)
                {
                    if (node["target"] != null)
                    {
                        string str = (string)node["target"];
                        // "empty" and "null" clear the image. Any other name looks up an atlas
                        // sprite for an Image, or loads a texture of that name from the bundle for
                        // any other Graphic.
                        if (str == "empty" || str == "null")
                        {
                            if (graphic is Image)
                                (graphic as Image).sprite = null;
                            else
                                (graphic as RawImage).texture = null;
                        }
                        else if (graphic is Image)
                            (graphic as Image).sprite = atlas.GetSprite(str);
                        else
                            (graphic as RawImage).texture = _bundle.LoadAsset(str) as Texture;
                    }
                    JsonNode size = node["size"];
                    if (size != null)
                    {
                        // "native" sizes the graphic to its content. Otherwise size is an object
                        // with x and y, so {"x":120,"y":80} gives a sizeDelta of (120, 80).
                        if (size == "native")
                        {
                            graphic.SetNativeSize();
                        }
                        else
                        {
                            graphic.rectTransform.sizeDelta = new Vector2((float)size["x"], (float)size["y"]);
                        }
                    }
                    if (node["color"] != null)
                    {
                        string html = (string)node["color"];
                        Color color;
                        // A missing '#' is added, so "FF0000" and "#FF0000" both parse to red;
                        // strings that don't parse leave the colour unchanged.
                        if (ColorUtility.TryParseHtmlString(html.StartsWith("#") ? html : ("#" + html), out color))
                        {
                            graphic.color = color;
                        }
                    }
                }
                else
                {
                    string target = (string)node["target"];
                    // A missing target or a name absent from the bundle skips the entry; loaded
                    // assets that are not GameObjects are ignored.
                    Object t_obj = target == null ? null : _bundle.LoadAsset(target);
                    if (t_obj == null)
                        continue;
                    if (t_obj is GameObject)
                    {
                        GameObject t_go = Instantiate(t_obj as GameObject);
                        // Removes the suffix Instantiate appends, so the copy keeps the prefab's
                        // name.
                        t_go.name = t_go.name.Replace("(Clone)", string.Empty);
                        RectTransform t_rect = t_go.GetComponent<RectTransform>();
                        // SetParent keeps the world position by default, so size, scale, rotation
                        // and local position are reset after parenting to put the copy at the
                        // parent's origin.
                        t_rect.SetParent(source_transform);
                        t_rect.sizeDelta = Vector2.zero;
                        t_rect.localScale = Vector3.one;
                        t_rect.localRotation = Quaternion.identity;
                        t_rect.localPosition = Vector3.zero;
                        // The optional siblingIndex reorders the copy among its new siblings,
                        // which sets its draw order in the UI.
                        if (node["siblingIndex"] != null)
                        {
                            int siblingIndex = (int)node["siblingIndex"];
                            t_rect.SetSiblingIndex(siblingIndex);
                        }
                    }
                }
            }
        }

        // Queued for unloading only after the loop, because every entry may still load sprites,
        // textures or prefabs from this bundle.
        ResLoader.UnloadBundleLater(_bundle);

    }
}

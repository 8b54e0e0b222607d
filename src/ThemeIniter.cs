/*
 * Applies a per-instrument theme to a UI hierarchy from an asset bundle with a JSON config, a
 * sprite atlas and loadable assets. Reset derives a default instrument value and bundle path.
 * Awake applies the config once when GlobalData.CurrInstrument matches, and InitByCurrInstrument
 * applies it again on demand. The static InitGameObjectByConfig loads the bundle and reads its
 * "configs" entries to move transforms, restyle Image, RawImage and Text graphics or attach prefab
 * copies, then queues the bundle for unloading.
 */
using SimpleJson;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.U2D;
using UnityEngine.UI;

public class ThemeIniter : MonoBehaviour {
    /// <summary>
    /// Reset fills this as "&lt;instrument&gt;/configs/&lt;object name&gt;" in lower case for
    /// ResLoader.LoadBundle.
    /// </summary>
    [SerializeField] string configBundle;
    /// <summary>
    /// 是否在Awake就进行初始化
    /// </summary>
    [HideInInspector]
    public bool InitedInAwake;
    /// <summary>
    /// Awake and InitByCurrInstrument act only when this equals GlobalData.CurrInstrument.
    /// </summary>
    [SerializeField] Instrument Instrument = Instrument.Guitar;

    private void Reset() {
        var inits = gameObject.GetComponents<ThemeIniter>();
        // The count includes this component, so a lone ThemeIniter runs this too: maxId stays 0
        // and the value becomes 10. If others hold 10 and 20, it becomes 30.
        if (inits != null && inits.Length > 0) {
            int maxId = 0;
            foreach (var init in inits) {
                if (init == this) continue;
                if (maxId < (int)init.Instrument)
                    maxId = (int)init.Instrument;
            }
            Instrument = (Instrument)(maxId + 10);
        }
        configBundle = string.Format("{0}/configs/{1}", this.Instrument, this.gameObject.name).ToLower();
    }

    private void Awake() {
        // The flag is serialized, so a copy made by Instantiate from an already themed object
        // skips reapplying.
        if (InitedInAwake)
            return;
        // Skips other instruments and components with no bundle path.
        if (GlobalData.CurrInstrument != this.Instrument || string.IsNullOrEmpty(configBundle))
            return;
        InitGameObjectByConfig(transform, configBundle);
        InitedInAwake = true;
    }

    public void InitByCurrInstrument() {
        // Applies again on every matching call and ignores InitedInAwake, loading the bundle each
        // time.
        if (GlobalData.CurrInstrument == this.Instrument) {
            InitGameObjectByConfig(transform, configBundle);
        }
    }

    public static void InitGameObjectByConfig(Transform parent, string relabundlePath) {
        var _bundle = ResLoader.LoadBundle(relabundlePath);
        // A missing bundle is logged and the hierarchy is left untouched.
        if (_bundle == null) {
            Logger.Error("debug", "bundle null:" + relabundlePath);
            return;
        }

        var allNames = _bundle.GetAllAssetNames();

        JsonNode json = null;

        SpriteAtlas atlas = null;

        // If several assets end in .json or .spriteatlas, the last one listed is kept.
        for (int i = 0; i < allNames.Length; i++) {
            var name = allNames[i];
            if (name.EndsWith(".json")) {
                TextAsset asset = _bundle.LoadAsset(name) as TextAsset;
                json = JsonNode.Parse(asset.text);
            } else if (name.EndsWith(".spriteatlas")) {
                atlas = _bundle.LoadAsset(name) as SpriteAtlas;
            }
        }

        JsonArray array = json["configs"] as JsonArray;
        if (array != null) {
            for (int i = 0; i < array.Count; i++) {
                JsonNode node = array[i] as JsonNode;
                var source = (string)node["source"];
                // "self" is parent itself; anything else is a Transform.Find path below parent.
                Transform source_transform = source == "self" ? parent : parent.Find(source);

                // Logs and skips the entry on a missing transform.
                if (source_transform == null) {
                    Logger.Error("debug", "source not found:" + source);
                    continue;
                }

                Vector3 localposition = source_transform.localPosition;

                // Only the axes that are present are overridden, so an entry with just
                // "localPosition.x" keeps y and z.
                if (node["localPosition.x"] != null) {
                    localposition.x = (float)node["localPosition.x"];
                }
                if (node["localPosition.y"] != null) {
                    localposition.y = (float)node["localPosition.y"];
                }
                if (node["localPosition.z"] != null) {
                    localposition.z = (float)node["localPosition.z"];
                }
                source_transform.localPosition = localposition;

                Graphic graphic = source_transform.GetComponent<Graphic>();
                if (graphic != null) {
                    if (node["target"] != null) {
                        string str = (string)node["target"];
                        // "empty" and "null" clear the sprite or texture. Otherwise an Image takes
                        // an atlas sprite, a RawImage a bundle texture and a Text the string
                        // itself, and other graphics ignore the target.
                        if (str == "empty" || str == "null") {
                            if (graphic is Image)
                                (graphic as Image).sprite = null;
                            else
                                (graphic as RawImage).texture = null;
                        }
                        else if (graphic is Image)
                            (graphic as Image).sprite = atlas.GetSprite(str);
                        else if (graphic is RawImage)
                            (graphic as RawImage).texture = _bundle.LoadAsset(str) as Texture;
                        else if (graphic is Text)
                            (graphic as Text).text = str;
                    }
                    JsonNode size = node["size"];
                    if (size != null) {
                        // "native" sizes to content; otherwise x and y set sizeDelta directly, so
                        // {"x":64,"y":32} gives (64, 32).
                        if (size == "native") {
                            graphic.SetNativeSize();
                        }
                        else {
                            graphic.rectTransform.sizeDelta = new Vector2((float)size["x"], (float)size["y"]);
                        }
                    }
                    if (node["color"] != null) {
                        string html = (string)node["color"];
                        Color color;
                        // The '#' is added when missing, and a colour that fails to parse is
                        // skipped.
                        if (ColorUtility.TryParseHtmlString(html.StartsWith("#") ? html : ("#" + html), out color)) {
                            graphic.color = color;
                        }
                    }
                }
                else {
                    string target = (string)node["target"];
                    // An asset name absent from the bundle skips the entry; assets that are not
                    // GameObjects are ignored.
                    Object t_obj = _bundle.LoadAsset(target);
                    if (t_obj == null)
                        continue;
                    if (t_obj is GameObject) {
                        GameObject t_go = Instantiate(t_obj as GameObject);
                        // Drops the "(Clone)" suffix so the copy is named like its prefab.
                        t_go.name = t_go.name.Replace("(Clone)", string.Empty);
                        RectTransform t_rect = t_go.GetComponent<RectTransform>();
                        // Parenting keeps the world position by default, so the transform values
                        // are reset afterwards to centre the copy on the source.
                        t_rect.SetParent(source_transform);
                        t_rect.sizeDelta = Vector2.zero;
                        t_rect.localScale = Vector3.one;
                        t_rect.localRotation = Quaternion.identity;
                        t_rect.localPosition = Vector3.zero;
                        // The optional siblingIndex places the copy among its siblings and so sets
                        // its UI draw order.
                        if (node["siblingIndex"] != null) {
                            int siblingIndex = (int)node["siblingIndex"];
                            t_rect.SetSiblingIndex(siblingIndex);
                        }
                    }
                }
            }
        }

        // Released only after all entries are applied, since each one may still load assets from
        // the bundle.
        ResLoader.UnloadBundleLater(_bundle);
    }
}

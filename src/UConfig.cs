/*
 * Exposes settings from a Resources text asset named Config and builds bundle paths. Every
 * property read loads and parses that asset again, so nothing is cached between calls.
 */
using UnityEngine;
using SimpleJson;

public class UConfig{
    public static bool IsEditorMode = false;
    public static string BundlesPlatform = "android";
    public static string BundlesFolder = Application.persistentDataPath;
	public const string FileList = "__files.json";

    public static SimpleJson.JsonNode Config {
        get {
            TextAsset s = Resources.Load("Config") as TextAsset;
            return SimpleJson.Json.Parse(s.text);
        }    
    }

    public static SimpleJson.JsonNode GetServerConfig() {
        // The "Server" entry names another top-level key, whose node is returned; Config is loaded
        // and parsed twice in this method.
        string name = (string)Config["Server"];
        return Config[name];
    }

    public static SimpleJson.JsonNode BundleConfig {
        get {
			return Config["Bundle"];
        }
    }

    public static bool UseLocalBundle {
        get {
            return (bool)BundleConfig["UseLocalBundle"];
        }
    }

    public static bool EnableUpdate {
        get {
            return (bool)BundleConfig["EnableUpdate"];
        }
    }

	public static string GetLocalFileListPath() {
		// Joins the persistent data path with "__files.json".
		return string.Format("{0}/{1}", BundlesFolder, FileList);
    }
	
    public static string GetStreamingAssetsURL() {
		// Joins the streaming assets path with the platform folder, which is "android" unless
		// changed.
		return string.Format("{0}/{1}", Application.streamingAssetsPath, BundlesPlatform); 
    }
}

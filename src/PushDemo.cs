/*
 * A test screen drawn with Unity's immediate-mode GUI on every OnGUI pass: a title, a result label
 * and a grid of buttons that call the UMPush tag and alias methods. Each call is given a callback
 * that writes its outcome into str, and the label shows that text on the next repaint. The Escape
 * key loads the "Entry" scene, and the back button loads another scene.
 */
using UnityEngine;

public class PushDemo : MonoBehaviour {

    /// <summary>
    /// Shared between OnGUI and the push callbacks: a callback overwrites it, and the next OnGUI
    /// pass draws the new text.
    /// </summary>
    private string str = "result";
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        // GetKeyDown is true only in the frame the key goes down, so one press loads the scene
        // once.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.LoadLevel("Entry");
        }
	}

    public Texture2D texture;

    void OnGUI()
    {
        // w is used as the top y of the first button row, not as a width, and h is each row's
        // height. The rows therefore start at y = 200, 400 and 600.
        int w = 200;
        int h = 200;

        GUIStyle style = new GUIStyle();
        style.normal.background = null; //这是设置背景填充的
        style.normal.textColor = new Color(1f, 1f, 1f);   //设置字体颜色的
        style.fontSize = 120;  //字体大小


        GUI.Label(new Rect(Screen.width / 2 - 20, 0, Screen.width, 30), "U-Push", style);

        GUIStyle style1 = new GUIStyle();
        style1.normal.background = null; //这是设置背景填充的
        style1.normal.textColor = new Color(1f, 1f, 1f);   //设置字体颜色的
        style1.fontSize = 40;  //字体大小


        GUI.Label(new Rect(0, 100, Screen.width, 60), str, style1);


        GUIStyle st1 = new GUIStyle();
        st1.normal.background = null; //这是设置背景填充的
        st1.normal.textColor = new Color(1f, 1f, 1f);   //设置字体颜色的
        st1.fontSize = 80;  //字体大小


        // All three callbacks are built again on every OnGUI call. They only capture this instance
        // and write str.
        UMPush.AliasDelegate aliesDelegate =delegate(int stCode)
        {
            Debug.Log("xxxxxx  stCode");
            str = "stCode="+stCode;
        };
        // A status code of 200 shows the remaining count, for example "remain=3". Any other code
        // shows "fail".
        UMPush.RemainDelegate remainDelegate =delegate(int stCode, int remain)
        {
            if (stCode == 200)
            {
                Debug.Log("xxxxxx  remain="+remain);
                str = "remain="+remain;
            }
            else
            {
                str = "fail";
            }
        };

        // Overwrites str and then appends the tags in reverse order, each followed by spaces. For
        // example, {"a","b"} gives "success:b    a    ".
        UMPush.TagsDelegate tagsDelegate = delegate(string[] tags){
            str = "success:";
            for (int i = tags.Length - 1; i >= 0; i--)
            {
                str += tags[i] + "    ";
            }

            
        };


        // Buttons sit in two half-width columns. GUI.Button returns true only in the pass where
        // the click completes, so each click issues one call.
        if (GUI.Button(new Rect(0, w, Screen.width / 2, h), "add tag", st1))
        {
            Debug.Log("xxxxxx  AddTag");
            UMPush.AddTag("taggg", remainDelegate);
        }


        if (GUI.Button(new Rect(Screen.width / 2, w, Screen.width / 2, h), "del tag", st1))
        {
            UMPush.DelTag("taggg", remainDelegate);
        }



        if (GUI.Button(new Rect(0, w + h, Screen.width / 2, h), "Get Tags", st1))
        {
            UMPush.GetTag(tagsDelegate);
        }


        if (GUI.Button(new Rect(Screen.width / 2, w + h, Screen.width / 2, h), "Add Alias", st1))
        {
            UMPush.AddAlias("Alias", "type", aliesDelegate);
        }



        if (GUI.Button(new Rect(0, w + h * 2, Screen.width / 2, h), "Set Alias", st1))
        {
            UMPush.SetAlias("Alias Ex", "type", aliesDelegate);
        }


        if (GUI.Button(new Rect(Screen.width / 2, w + h * 2, Screen.width / 2, h), "Del Alias", st1))
        {
            UMPush.DelAlias("Alias ", "type", aliesDelegate);
        }



        // Anchored from the bottom of the screen, two row heights up, so it moves with screen
        // height rather than following the grid.
        if (GUI.Button(new Rect(0, Screen.height - h * 2, Screen.width / 2, h), "back", st1))
        {
            Application.LoadLevel("UmengDemo");
        }
    }
}

/*
 * On Awake, fills the sibling Text component with the StrRes entry for the serialized key.
 */
using UnityEngine;

public class LocalizedText : MonoBehaviour {

    [SerializeField]
    private int key;
    
    void Awake() {
        
        var txt = GetComponent<UnityEngine.UI.Text>();
        
        if (txt != null) {
            txt.text = StrRes.getText(key);
        }

    }
}

/*
 * Lets the user choose whether the recording goes along with a share. The toggle state is kept in
 * isUploadMp3, which the share panel reads, and the bg group is restyled to match it. Start
 * applies the selected look and subscribes OnToggle.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectShareMusic : MonoBehaviour {

	public Toggle toggle;
	public Image bg;
	private Button play;
	private AudioSource audioSource;
	public bool isUploadMp3 = true;

	// Use this for initialization
	void Start () {
		Color color1;
		string color1String = "F4F5F5FF";
		// TryParseHtmlString needs a leading '#', so one is added when it is missing; if parsing
		// fails the color stays unchanged.
		if (ColorUtility.TryParseHtmlString (color1String.StartsWith ("#") ? color1String : "#" + color1String, out color1)) {
			Image tgl = bg.transform.Find ("Select").GetComponent<Image> ();
			tgl.color = color1;
		}
		play = bg.gameObject.GetComponentInChildren<Button> ();
		audioSource = GetComponent<AudioSource>();
		isUploadMp3 = true;
		toggle.onValueChanged.AddListener (OnToggle);
	}

	public void OnToggle(bool b)
	{
		// Pausing first stops the preview whenever the choice changes.
		audioSource.Pause ();
		isUploadMp3 = b;
		Image[] btnImage;
		if (!b) {
			Color color1;
			string color1String = "BCBDBBFF";
			if (ColorUtility.TryParseHtmlString (color1String.StartsWith ("#") ? color1String : "#" + color1String, out color1)) {
				Image tgl = bg.transform.Find ("Select").GetComponent<Image> ();
				tgl.color = color1;
			}
			(play as Button).interactable = false;
			// GetComponentsInChildren also returns bg's own Image and the Select image just
			// recolored, so the whole group drops to half alpha; the other branch restores full
			// alpha.
			btnImage = bg.gameObject.GetComponentsInChildren<Image> ();
			for (int i = 0; i < btnImage.Length; i++) {
				Color color = btnImage [i].color;
				color.a = 0.5f;
				btnImage [i].color = color;
			}
		} 
		else {
			Color color1;
			string color1String = "F4F5F5FF";
			if (ColorUtility.TryParseHtmlString (color1String.StartsWith ("#") ? color1String : "#" + color1String, out color1)) {
				Image tgl = bg.transform.Find ("Select").GetComponent<Image> ();
				tgl.color = color1;
			}
			(play as Button).interactable = true;
			btnImage = bg.gameObject.GetComponentsInChildren<Image> ();
			for (int i = 0; i < btnImage.Length; i++) {
				Color color = btnImage [i].color;
				color.a = 1f;
				btnImage [i].color = color;
			}
		}
		Debug.Log ("-------------------------播放按钮当前状态：" + (play as Button).interactable);
	}
}

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The left button calls SharePanel.ResetUploadMp3 on the parent panel, which must exist above this
/// object, or Awake throws when it registers the listener.
/// </summary>
public class FailurePanel : MonoBehaviour
{
    [SerializeField] private Button leftButton;
    [SerializeField] private Button rightButton;
    private SharePanel share;

    private void Awake()
    {
        share = GetComponentInParent<SharePanel>();
        leftButton.onClick.AddListener(share.ResetUploadMp3);
        rightButton.onClick.AddListener(() => { gameObject.SetActive(false); });
    }
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
    }
}

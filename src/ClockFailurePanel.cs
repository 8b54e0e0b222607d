/*
 * Closes the dialog it sits on when its right button is clicked, after looking up the
 * ClockInSharePanel it is nested under.
 */
using UnityEngine;
using UnityEngine.UI;


public class ClockFailurePanel : MonoBehaviour
{
    [SerializeField] private Button leftButton;
    [SerializeField] private Button rightButton;
    private ClockInSharePanel share;

    private void Awake()
    {
        share = GetComponentInParent<ClockInSharePanel>();
        rightButton.onClick.AddListener(() => {
            gameObject.SetActive(false);
        });
    }
    // Start is called before the first frame update
    void Start()
    {
    }
}

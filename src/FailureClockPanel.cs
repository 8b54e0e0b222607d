/*
 * Retry dialog for the clock-in share panel: the left button reruns the parent's ResetUploadFile,
 * and the right button hides the dialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class FailureClockPanel : MonoBehaviour
{
    [SerializeField] private Button leftButton;
    [SerializeField] private Button rightButton;
    private ClockInSharePanel share;

    private void Awake()
    {
        share = GetComponentInParent<ClockInSharePanel>();
        leftButton.onClick.AddListener(share.ResetUploadFile);
        rightButton.onClick.AddListener(() => { gameObject.SetActive(false); });
    }
}

/*
 * Moves a highlight button to a target point and then pulses its inner circle until it is clicked.
 * Show tweens the button to the target and wires the click to restart cdRotate, reset the button
 * and run the caller's action. Update keeps the button non-interactable while it travels; once it
 * is within 0.002 units of the target, Update enables it and runs ZoomEffect every frame. Start
 * records the position and color that ResetButton restores.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class GuideClickButton : MonoBehaviour {
    [SerializeField] Button button;
    [SerializeField] Image innerCircle;
    [SerializeField] MiraRotate cdRotate;
    private Vector3 startPosition;
    private Color startColor;

    private Vector3 target;
    private Color color;

    private float moveSpeed = 0.5f;

    private float maxScale = 2f;
    private float minScale = 1f;
    private float zoomSpeed = 5f;
    private bool isMinToMax;
    private float colora = 1f;

    private bool isButtonMove = false;
    public void Show(Vector3 transPos , float radius,UnityAction action) {
        cdRotate.SetRotate(false);
        this.gameObject.SetActive(true);
        // The pulse starts from 0.3 times minScale, which is 0.3.
        innerCircle.transform.localScale = Vector3.one * minScale * (0.3f);
        
        // Earlier listeners are removed, so a click runs only the latest action.
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(() => { 
            cdRotate.SetRotate(true);
            ResetButton();
            action();
        });
        button.transform.DOMove(transPos, moveSpeed);
        target = transPos;
        color = innerCircle.color;
        isButtonMove = true;
        isMinToMax = true;
    }
    private void ResetButton() {
        transform.position = startPosition;
        innerCircle.color = startColor;
        innerCircle.transform.localScale = new Vector2(0.3f, 0.3f);
        isButtonMove = false;
    }

    private void ZoomEffect() {
        // Each frame the scale moves a zoomSpeed*deltaTime share of the remaining gap; at 60 fps
        // that is about 0.083. The direction flips once the scale is within 0.002 of 2 or of 1.
        if (isMinToMax) {
            innerCircle.transform.localScale = Vector2.Lerp(innerCircle.transform.localScale, Vector3.one * maxScale, zoomSpeed * Time.deltaTime * 1);
            color.a = Mathf.Lerp(0.2f, colora, zoomSpeed * Time.deltaTime * 1);
            innerCircle.color = color;
            if (Vector2.Distance(innerCircle.transform.localScale, maxScale * Vector3.one) < 0.002f) {
                isMinToMax = false;
                colora = 0.3f;
            }
        } else {
            innerCircle.transform.localScale = Vector2.Lerp(innerCircle.transform.localScale, Vector3.one * minScale, zoomSpeed * Time.deltaTime * 1);
            color.a = Mathf.Lerp( colora , 0.2f,zoomSpeed * Time.deltaTime * 1);
            innerCircle.color = color;
            if (Vector2.Distance(innerCircle.transform.localScale, minScale * Vector3.one) < 0.002f) {
                isMinToMax = true;
            }
        }
    }

    void Start() {
        startPosition = transform.position;
        startColor = innerCircle.color;
    }

    void Update() {
        if (Vector3.Distance(transform.position, target) < 0.002f) {
           
            button.interactable = true;
            ZoomEffect();
        } else if (isButtonMove) {
            button.interactable = false;
        }
    }
}

/*
 * Spins a UI element around its z axis every frame while the rotate flag is on.
 */
using UnityEngine;

public class MiraRotate : MiraElement
{
    RectTransform rect;

    [SerializeField]
    float speed = 30f;


    [SerializeField]
    bool	isRotate;

    void Awake()
    {
        rect = transform as RectTransform;
    }


    // Update is called once per frame
    void Update()
    {
        if (isRotate)
        {
            // Vector3.back makes it turn clockwise, at speed degrees per second.
            rect.Rotate(Time.deltaTime * speed * Vector3.back);
        }
    }

    public void SetRotate(bool isRotate)
    {
        this.isRotate = isRotate;
    }

}

using UnityEngine;

/// <summary>
/// Full-screen blocker that stops touches during scripted sequences (unlock effects, score counts).
/// </summary>
public class UIMask : MonoBehaviour
{
    private bool status;

    private void Awake()
    {
        // Hidden until SetStatus(true).
        gameObject.SetActive(status);
    }

    public void SetStatus(bool isActive)
    {
        status = isActive;
        gameObject.SetActive(isActive);
    }

    public bool IsActive()
    {
        return status;
    }
}

/*
 * Shows a per-string timing judgement sprite and plays particle effects from a shared pool, used
 * in rotation. ShowExpression picks the sprite for the judgement and places the image beside the
 * given roll only when the image first becomes visible. It also records that roll as the owner of
 * the string. HideExpression hides the image only if the same roll still owns it, so an earlier
 * roll cannot hide a later roll's judgement. Strings are numbered from 1, so string n uses slot
 * n-1 of expressions and rolls.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExpressionController : MonoBehaviour
{
    public Sprite miss;
    public Sprite early;
    public Sprite a_bit_early;
    public Sprite perfect;
    public Sprite a_bit_late;
    public Sprite late;
    public ParticleSystem[] effects;
    private int effectsIndex;
    public Image[] expressions;

    /// <summary>
    /// One owner roll per string slot, so guitarString must be 1 to 6.
    /// </summary>
    private Roll[] rolls = new Roll[6];

    private void Awake()
    {
        for (int i = 0; i < effects.Length; i++)
        {
            effects[i].Stop();
        }
    }
    private void Start()
    {
        for (int i = 0; i < expressions.Length; i++)
        {
            expressions[i].gameObject.SetActive(false);
        }
    }

    public void ShowExpression(int guitarString, ExpressionType expressionType, Roll roll)
    {
        Image expression = expressions[guitarString - 1];
        switch (expressionType)
        {
            case ExpressionType.a_bit_early:
                expression.sprite = a_bit_early;
                break;
            case ExpressionType.a_bit_late:
                expression.sprite = a_bit_late;
                break;
            case ExpressionType.early:
                expression.sprite = early;
                break;
            case ExpressionType.late:
                expression.sprite = late;
                break;
            case ExpressionType.miss:
                expression.sprite = miss;
                break;
            case ExpressionType.perfect:
                expression.sprite = perfect;
                break;
            default:
                break;
        }

        // Position is set only on first activation, so a sprite change while the image is visible
        // keeps it in place; a roll at y 100 puts it at (-180, 140).
        if (!expression.gameObject.activeSelf)
        {
            expression.gameObject.SetActive(true);
            expression.rectTransform.anchoredPosition = new Vector2(-180, roll.rollImageRTF.anchoredPosition.y + 40);
        }

        // Moving it to the last sibling draws it above the other expressions.
        expression.GetComponent<RectTransform>().SetAsLastSibling();
        rolls[guitarString - 1] = roll;
    }

    public void ShowEffects(int guitarString, Color effectColor, float duration, float posY)
    {
        Image expression = expressions[guitarString - 1];
        // Round-robin over the pool: with 3 effects, calls 0, 1, 2, 3 use slots 0, 1, 2, 0, so the
        // fourth call restarts the first effect.
        int index = effectsIndex % effects.Length;
        effects[index].GetComponent<RectTransform>().anchoredPosition = new Vector3(0, posY);
        var main = effects[index].main;
        main.startColor = effectColor;
        // Duration is changed only while the system is stopped, because Unity does not accept a
        // new duration on a playing system.
        if (!effects[index].isPlaying)
            main.duration = duration * 0.9f;
        effects[index].Play();
        effectsIndex++;
    }

    public void HideExpression(int guitarString, Roll roll)
    {
        // Reference comparison: a stale roll's hide call leaves a newer roll's expression visible.
        if (rolls[guitarString - 1] == roll)
        {
            Image expression = expressions[guitarString - 1];
            expression.gameObject.SetActive(false);
            rolls[guitarString - 1] = null;
        }
    }

    public void SetActive(bool isActive)
    {
        for (int i = 0; i < effects.Length; i++)
        {
            if (effects[i].isPlaying)
                effects[i].Stop();
        }
    }
}

/*
 * Draws one rating star as a yellow or white sprite. SetViewImmediate only swaps the sprite.
 * SetViewWithAnim acts only when its argument is true, adding the animator trigger, sound and
 * particles, so a false call leaves the star as it was. ResetStar turns the star white.
 */
using UnityEngine;
using UnityEngine.UI;

public class StarItem : MiraElement
{
	[Header("显示星星的图片")]
	[SerializeField]
	private Image image;

	[SerializeField]
	private Sprite yellowStar;

	[SerializeField]
	private Sprite whiteStar;

	[Header("星星出现的特效")]
	[SerializeField]
	private ParticleSystem starEffects;

	[SerializeField]
	private Animator animator;

	[Header("音效")]
	[SerializeField]
	private AudioClip starClip;

	public StarItem()
	{
	}

	public void SetViewImmediate(bool isPositive)
	{
		this.image.sprite = ((!isPositive) ? this.whiteStar : this.yellowStar);
	}

	public void SetViewWithAnim(bool isPositive)
	{
		if (isPositive)
		{
			this.image.sprite = this.yellowStar;
			this.animator.SetTrigger("Play");
			app.audioManager.PlaySFX(this.starClip);
			this.starEffects.Play();
		}
	}

	public void ResetStar()
	{
		this.image.sprite = this.whiteStar;
	}
}

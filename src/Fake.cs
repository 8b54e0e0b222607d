/*
 * A pooled message bubble that fades out as it crosses a timeline x position. SetFakeMessage
 * reinitialises a reused instance (parent, position, text, avatar) and sets isShow. Update then
 * compares the sum of its own and the container's anchored x with timeLinePosx. The fade window is
 * one bubble wide, or 90 units for success bubbles, and Destroy runs once the bubble has passed
 * the window. Destroy resets the visuals and returns the object to GameObjectPool. Avatars come
 * from the texture pool, and only the first bubble that meets a URL, as recorded by
 * FakeController, starts a download.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Fake : MonoBehaviour
{
    public FakeType fakeType;
    public RawImage avtarRawImage;
    public TextSizeByContent fakeMessage;
    public CanvasGroup canvasGroup;
    [HideInInspector]
    public bool isShow;
    private RectTransform rectRTF;
    private RectTransform fakesRTF;
    private float timeLinePosx;
    private Texture defaultTex;

    private RectTransform headImageRTF;
    private Vector2 headImageOriginSize;
    /// <summary>
    /// While hidden, Update skips only as many frames as count holds; SetFakeMessage sets it to 1,
    /// so after Destroy one frame is skipped and later frames run the position logic again.
    /// </summary>
    private int count = 1;

    private FakeController fakeController;

    /// <summary>
    /// Replaced by the tablature view's speed on each SetFakeMessage; success bubbles move left at
    /// four times this value per second.
    /// </summary>
    private float successFakeSpeed = 5f;

    public void SetFakeMessage(TablatureViewController tablatureViewController, Json_fake json_fake, RectTransform fakesRTF, float timeLinePosx, Vector2 pos)
    {
        // Captured on first use so that Destroy can restore the placeholder after a pooled avatar
        // was shown.
        if (defaultTex == null)
        {
            defaultTex = avtarRawImage.texture;
        }
        successFakeSpeed = tablatureViewController.speed;
        fakeMessage.SetText(json_fake.payload);
        canvasGroup.alpha = 1;
        this.fakesRTF = fakesRTF;
        this.timeLinePosx = timeLinePosx;

        if (rectRTF == null)
        {
            rectRTF = GetComponent<RectTransform>();
        }
        if (fakeController == null)
        {
            fakeController = fakesRTF.GetComponent<FakeController>();
        }
        rectRTF.SetParent(fakesRTF);
        // As first sibling it is drawn behind bubbles already in the container.
        rectRTF.SetAsFirstSibling();
        rectRTF.anchoredPosition3D = pos;
        rectRTF.localScale = Vector3.one;

        // The original head size is cached once, before Update resizes it, so Destroy can restore
        // it.
        if (headImageRTF == null)
        {
            headImageRTF = avtarRawImage.transform.parent.GetComponent<RectTransform>();
            headImageOriginSize = headImageRTF.sizeDelta;
        }
        if (!string.IsNullOrEmpty(json_fake.userAvatar))
        {
            Texture tex = GameObjectPool.Instance.GetTextureFromPool(json_fake.userAvatar);
            if (tex != null)
            {
                avtarRawImage.texture = tex;
            }
            else if (!fakeController.ContainsAvatarUrl(json_fake.userAvatar))
            {
                // ContainsAvatarUrl registers the URL on its first call, so only the first bubble
                // with a given URL downloads; the others keep the default texture.
                StartCoroutine("SetHeadImage", json_fake.userAvatar);
            }
        }

        isShow = true;
        count = 1;
    }

    private IEnumerator SetHeadImage(string avatarUrl)
    {
        WWW www = new WWW(avatarUrl);
        while (!www.isDone)
        {
            yield return null;
        }
        // The texture goes only into the pool; this bubble keeps its current texture, and a later
        // SetFakeMessage with the same URL picks it up.
        if (www.texture != null)
        {
            GameObjectPool.Instance.AddTextureToPool(avatarUrl, www.texture);
        }
    }

    public void SetAlpha(float alpha)
    {
        canvasGroup.alpha = alpha;
    }

    public void Destroy()
    {
        // Stopped by name to match the StartCoroutine call, so a pending download for this bubble
        // is abandoned.
        StopCoroutine("SetHeadImage");

        headImageRTF.localScale = Vector3.one;
        headImageRTF.sizeDelta = headImageOriginSize;
        avtarRawImage.gameObject.SetActive(true);
        rectRTF.anchoredPosition3D = Vector2.one;
        isShow = false;
        canvasGroup.alpha = 0;
        canvasGroup.interactable = true;
        canvasGroup.ignoreParentGroups = true;
        avtarRawImage.texture = defaultTex;
        transform.SetParent(GameObjectPool.Instance.transform);
        GameObjectPool.Instance.ReturnToPool(name, this.gameObject);
    }

    private void Update()
    {
        if (!isShow && count > 0)
        {
            count--;
            return;
        }

        // Bubble x plus container x is the value compared with timeLinePosx.
        float currentPosx = rectRTF.anchoredPosition.x + fakesRTF.anchoredPosition.x;
        float posxOffest = rectRTF.rect.width;
        if (fakeType == FakeType.Success)
        {
            posxOffest = 90;
        }
        // Success bubble with timeLinePosx 0: at x -45, alpha = 1 - 45/90 = 0.5 and the head grows
        // to 2.5 times its original size; below -90 the bubble is destroyed.
        if (currentPosx < timeLinePosx - posxOffest)
        {
            Destroy();
        }
        else if (currentPosx < timeLinePosx)
        {
            if (fakeType == FakeType.Success)
            {
                // The head still has its original size only on the first frame inside the window,
                // so the avatar is hidden then.
                if (headImageRTF.sizeDelta == headImageOriginSize)
                {
                    avtarRawImage.gameObject.SetActive(false);
                }
            }

            if (fakeType == FakeType.Fail)
            {
                // Fail bubbles fade from 0.2 to 0 across the window; halfway gives 0.1.
                canvasGroup.alpha = 0.2f - (timeLinePosx - currentPosx) / posxOffest * 0.2f;
            }
            else
            {
                canvasGroup.alpha = 1 - (timeLinePosx - currentPosx) / posxOffest;
                headImageRTF.sizeDelta = headImageOriginSize * 5 * (1 - canvasGroup.alpha);
            }
        }
        // Fail bubbles have no movement of their own here.
        if (fakeType == FakeType.Success)
        {
            rectRTF.anchoredPosition -= new Vector2(successFakeSpeed * Time.deltaTime * 4, 0);
        }
    }
}

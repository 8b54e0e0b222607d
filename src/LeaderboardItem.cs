/*
 * One row of the leaderboard list. Awake caches its avatar image, frame image and four text fields
 * by child name, and the owning panel then fills them through SetRankMessage, SetAvatar and, for
 * an unranked row, SetFontSize.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardItem : MonoBehaviour {
    private RawImage headRawImage;
    private Image touXiangKuangImage;
    private Text rankText;
    private Text nickNameText;
    private Text levelText;
    private Text scoreText;

    /// <summary>
    /// Child names must match the prefab, and the frame image is searched under HeadImage rather
    /// than the row root. The setters depend on these fields, so they must not run before Awake.
    /// </summary>
    void Awake()
    {
        Transform headTF=TransformHelper.FindChild<Transform>(transform,"HeadImage");
        headRawImage = headTF.GetComponent<RawImage>();
        touXiangKuangImage = TransformHelper.FindChild<Image>(headTF, "touXiangKuang");
        rankText = TransformHelper.FindChild<Transform>(transform, "RankText").GetComponent<Text>();
        nickNameText = TransformHelper.FindChild<Transform>(transform, "NickNameText").GetComponent<Text>();
        levelText = TransformHelper.FindChild<Transform>(transform, "LevelText").GetComponent<Text>();
        scoreText = TransformHelper.FindChild<Transform>(transform, "ScoreText").GetComponent<Text>();
    }

    public void SetRankMessage(string rankStr,string nickName,string levelStr,string scoreStr,Sprite touXiangKuangSprite)
    {
        rankText.text = rankStr;
        nickNameText.text = nickName;
        levelText.text = levelStr;
        scoreText.text = scoreStr;
        // A null frame sprite hides the frame image instead of leaving the previous sprite
        // visible; a given sprite is shown at its native pixel size.
        if (touXiangKuangSprite != null)
        {
            touXiangKuangImage.sprite = touXiangKuangSprite;
            touXiangKuangImage.enabled = true;
            touXiangKuangImage.SetNativeSize();
        }
        else
        {
            touXiangKuangImage.enabled = false;
        }
    }

    public void SetAvatar(Texture headTex)
    {
        // Null leaves the current texture in place, so a failed download keeps whatever avatar the
        // row already shows.
        if (headTex != null)
        {
            headRawImage.texture = headTex;
        }
    }

    /// <summary>
    /// Only the rank text changes, to the given font at a fixed size of 50.
    /// </summary>
    public void SetFontSize(Font font)
    {
        rankText.font = font;
        rankText.fontSize = 50;
    }
}

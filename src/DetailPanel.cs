/*
 * Fills a product detail view with fixed text and toggles its image groups according to the
 * current instrument. Guitar and Ukulele each get their own size figures and copy, and they set
 * the image, content and mask objects to opposite visibility. Any other instrument leaves the
 * prefab's values unchanged.
 */
using Classroom.PanelModule;
using UnityEngine;
using UnityEngine.UI;

public class DetailPanel : MonoBehaviour {
    public Text hText;
    public Text wText;
    public Text contentText;
    public Text content1Text;
    public Text content2Text;
    public Text content3Text;
    public Text content3Title;
    public Text content4Text;
    public GameObject uImage;
    public GameObject image;
    public GameObject content;
    public GameObject contentMask;
    public GameObject content3Image;

    // Use this for initialization  
    private void Awake()
    {
        // Puts the panel at the world origin and fills it once. A later instrument change is not
        // picked up, because this runs only in Awake.
        RectTransform rt = GetComponent<RectTransform>();
        rt.position = Vector3.zero;
        InitialConfiguration();
    }

    private void InitialConfiguration()
    {
        // The two checks are separate ifs, but the instrument can match only one of them.
        if (GlobalData.CurrInstrument == Instrument.Guitar)
        {
            hText.text = "104.9cm";
            wText.text = "28.5cm";
            content1Text.text = " 卡马KepMa爆款\n41寸民谣吉他d1c\n      (原木色)";
            content2Text.text = "可刮涂层 查询真伪";
            content3Text.text = "性价比极高，做工精良，音色好，按弦轻松，吉他品质很高。\n各大吉他论坛口碑款，知名度非常高，适合预算有限的学生党和职场人。\n换掉总是跑音的烧火棍，你才重新认识了吉他。";
            content3Title.text = "为什么是卡马D1C";
            content4Text.text = "购买之后，只需添加小周老师的微信号，就安心等待吉他的到来吧！\n（16点之前购买的吉他当天发货， 全国包邮，物流信息会在第一时间\n同步到等待吉他的你！正品保证，售后无忧）";
            uImage.gameObject.SetActive(false);
            image.gameObject.SetActive(false);
            content.gameObject.SetActive(true);
            contentMask.gameObject.SetActive(false);
            content3Image.gameObject.SetActive(false);
        }
	
		if (GlobalData.CurrInstrument == Instrument.Ukulele)
        {
            hText.text = "61cm";
            wText.text = "24.5cm";
            content1Text.text = "Tom尤克里里口碑经典款\n       23寸桃心木面单\n              TUC-200";
            content2Text.text = "可扫码 查询真伪";
            content3Text.text = "桃花心木的琴体，玫瑰木指板，实木质地带来出色共鸣；饱满而温暖的音色，才不辜负你认真的音乐梦想\n初学者可以轻松适应的弦高，连续练习2小时，手也不疼不累，轻松自如；漆面琴身，手工包边，原木本色才配得上你踏实的努力\n高端品牌，性价比出色；一顿火锅，就能拿到一把能陪你一辈子的好琴";
            content3Title.text = "为什么是Tom TUC-200";
            content4Text.text = "购买之后，只需添加小周老师的微信号，就安心等待尤克里里的到来吧！\n（16点之前购买的尤克里里当天发货， 全国包邮，物流信息会在第一时间\n同步到等待尤克里里的你！正品保证，售后无忧）";
            // Each visibility choice here is the reverse of the guitar branch.
            uImage.gameObject.SetActive(true);
            image.gameObject.SetActive(true);
            content.gameObject.SetActive(false);
            contentMask.gameObject.SetActive(true);
            content3Image.gameObject.SetActive(true);
        }
    }
}

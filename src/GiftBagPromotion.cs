/*
 * Shows a promotion banner in a RawImage, downloading it once and caching it on disk per
 * instrument. The image stays transparent from Awake until a load finishes, so no blank texture
 * shows.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class GiftBagPromotion : MiraElement {
    private RawImage rawImage;

    private void Awake() {
        rawImage = GetComponentInChildren<RawImage>();
        rawImage.color = new Color(rawImage.color.r, rawImage.color.g, rawImage.color.b, 0f);
    }

    public void Init(string imageUrl) {
        if (!gameObject.activeSelf) {
            gameObject.SetActive(true);
        }
        GetPromotionImage(imageUrl);
    }

    private void GetPromotionImage(string imageUrl) {
        // The cache key is only the last URL segment, so x/y/banner.png gives banner.png.
        string[] names = imageUrl.Split('/');
        string imageName = names[names.Length - 1];

        string directoryPath = Application.persistentDataPath + "/Promotion/BP" + GlobalData.CurrInstrument.ToString();
        string localPath = directoryPath + "/" + imageName;

        if (File.Exists(localPath)) {
            ResourceManager.Instance.LoadRes(localPath, ResourceManager.Origin.Local, (WWW www) => {
                rawImage.texture = www.texture;
                rawImage.color = Color.white;
            });
        }
        else {
            // Clearing the folder before downloading keeps just the newest banner for this
            // instrument.
            if (Directory.Exists(directoryPath)) {
                Directory.Delete(directoryPath , true);
            }
            ResourceManager.Instance.LoadRes(imageUrl, ResourceManager.Origin.Server, (WWW www) => {
                rawImage.texture = www.texture;
                rawImage.color = Color.white;
                // The folder is recreated only once the download arrives, then the bytes are
                // written so the next Init loads locally.
                Directory.CreateDirectory(directoryPath);
                File.WriteAllBytes(localPath, www.bytes);
            });
        }
    }
}

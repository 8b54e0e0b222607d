/*
 * Shows the promotion banner for the purchased view with the same load-or-download flow as the
 * unpurchased banner, but with its own AP-prefixed cache folder, so neither view deletes the
 * other's image.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class GiftBagPromotion_Purchased : MiraElement {
    private RawImage rawImage;

    private void Awake() {
        rawImage = GetComponentInChildren<RawImage>();
        // Alpha 0 hides the image until a texture arrives; the load callbacks then set the color
        // to opaque white.
        rawImage.color = new Color(rawImage.color.r, rawImage.color.g, rawImage.color.b, 0f);
    }

    public void Init(string imageUrl) {
        if (!gameObject.activeSelf) {
            gameObject.SetActive(true);
        }
        GetPromotionImage(imageUrl);
    }

    private void GetPromotionImage(string imageUrl) {
        string[] names = imageUrl.Split('/');
        string imageName = names[names.Length - 1];

        string directoryLocalPath = Application.persistentDataPath + "/Promotion/AP" + GlobalData.CurrInstrument.ToString();
        string localPath = directoryLocalPath + "/" + imageName;

        if (File.Exists(localPath)) {
            ResourceManager.Instance.LoadRes(localPath, ResourceManager.Origin.Local, (WWW www) => {
                rawImage.texture = www.texture;
                rawImage.color = Color.white;
            });
        }
        else {
            // A missing file means a new banner, so older cached images for this instrument are
            // removed first; the folder is recreated after the download.
            if (Directory.Exists(directoryLocalPath)) {
                Directory.Delete(directoryLocalPath, true);
            }
            ResourceManager.Instance.LoadRes(imageUrl, ResourceManager.Origin.Server, (WWW www) => {
                rawImage.texture = www.texture;
                rawImage.color = Color.white;
                Directory.CreateDirectory(directoryLocalPath);
                File.WriteAllBytes(localPath, www.bytes);
            });
        }
    }
}

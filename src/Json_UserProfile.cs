/*
 * Holds a user's profile as public fields, and is marked Serializable for serializers that need
 * the attribute. Most values, including purchase and count fields, are kept as strings.
 */
using System;

[Serializable]
public class Json_UserProfile
{
    public string _id;
    public string avatar;
    public string country;
    public string city;
    public string province;
    public string sex;
    public string language; // 语言设置
    public string wechatUnionId; //微信uninId
    public string nickname;
    public string encodedNickname;
    public string nicknameUpdatedTimesToday;
    public string created;
    public string paid;
    public string[] navigationProgressArray;
    public string didPurchasePaidProduct;
    public Json_Flag flags;
    public Json_UserAssetsInfo userAssetsInfo;
    public string maxMusisCell;
    /// <summary>
    /// Guitar and ukulele share one nested level type, with a separate record for each instrument.
    /// </summary>
    public Json_NewLevelInfo guitarLevel;
    public Json_NewLevelInfo ukuleleLevel;
    public string avatarFrame; //头像框
    public string isStudyPlanProductPurchased; // 学习计划功能是否已解锁
    public string spoilerPurchaseSwitch;
}

/*
 * Serializable reply shapes for product listings: monthly subscription products, gift-bag
 * packages, and the user's current subscription. A gift-bag product nests instrument info, which
 * itself holds instrument detail, and order info with an id and creation time. Both product types
 * start avatarFrame at "0" rather than null.
 */
using System;

[Serializable]
public class Json_monthlySubscription
{//monthlySubscription
    public Json_product[] products;
}

[Serializable]
public class Json_package
{//package
    public Json_giftBagProduct[] products;
}

[Serializable]
public class Json_currentSubscription
{
    public string _id;
    public string userId;
    public string productId;
    public string productName;
    public string expired;
    public string created;
    /// <summary>
    /// Every date and count here, daysFromExpired included, is a string.
    /// </summary>
    public string daysFromExpired;
}

[Serializable]
public class Json_product
{
    public string productId;
    public string name;
    public string price;
    public string rewardAmount;
    public string rewardExtraAmount;
    public string attendanceExtraReward;
    public string avatarFrame = "0";
    public string avatarFrameName;
    public string description;
    public string discount;
    public string originalPrice;
}

[Serializable]
public class Json_giftBagProduct
{
    public string productId;
    public string name;
    public string price;
    /// <summary>
    /// Named originPrice here while Json_product uses originalPrice, so the two product types are
    /// not interchangeable for price fields.
    /// </summary>
    public string originPrice;
    public string rewardAmount;
    public string avatarFrameName;
    public Json_instrumentInfo instrumentInfo;
    public string isPurchased;
    public Json_orderInfo_product orderInfo;
    public string avatarFrame = "0";
}

[Serializable]
public class Json_orderInfo_product
{
    public string _id;
    public string created;
}

[Serializable]
public class Json_instrumentInfo
{
    public string pickCoinWorth;
    public string dailyMinutes;
    /// <summary>
    /// Study plan duration, target and description are carried inside the instrument info.
    /// </summary>
    public string studyPlanDurationInDays;
    public string studyPlanTargetPractice;
    public string studyPlanDescription;
    public Json_instrumentDetail instrumentDetail;
    public string cardOne;
    public string cardTwo;
    public string cardFour;
}

[Serializable]
public class Json_instrumentDetail
{
    public string brand;
    public string model;
    public string description;
    public string guitarPromotion;
}

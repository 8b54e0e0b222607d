using System;
using UnityEngine;


[Serializable]
public class Json_ListAllProducts {


    /// <summary>
    /// Groups every product section returned by one listing call.
    /// </summary>
    public Json_normalPromotion normalPromotion;
    public Json_monthlySubscription monthlySubscription;
    public Json_package package;
    public Json_currentSubscription currentSubscription;
    public Json_AddressInfo[] addresses;
    /// <summary>
    /// The pick-coin products as one flat list, which the old coin store and 198 package read.
    /// </summary>
    public Json_product[] products;

}

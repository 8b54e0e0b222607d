/*
 * Sets up product/listAllProducts as a non-POST request taking only userId and instrumentName,
 * typed to Json_ListAllProducts, with needToWaitReturnData true.
 */
using UnityEngine;

public class Http_ListAllProducts: HttpOperate<Json_ListAllProducts> {

    public string userId;
    public string instrumentName;
    public override string URL {
        get {
            return "product/listAllProducts";
        }
    }

    public override bool isPost {
        get {
            return false;
        }
    }

    public override bool needToWaitReturnData {
        get {
            return true;
        }
    }
}

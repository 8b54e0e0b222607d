/*
 * Maps an Alipay payment result status code to a user-facing message from StrRes; each listed code
 * has its own message, and any other value gets a generic payment error.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 阿里返回状态最好提前出答案
/// </summary>
public class AliPayStatusParser  {

    static Dictionary<string,int> gj=null;

    public static string getInfo(string statusCode) {

        switch (statusCode) {

            case "9000":
                return StrRes.Pay_Success;
                
            case "8000":
                    return StrRes.Pay_Processing;
                    
            case "4000":
                    return StrRes.Pay_Failure;
                    
            case "5000":
                    return StrRes.Pay_Duplicated;
                    
            case "6001":
                    return StrRes.Pay_UserCancelled;
                    
            case "6002":
                    return StrRes.Net_Error;
                    
            case "6004":
                    return StrRes.Pay_Unknow;
                    
            // Codes are compared as exact strings, so a code with spaces or in another format ends
            // up in the default branch.
            case "-1":
                    return StrRes.Pay_try_again;
            default:
                return StrRes.Pay_OtherErr;
        }
    }
}

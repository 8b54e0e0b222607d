/*
 * Describes a GET to staticFile/downloadStaticFileE that waits for return data, typed as
 * BinaryData, and carries a staticFileId string.
 */
using UnityEngine;

public class Http_downloadEncoded : HttpOperate<BinaryData>
{
    public string staticFileId;

    public override string URL
    {
        get
        {
            return "staticFile/downloadStaticFileE";
        }
    }

    public override bool isPost
    {
        get
        {
            return false;
        }
    }

    public override bool needToWaitReturnData
    {
        get
        {
            return true;
        }
    }
}

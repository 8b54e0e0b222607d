/*
 * A parameterless waiting GET that lists resources, each with a filename, a link and an updated
 * stamp, all strings.
 */
using System;
using UnityEngine;

public class Http_localResources : HttpOperate<Json_localResources>
{
    public override string URL
    {
        get
        {
            return "localResources/list";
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

[Serializable]
public class Json_localResources
{
    public Json_localImage[] localResources;
}

[Serializable]
public class Json_localImage
{
    public string filename;
    public string link;
    public string updated;
}

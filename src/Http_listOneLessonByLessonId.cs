/*
 * A waiting GET for one course content by id and type, generic over its reply type. Also declares
 * shapes for file details, which hold only an id, and for practice lesson details, which reference
 * an mp3 file and a tablature file.
 */
using UnityEngine;
using System;
using UnityEngine.UI;


public class Http_listOneLessonByLessonInfo<T> : HttpOperate<T>
{
    public string contentId;
    public string contentType;

    public override string URL
    {
        get { return "course/listOneContentByContentInfo/"; }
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

#region 视频课程
[Serializable]
public class Json_FileDetails
{
    public string _id;
}

#endregion



#region 练习课程

[Serializable]
public class Json_PracticeLessonDetails
{


    public string _id;
    public string name;
    public Json_FileDetails mp3;
    public Json_FileDetails tablature;
    public string chineseName;
}
#endregion

/*
 * Two study-plan requests: a waiting POST that records sharing a plan for a given day, with an
 * empty reply, and a waiting GET that lists one plan by name and user. The plan reply nests days.
 * Each day has string status flags and an array of plan contents giving ids, names, type, status
 * and their order in the course and the map.
 */
using UnityEngine;
using System;



/// <summary>
/// 创建练习计划的分享行为
/// </summary>

public class Http_CreateOneShareActivityofStudyPlan : Http_WithUserId<NullData>
{
    public string studyPlanName;
    public string day;

    public override string URL
	{
		get { return "studyPlan/createOneShareActivity"; }
	}
	
	public override bool isPost
	{
		get
		{
			return true;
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









/// <summary>
/// 得到练习计划
/// </summary>

public class Http_ListOneStudyPlanbyNameAndUserId : HttpOperate<Json_ListOneStudyPlanbyNameAndUserId>
{
    public string name;
    public string userId;

    public override string URL
    {
        get { return "studyPlan/listOneByNameAndUserId"; }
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
public class Json_ListOneStudyPlanbyNameAndUserId{  
 
    public Json_DayContent[] contents;

}

[Serializable]
public class Json_DayContent {
    public Json_PlanContent[] contents;
    public string day;

    public string isPending;
    public string isTarget;
    public string isFinished;
	public string isCurrent;
    public string isCheckIn;
}
[Serializable]
public class Json_PlanContent {
 
    public string contentId;
    public string chineseName;
    public string status;
    public string contentType;
    public string contentOrderInCourse;
    public string courseOrderInMap;
	public string isPassed;

   
}

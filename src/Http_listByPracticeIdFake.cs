/*
 * Declares a GET request to lastWord/listByPracticeIdFake that carries practiceId and count, both
 * held as strings the caller sets before sending. The response holds two arrays of Json_fake, one
 * for successLastWord and one for failLastWord.
 */
using System;
using LitJson;

/// <summary>
/// @api listByPracticeIdFake
/// @param practiceId
/// @param count
/// </summary>
public class Http_listByPracticeIdFake : HttpOperate<Json_listByPracticeIdFake>
{
	public string practiceId;
	public string count;
	
	public Http_listByPracticeIdFake () : base ()
	{
	}
	
	public override string URL 
	{
		get 
		{
			return "lastWord/listByPracticeIdFake";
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
            return false;
        }
    }
}

[Serializable]
public class Json_listByPracticeIdFake
{
	//successLastWord
	public Json_fake[] successLastWord;
	//failLastWord
	public Json_fake[] failLastWord;
}

/*
 * Declares serializable shapes for a named record holding an array of courses, each with a
 * pick-coin requirement, purchase and payment flags, and order and isEnabled as strings.
 */
using System;

[Serializable]
public class Json_listByMapIdWithUnlock
{
    public string _id;
    public Json_coursesWithUnlock[] courses;
    public string name;
    public string chineseName;
}

[Serializable]
public class Json_coursesWithUnlock
{
    public string _id;
    public string chineseName;
    public string type;
    public string order;
    public string isEnabled;
    public int pickCoinRequirement;
    public bool isPurchased;
    public bool isPaid;

}

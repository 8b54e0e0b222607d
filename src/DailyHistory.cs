/// <summary>
/// One day of the weekly attendance (MiraUser.weeklyHistory.dailyHistorys, Monday first), filled by
/// MiraUser.SetData from the listWeeklyHistoryByUserId reply. A struct, so the seven array slots
/// exist from the start; change a day through the array element, not a copy.
/// </summary>
public struct DailyHistory
{
    public bool isAttended;
    public int rewardAmount;
}

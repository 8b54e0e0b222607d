// Stand-in for the Java class com.zenvarel.milulib.ThirdUniteLogin: Huawei sign-in answers with the account the MIRA_HUAWEI_* settings name.
namespace JavaStandIns
{
    public class ThirdUniteLoginJava : JavaClass
    {
        public override object Call(string method, object[] args)
        {
            if (method != "huaweiLogin")
            {
                return base.Call(method, args);
            }
            // LoginBoard.OtherThirdSignIn reads "nickname,openid,unused,avatar,sex".
            string account = string.Join(",", Setting("MIRA_HUAWEI_NICKNAME", "HuaweiUser"), Setting("MIRA_HUAWEI_OPENID", "huawei-openid-1"), string.Empty,
                Setting("MIRA_HUAWEI_AVATAR", string.Empty), Setting("MIRA_HUAWEI_SEX", "1"));
            SendMessage((string)args[1], "OtherThirdSignIn", account);
            return null;
        }
    }
}

// Stand-in for the Java class com.unity3d.player.UnityPlayer: its currentActivity.
using UnityEngine;

namespace JavaStandIns
{
    public class UnityPlayerJava : JavaClass
    {
        public override object Get(string field)
        {
            return field == "currentActivity" ? new AndroidJavaObject(For("com.unity3d.player.UnityPlayerActivity")) : base.Get(field);
        }
    }
}

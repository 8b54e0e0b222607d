// Stand-in for UnityEngine's Animation, AnimationClip, Animator, RuntimeAnimatorController and WrapMode (the engine is not rebuilt): playing only remembers the state; nothing moves.
namespace UnityEngine
{
    public enum WrapMode
    {
        Default = 0,
        Once = 1,
        Loop = 2
    }

    public class AnimationClip : Object
    {
        public float length { get; set; }
        public WrapMode wrapMode { get; set; }
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = { new AnimationClip() };
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController { get; set; } = new RuntimeAnimatorController();
        public string state { get; private set; }
        public string trigger { get; private set; }

        public void Play(string stateName)
        {
            state = stateName;
        }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            state = stateName;
        }

        public void SetTrigger(string name)
        {
            trigger = name;
        }
    }

    public class Animation : Behaviour
    {
        /// <summary>
        /// isPlaying never turns false here because nothing ends or stops playback, while Unity
        /// clears it when the clip finishes.
        /// </summary>
        public bool isPlaying { get; private set; }

        public bool Play()
        {
            isPlaying = true;
            return true;
        }
    }
}

// Stand-in for DragonBones' UnityArmatureComponent, Animation and AnimationState (skeletal animation, not drawn): states are stored, every clip lasts totalTime (1 s unless set).
using System.Collections.Generic;
using UnityEngine;

namespace DragonBones
{
    public class UnityArmatureComponent : MonoBehaviour
    {
        readonly Animation _animation = new Animation();

        public Animation animation
        {
            get { return _animation; }
        }
    }

    public class Animation
    {
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

        /// <summary>
        /// Unlike DragonBones, whose GetState gives null for a name that has no state, this stub
        /// makes and keeps a new state for any name.
        /// </summary>
        public AnimationState GetState(string animationName)
        {
            AnimationState state;
            if (!states.TryGetValue(animationName, out state))
            {
                state = new AnimationState();
                states[animationName] = state;
            }
            return state;
        }

        public AnimationState GotoAndPlayByTime(string animationName, float time = 0.0f, int playTimes = -1)
        {
            AnimationState state = GetState(animationName);
            state.currentTime = time;
            state.playTimes = playTimes;
            return state;
        }
    }

    public class AnimationState
    {
        public float totalTime = 1.0f;
        public float currentTime;
        public int playTimes = -1;
    }
}

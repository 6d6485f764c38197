using UnityEngine;

namespace MyGame
{
    public class AnimRankSpeed : MonoBehaviour
    {
        public Animator anim;
        // Start is called before the first frame update
        void Start()
        {
            // Read once at Start, so later rank changes do not reach this Animator.
            anim.speed = gCon.inst.rank;
        }
    }
}

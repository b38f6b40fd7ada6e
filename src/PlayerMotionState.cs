/*
 * Animator state behaviour that, on entry, plays the named Spine animation on track 0 and listens
 * for completions. When Attack, Damage or a swim variant completes with HP above 0, it fires
 * animationEnd so the Animator can leave the state. Otherwise it clears that trigger, keeping the
 * player in the state at 0 HP.
 */
using UnityEngine;
using Spine.Unity;
using Spine;

public class PlayerMotionState : StateMachineBehaviour
{
    public string animationName;
    public bool loop;
    public float speed;
    SkeletonAnimation anim;
    Animator animator;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        anim = animator.GetComponent<SkeletonAnimation>();
        this.animator = animator;
        anim.state.SetAnimation(0, animationName, loop);
        // Removed before it is added, so repeated entries keep one OnComplete call per state.
        anim.state.Complete -= OnComplete;
        anim.state.Complete += OnComplete;
    }

    void OnComplete(TrackEntry entry) {
        if (entry.Animation.Name == "Attack" || entry.Animation.Name == "Damage" || entry.Animation.Name == "SwimAttack" || entry.Animation.Name == "SwimDamage") {
            if (GameEnv.GamesEnvironment.PlayerHP() > 0) {
                animator.SetTrigger("animationEnd");
            }
            else {
                animator.ResetTrigger("animationEnd");
            }
        }
        else {
            animator.ResetTrigger("animationEnd");            
        }
    }

}

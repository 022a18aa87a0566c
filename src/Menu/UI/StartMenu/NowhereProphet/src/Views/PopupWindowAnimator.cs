/*
 * Plays the show sound each time the popup is enabled and drives the Animator's "Hide" trigger and
 * "IsUp" bool. The duration constants are public and not read within this class.
 */
namespace NowhereProphet.Views
{
    using UnityEngine;

    public class PopupWindowAnimator : MonoBehaviour
    {
        private Animator anim;
        private int animHideHash;
        private int animIsUpHash;

        [SerializeField] private string showSFX = "UIWindowOpen";
        [SerializeField] private string hideSFX = "UIWindowClose";

        public const float ShowAnimDuration = 0.16f;
        public const float HideAnimDuration = 0.11f;
        public const float MoveDownAnimDuration = 0.25f;
        public const float MoveUpAnimDuration = 0.25f;

        /// <summary>
        /// Parameter hashes are computed once here. The Animator must sit on the same GameObject.
        /// </summary>
        private void Awake()
        {
            anim = GetComponent<Animator>();
            animHideHash = Animator.StringToHash("Hide");
            animIsUpHash = Animator.StringToHash("IsUp");
        }

        public void OnEnable()
        {
            SoundManager.PlaySfx(showSFX);
        }

        /// <summary>
        /// Position and scale are reset before the trigger, so the hide animation starts from the
        /// rest pose even if an earlier animation left the popup moved or scaled.
        /// </summary>
        public void TriggerHideAnim()
        {
            transform.localPosition = Vector3.zero;
            transform.localScale = Vector3.one;
            anim.SetTrigger(animHideHash);
            SoundManager.PlaySfx(hideSFX);
        }

        public void TriggerDownAnim()
        {
            anim.SetBool(animIsUpHash, false);
        }

        public void TriggerUpAnim()
        {
            anim.SetBool(animIsUpHash, true);
        }
    }
}

/*
 * Plays a skill-invocation display made of a skill name that slides in and out, plus an optional
 * cut-in sprite for the user's side. It tracks progress through the cycle Idle, FadingIn, Staying,
 * FadingOut and back to Idle. PlayFadeIn and PlayFadeOut set the FadingIn and FadingOut states
 * themselves. The name control's completion events then move the status to Staying and to Idle.
 * IsReadyToPlay and IsWaitForPlayFadeOut expose the Idle and Staying states so callers can time
 * their next call.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Tiger.InGame.UI
{
    public class SkillInvokeControl : MonoBehaviour
    {
        public struct PlayConfiguration
        {
            public Actor user;
            public uint actionParamUid;
        }
        private enum Status
        {
            Idle,
            FadingIn,
            Staying,
            FadingOut,
        }
        [SerializeField]
        [Tooltip("スキル名表示コントロール")]
        private SkillName nameControl = null;
        [SerializeField]
        [Tooltip("自軍カットインコントロール")]
        private SkillCutInControl ownCutInControl = null;
        [SerializeField]
        [Tooltip("敵軍カットインコントロール")]
        private SkillCutInControl rivalCutInControl = null;

        /// <summary>
        /// Holds the user and action of the current play. IsOwn and PlayFadeOut read it, so the
        /// slide-out uses the side chosen by the last PlayFadeIn.
        /// </summary>
        private SkillInvokeControl.PlayConfiguration playingConfig;
        private SkillInvokeControl.Status status = SkillInvokeControl.Status.Idle;
        private SkillCutInCache cache = new SkillCutInCache();

        public SkillCutInCache SpriteCache { get { return cache; } }
        public bool IsWaitForPlayFadeOut { get { return SkillInvokeControl.Status.Staying == status; } }
        public bool IsReadyToPlay { get { return SkillInvokeControl.Status.Idle == status; } }
        /// <summary>
        /// These are the name control's own events, so only the name slide, not the cut-in, decides
        /// when the status advances.
        /// </summary>
        public UnityEvent FadeInCompleted { get { return nameControl.FadeInCompleted; } }
        public UnityEvent FadeOutCompleted { get { return nameControl.FadeOutCompleted; } }

        /// <summary>
        /// A user on team id 0 counts as own. A null user counts as rival, which selects the rival
        /// cut-in and slide direction.
        /// </summary>
        private bool IsOwn { get { return null != playingConfig.user && 0 == (int)playingConfig.user.JoinTeam.teamId; } }
        // MonoBehaviour methods
        private void Start() { Initialize(); }
        private void OnDestroy()
        {
            this.nameControl = null;
            if (null != this.ownCutInControl)
            {
                this.ownCutInControl.Stop();
                this.ownCutInControl = null;
            }
            this.playingConfig.user = null;
            this.playingConfig.actionParamUid = 0;
            if (null != this.cache) { this.cache.Dispose(); this.cache = null; }
        }
        // Public methods
        public bool Initialize()
        {
            // If any serialized reference is missing, the component destroys itself and Initialize
            // returns false, and the name control and cache are left untouched.
            if (false == CheckPrerequirement()) { Destroy(this); return false; }
            nameControl.Initialize();
            cache.Clear();
            return true;
        }
        public void PlayFadeIn(SkillInvokeControl.PlayConfiguration configuration)
        {
            this.playingConfig = configuration;
            // The cache may return no sprite for this user. In that case the name still slides in
            // but no cut-in plays.
            Sprite cutInSprite = this.SpriteCache.Find(this.playingConfig.user);
            this.nameControl.SetName(this.playingConfig.actionParamUid);
            this.FadeInCompleted.AddListener(this.OnFadeInCompleted);
            this.nameControl.SkillNameSlideIn(this.IsOwn);
            if (null != cutInSprite) { this.PlayCutIn(cutInSprite, this.IsOwn); }
            this.status = Status.FadingIn;
        }
        public void PlayFadeOut()
        {
            this.FadeOutCompleted.AddListener(this.OnFadeOutCompleted);
            this.nameControl.SkillNameSlideOut(this.IsOwn);
            this.status = Status.FadingOut;
        }
        // Private methods
        private bool CheckPrerequirement()
        {
            if (null == nameControl) { return false; }
            if (null == ownCutInControl) { return false; }
            if (null == rivalCutInControl) { return false; }
            return true;
        }
        private void PlayCutIn(Sprite cutInSprite, bool isOwn)
        {
            if (null == cutInSprite) { return; }
            // Own-side plays use ownCutInControl and rival plays use rivalCutInControl, each
            // driven by the same sprite argument.
            SkillCutInControl cutInControl = isOwn ? this.ownCutInControl : this.rivalCutInControl;
            if (null == cutInControl) { return; }
            cutInControl.Play(cutInSprite);
        }
        // Event listener methods
        private void OnFadeInCompleted() { this.status = Status.Staying; }
        private void OnFadeOutCompleted() { this.status = Status.Idle; }
    }
}

/*
 * Base for character face icons: damage reactivates and replays one animator, and heal reactivates
 * and fades in an animator group. The remaining hooks are empty for subclasses.
 */
using UnityEngine;

namespace Tiger.InGame.UI
{
	public abstract class FaceIconBase : MonoBehaviour
	{
		[Header("Base")]
		[Space]
		[SerializeField] protected OutGame.CompositeAnimator _damageAnimation;

		[SerializeField] protected OutGame.CompositeAnimatorGroup _healAnimation;

		public virtual void Initialize()
		{
		}

		public virtual void OnDamage()
		{
			// Neither animation field is null-checked, so both must be assigned before damage or
			// heal is shown.
			_damageAnimation.gameObject.SetActive(true);
			_damageAnimation.Replay();
		}

		public virtual void OnHeal()
		{
			_healAnimation.gameObject.SetActive(true);
			_healAnimation.FadeIn(false);
		}

		public virtual void SetDisable(bool isDisable)
		{
		}

		public virtual void OnFace()
		{
		}
	}
}

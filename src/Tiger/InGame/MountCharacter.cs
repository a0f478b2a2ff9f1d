using UnityEngine;

namespace Tiger.InGame
{
	// A crew character sitting in the tank's hatch.
	public class MountCharacter : IMountableCharacter
	{
		private BattleCharacter character;

		public MountCharacter(BattleCharacter character)
		{
			this.character = character;
		}

		public Transform Head
		{
			get { return null == character.headObject ? null : character.headObject.transform; }
		}

		// The hatch locator that fits the character's battle body size.
		public MountLocator GetLocatorType()
		{
			uint bodyUid = character.currentCostumeBodyId;
			if (0 == bodyUid)
			{
				return MountLocator.M;
			}
			return (MountLocator)DBaccessor.DB.Instance.CostumeBody.get_battleBodySize(bodyUid);
		}

		public void Mount(Transform locator)
		{
			Transform self = character.transform;
			self.SetParent(locator, false);
			self.localPosition = Vector3.zero;
			self.localRotation = Quaternion.identity;
		}

		public void SetVisible(bool isVisible)
		{
			character.SetVisible(isVisible);
		}

		// The crew animates through its body's animator, which takes the crew controller
		// (BattleCharacter.SetRuntimeAnimatorController); a body without one has none.
		public TankAnimator CreateAnimationController()
		{
			GameObject body = character.bodyObject;
			if (null == body || null == body.GetComponent<Animator>())
			{
				return null;
			}
			return new TankAnimator(body, TankAnimatorExtensions.AnimatorMode.Stop.GetTankAnimationParameter());
		}
	}

	// A boco riding on the tank.
	public class MountBoco : IMountableCharacter
	{
		private GameObject boco;

		public MountBoco(GameObject boco)
		{
			this.boco = boco;
		}

		public Transform Head
		{
			get { return null; }
		}

		public MountLocator GetLocatorType()
		{
			return MountLocator.BOCO;
		}

		public void Mount(Transform locator)
		{
			Transform self = boco.transform;
			self.SetParent(locator, false);
			self.localPosition = Vector3.zero;
			self.localRotation = Quaternion.identity;
		}

		public void SetVisible(bool isVisible)
		{
			foreach (Renderer renderer in boco.GetComponentsInChildren<Renderer>(true))
			{
				renderer.enabled = isVisible;
			}
		}

		public TankAnimator CreateAnimationController()
		{
			return new TankAnimator(boco, TankAnimatorExtensions.AnimatorMode.Stop.GetTankAnimationParameter());
		}
	}
}

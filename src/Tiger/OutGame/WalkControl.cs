/*
 * Drives the Walk screen. Start hides both campaign banners, then a coroutine waits for
 * GameControl to finish loading and sets the header camera distance and title. It shows each
 * banner only while its campaign is active. It then loads player data, the CharacterProfile
 * message group, a feature tutorial and the list, in that order, before fading in and starting the
 * mission popup. OnDestroy unloads the message group the setup loaded, and the static OnBack
 * re-enters this scene.
 */
using System.Collections;
using UnityEngine;

namespace Tiger.OutGame {
	public class WalkControl : MonoBehaviour {
		[SerializeField]
		Camera					mainCamera;
		public GooutListControl	gooutListControl;
		public								CompositeAnimatorGroup	animatorGroup;
		[SerializeField] GameObject			campaignTimeHalf;
		[SerializeField] GameObject			campaignRaidUp;

		public static void		OnBack() {
			GameControl.SetBlockObject(GameControl.current.gameObject);
			GameControl.GotoScene("Walk", true, true, false, HeaderControl.StaminaType.Stamina, 1, 15097, true, 15, 100);
		}

		void					Start() {
			if (campaignTimeHalf != null) {
				// Hidden first so that neither banner shows before SetupWalk has checked its
				// campaign.
				campaignTimeHalf.SetActive(false);
			}
			if (campaignRaidUp != null) {
				campaignRaidUp.SetActive(false);
			}
			StartCoroutine(SetupWalk());
		}

		void					OnDestroy() {
			Message.MessageManager.Instance.UnloadGroup(DBaccessor.MESSAGEGROUP.Defs.CharacterProfile);
		}

		IEnumerator				SetupWalk() {
			// Polled once per frame, so nothing below touches the header until the scene load has
			// completed.
			while(GameControl.IsLoading()) {
				yield return null;
			}
			if (mainCamera != null) {
				HeaderControl.SetDistance(mainCamera, 8f, 50f);
			}
			HeaderControl.SetTitle(15097);

			if(campaignTimeHalf != null) {
				campaignTimeHalf.SetActive(Tiger.Common.CampaignManager.IsCampaign(12001));
			}
			if (campaignRaidUp != null) {
				campaignRaidUp.SetActive(Tiger.Common.CampaignManager.IsCampaign(9001));
			}

			yield return StartCoroutine(PlayerStatus.current.LoadData());
			yield return Message.MessageManager.Instance.LoadGroup(DBaccessor.MESSAGEGROUP.Defs.CharacterProfile);
			yield return StartCoroutine(FeatureTutorialControl.PlayTutorial(100, gameObject, null));
			yield return StartCoroutine(gooutListControl.SetupList());
			if (animatorGroup != null) {
				animatorGroup.FadeIn();
			}

			HeaderControl.StartMissionPopup();

		}
	}

}

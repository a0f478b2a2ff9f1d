/*
 * Runs a character in the 3D talk scene. After the model loads, it assigns the body and head
 * animator controllers one after the other and limits the hair's dynamic bones to a chosen set of
 * body colliders. Out and ChangeChara each start a coroutine that fires movement triggers on
 * moveAnimator and the model parts, then waits while IsMove reports motion, unless EndInOut sets
 * skip. ChangeChara plays the out move, reloads the model through base.SetCharacter, waits for
 * loading, then plays the in move. The coroutine handles stay non-null while running, which
 * IsPlayInOut reports and StopAll uses to cancel them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using AssetBundles;
using UniRx;

namespace Tiger.OutGame
{
	public class Talk3DCharaControl : HomeCharacterControl
	{
        private enum InOut
        {
            Out = 0,
            In = 1,
        }
		[Space]
		public Camera mainCamera;

		/// <summary>トークキャラの移動アニメ(イン／アウト)操作用</summary>
		[Space]
		public Animator moveAnimator;
		/// <summary>
		/// Trigger names sent to moveAnimator, and also to the model parts when SetMoveTrigger is
		/// used, to move the character in or out.
		/// </summary>
		public string inTrigger = string.Empty;
		public string outTrigger = string.Empty;

        [Space]
        [SerializeField]
        private string[] boneColliderObjName;
        private InOut inOutState;

        /// <summary>
        /// The in/out handles are non-null only while ChangeCharaCoroutine or OutChara runs, and
        /// each coroutine clears its own handle at its end.
        /// </summary>
        private Coroutine inOutAnimeProcessing = null;

        private Coroutine outProcessing = null;

        private Coroutine talkProcessing = null;

        /// <summary>
        /// Set by EndInOut to end the movement waits early; reset whenever a new out or change
        /// starts.
        /// </summary>
        private bool skip;


		protected override IEnumerator OnLoadModelCreate()
		{
			// ボディ+ヘッドのアニメ用コントローラー作成
			LoadAnimatorOverrideController(bodyObject, GetTalkBodyAnimatorControllerResId(), 17000u);
            
			// Waits until animatorControllerLoad is cleared before starting the head load, which
			// reuses that field.
			while (animatorControllerLoad != null)
			{
				yield return null;
			}

			LoadAnimatorController(headObject, GetTalkHeadAnimatorControllerResId());

			while (animatorControllerLoad != null)
			{
				yield return null;
			}

			SetupHair();
		}

		/// <summary>キャラクターさんのアニメ用コントローラーを割り当てる</summary>
		private void LoadAnimatorController(GameObject targetObj, uint resId)
		{
			// エラー判定も込みでの読込開始
			StopLoadFunc(ref animatorControllerLoad);

			// 読み込み処理
			if (resId == 0 || targetObj == null)
			{
				return;
			}

			// FromCoroutine emits once the load coroutine finishes, and the handler nulls the
			// field, which is what the waits in OnLoadModelCreate poll; AddTo disposes the
			// subscription when this component is destroyed.
			animatorControllerLoad =
				Observable.FromCoroutine( (_) => LoadAsyncAnimatorController( resId, targetObj) )
				.Subscribe( _ =>{ animatorControllerLoad = null; } )
				.AddTo( this );
		}

		private IEnumerator LoadAsyncAnimatorController( uint resId, GameObject target)
		{
			if (resId > 0)
			{
				var targetAnimator = target != null ? target.GetComponent<Animator>() : null;
				if (targetAnimator != null)
				{
					LoadAssetOperation loadAssetOp = this.LoadAssetAsync(resId, typeof(RuntimeAnimatorController));
					if (loadAssetOp != null)
					{
						yield return new WaitUntil(loadAssetOp.IsDone);
						RuntimeAnimatorController controller = loadAssetOp.GetAsset<RuntimeAnimatorController>();
						if(controller == null)
						{
							GetAssetErrorLog(resId);
						}
						else if(targetAnimator != null)
						{
							// The Animator is re-checked before this because its object can be
							// destroyed while the load is awaited.
							targetAnimator.runtimeAnimatorController = controller;
						}
					}
				}
			}

		}

        private void SetupHair()
        {
            if(hairObject == null || bodyObject == null)
            {
                return;
            }

            if (boneColliderObjName.IsNullOrEmpty())
            {
                boneColliderObjName = new string[] { "neck", "upArm_Lf", "upArm_Rt" };
            }

            var dynamicBone = hairObject.GetComponentsInChildren<DynamicBone>();
            if (dynamicBone.IsNullOrEmpty())
            {
                return;
            }

            DynamicBoneCollider[] dynamicBoneCollider = bodyObject.GetComponentsInChildren<DynamicBoneCollider>();
            if (dynamicBoneCollider.IsNullOrEmpty())
            {
                return;
            }

            var boneColliderList = new List<DynamicBoneColliderBase>(dynamicBoneCollider);
            var excludeCollider = new List<DynamicBoneColliderBase>();

            // Collects every non-null collider whose object name is not listed, then removes those
            // from the list; with the default names, colliders on neck, spine and upArm_Lf leave
            // neck and upArm_Lf.
            for (int ii = 0; ii < boneColliderList.Count; ii++)
            {
                if(boneColliderList[ii] == null || 
                    Array.Exists(boneColliderObjName, name => name == boneColliderList[ii].gameObject.name))
                {
                    continue;
                }
                excludeCollider.Add(boneColliderList[ii]);
            }

            if(!excludeCollider.IsNullOrEmpty())
            {
                for (int ii = 0; ii < excludeCollider.Count; ii++)
                {
                    if(excludeCollider[ii] == null)
                    {
                        continue;
                    }
                    boneColliderList.Remove(excludeCollider[ii]);
                }
            }

            for (int ii = 0; ii< dynamicBone.Length; ii++)
            {
                if (dynamicBone[ii] == null)
                {
                    continue;
                }
                // Every dynamic bone receives the same List instance, so changing it later affects
                // all of them.
                dynamicBone[ii].m_Colliders = boneColliderList;
            }

        }

        private void StopAll()
        {
            if (inOutAnimeProcessing != null)
            {
                StopCoroutine(inOutAnimeProcessing);
                inOutAnimeProcessing = null;
            }

            if (outProcessing != null)
            {
                StopCoroutine(outProcessing);
                outProcessing = null;
            }

            if (talkProcessing != null)
            {
                StopCoroutine(talkProcessing);
                talkProcessing = null;
            }

            StopLoad();
        }

        /// <summary>
        /// トークアウト
        /// </summary>
        public void Out()
        {
            // Restarting Out while one is running cancels all in/out and talk coroutines and
            // loading, not just the previous out.
            if (null != outProcessing)
            {
                StopAll();
            }
            skip = false;
            outProcessing = StartCoroutine(OutChara());
        }

        /// <summary>
        /// アウトコルーチン
        /// </summary>
        /// <returns></returns>
        private IEnumerator OutChara()
        {
            inOutState = InOut.Out;

            // キャラクター移動
            if (this.moveAnimator != null)
            {
                moveAnimator.SetTrigger(outTrigger);
                // Waits for the out move to finish, or until EndInOut sets skip, before the model
                // is deleted.
                while (!skip && IsMove())
                {
                    yield return null;
                }
            }                        

            this.DeleteChara();

            // Without a move to wait for, the coroutine would otherwise end inside StartCoroutine,
            // before Out stores its handle.
            yield return null;
            outProcessing = null;
        }

        public bool IsPlayInOut()
        {
            return inOutAnimeProcessing != null || outProcessing != null;
        }

        public void EndInOut()
        {
            skip = true;
        }

        /// <summary>
        /// IN
        /// 現在トークしているキャラを切り替える際に使用される
        /// </summary>
        public override void SetCharacter( uint charaId = 0, uint cosBodyId = 0, uint cosHairId = 0, Action endAction = null)
        {
            base.SetCharacter ( charaId, cosBodyId, cosHairId, endAction );
            
            inOutState = InOut.In;
        }

        /// <summary>
        /// キャラ切り替え && INプレイ
        /// IN演出が出来る仕様になっているので
        /// すでに表示されているキャラを排除するために使用する
        /// </summary>
        public void ChangeChara(uint charaId, uint cosBodyId, uint cosHairId, string setTrigger)
        {
            // A costume id of 0 matches any current costume, so calling with the same character
            // and ids of 0 does nothing.
            if(currentCharaId == charaId && (cosBodyId == 0 || currentCostumeBodyId == cosBodyId) && (cosHairId == 0 || currentCostumeHairId == cosHairId))
            {
                return;
            }

            // Only an unfinished change triggers StopAll, which also stops a running out and any
            // loading.
            if (null != inOutAnimeProcessing)
            {
                StopAll();
            }
            inOutAnimeProcessing = StartCoroutine(ChangeCharaCoroutine(charaId, cosBodyId, cosHairId, setTrigger));
            skip = false;
        }

        /// <summary>
        /// キャラチェンジコルーチン
        /// </summary>
        /// <param name="charaId"></param>
        /// <param name="cosBodyId"></param>
        /// <param name="cosHairId"></param>
        /// <param name="setTrigger"></param>
        /// <returns></returns>
        private IEnumerator ChangeCharaCoroutine(uint charaId, uint cosBodyId, uint cosHairId, string setTrigger)
        {
            currentCharaId = charaId;

            skip = false;

            this.SetMoveTrigger(outTrigger);
            while (!skip && IsMove())
            {
                yield return null;
            }

            // Reached only after the out move ends or is skipped; the load wait below does not
            // check skip.
            base.SetCharacter(charaId,cosBodyId,cosHairId);

            while (!IsLoadEnd())
            {
                yield return null;
            }

            // With a setTrigger, the body plays that trigger while moveAnimator still gets
            // inTrigger; without one, inTrigger goes to both.
            if (!setTrigger.IsNullOrEmpty())
            {
                this.SetTriggerAll(setTrigger);

                // キャラクター移動
                if (this.moveAnimator != null)
                {
                    moveAnimator.SetTrigger(inTrigger);
                }
            }
            else
            {
                this.SetMoveTrigger(inTrigger);
            }

            while (!skip && IsMove())
            {
                yield return null;
            }

            inOutAnimeProcessing = null;
        }

        /// <summary>トリガーセット(移動も)</summary>
        private void SetMoveTrigger(string setTrigger)
        {
            this.SetTriggerAll(setTrigger);

            // キャラクター移動
            if (this.moveAnimator != null)
            {
                moveAnimator.SetTrigger(setTrigger);
            }
        }

        /// <summary>
        /// Each part gets its trigger only when the name is non-empty; with the defaults only the
        /// body is triggered.
        /// </summary>
        public void SetTriggerAll(string bodySetTrigger, string headSetTrigger = null, string hairSetTrigger = null)
        {
            if(!bodySetTrigger.IsNullOrEmpty())
            {
                SetTrigger(bodyObject, bodySetTrigger);
            }

            if (!headSetTrigger.IsNullOrEmpty())
            {
                SetTrigger(headObject, headSetTrigger);
            }

            if (!hairSetTrigger.IsNullOrEmpty())
            {
                SetTrigger(hairObject, hairSetTrigger);
            }
        }

        protected override uint GetHairResId(uint tableId)
        {
            // Uses the talk variant of the hair resource for the given costume hair table id.
            return DBaccessor.DB.Instance.CostumeHair.get_hairTalkResource(tableId);
        }

        /// <summary>
        /// ボディーアニメーター取得
        /// </summary>
        protected virtual uint GetTalkBodyAnimatorControllerResId()
        {
            // Both getters read currentCharaId, which ChangeCharaCoroutine sets before reloading;
            // subclasses may override them.
            return DBaccessor.DB.Instance.CharacterInfo.get_talk3D_body_animator_controller(currentCharaId);
        }

        /// <summary>
        /// 頭アニメーター取得
        /// </summary>
        protected virtual uint GetTalkHeadAnimatorControllerResId()
        {
            return DBaccessor.DB.Instance.CharacterInfo.get_talk3D_head_animator_controller(currentCharaId);
        }



		/// <summary>
		/// 移動中かどうか。
		/// </summary>
		/// <returns></returns>
		private bool IsMove()
		{
			// Counts as moving while layer 0's current state loops and no transition into a next
			// state has advanced; without a moveAnimator nothing waits.
			if ( moveAnimator == null ||
				!moveAnimator.GetCurrentAnimatorStateInfo(0).loop || moveAnimator.GetNextAnimatorStateInfo(0).normalizedTime > 0)
			{
				return false;
			}

			return true;
		}
	}
}

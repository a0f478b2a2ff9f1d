/*
 * Closes the battle. Enter builds the mode's IModeExit, starts a one second fade-out and sends the
 * BattleEnd RPC with the turn count, except in loop flow or on retire. Execute waits for the fade
 * and then runs once, guarded by hasProcessed. It hides the controls and, if the mode asks, hands
 * background and tank models to the result data. It then shuts the battle down, unloads the sound
 * groups Prepare loaded, and calls OnRetire, or OnKpi then OnGame. Finally it disposes the exit
 * object and clears the progress counts.
 */
using Tiger.InGame.State;
using Tiger.Common;
using Tiger.Photon;
using brivovio;
using Sound;

using UnityEngine;

namespace Tiger.InGame.State
{
	// 戦闘終了演算コンポーネント
	public class Close : TBstate<BattleManager>
	{
		// [MUST]リザルト/ホームのタンクアニメがベイルアウト以外の時は、ここを変更する
		const int RESULT_MAIN_TANK_INDEX = 0;

		private bool hasProcessed = false;
		private IModeExit exitConfigurator;
        private ModeExitBuild exitBuilder = new ModeExitBuild();

        public override void Enter(BattleManager entity)
		{
            // Built on each Enter, so the exit matches the battle mode current at that moment.
            exitConfigurator = exitBuilder.Build(GameStatus.CurrentBattleMode);
            entity.Views.PlayFadeOut(1f, new Color());
			this.hasProcessed = false;

			// リタイアでなければ、戦闘終了をマルチ相手に送信する
			if (!entity.isLoopFlow && !entity.Info.Stage.IsRetire)
            {
                PhotonManager.Instance.Send_RpcCommand((int)RPCCommands.BattleEnd, true, entity.NetInfo.TurnCount);
            }
		}

		public override void Execute(BattleManager entity, float delta_frame)
		{
			// Runs nothing until the fade-out ends, then runs at most once per Enter.
			if (entity.Views.IsFading() || this.hasProcessed)
			{
				return;
			}

			// 操作用UIを一斉に非表示
			entity.Views.FixUI.gameObject.SetActive(false);

			// 再開始のための処理(終了するため、扱わない)
			bool isExit = true;

			// [MUST] リザルトデータ受け渡しを配置する(ループフロー以外のみ)
			bool needsResultStaging = false;
            if (isExit)
            {
                // With no exit object, result staging is skipped.
                needsResultStaging = (null == this.exitConfigurator)
                    ? false
                    : this.exitConfigurator.NeedsResultStaging(entity.Info.Stage.IsRetire);
            }
            
			if (needsResultStaging)
			{
				// A won battle shows the tanks stopped, and any other result shows the Crash
				// animation.
				var tankAnimationId = (Common.GameStatus.IsWin) ? TankAnimationID.Stop : TankAnimationID.Crash;
				SendToResultData(entity, tankAnimationId);
			}

            // Detaches the main camera before the shutdown.
            Camera.main.transform.SetParent(null);
			// 後始末
			// [NOTE]シーン遷移するので(ループフローでないことに注意)、
			// 破棄はシーン遷移に任せる
			#region ループフロー以外のみ: 遷移先で不要なパーツなどを削除する
			entity.Shutdown(isExit);
			this.UnloadSoundGroups();
			#endregion

			if (isExit)
            {
                entity.MightSaveOption();

                // 情報集約クラス削除
                var spec = SpecSettings.Instance;
                if (null != spec)
                {
                    spec.Reset();
                }

                Application.targetFrameRate = 60;

                // Retire calls OnRetire only. A normal end records KPI first, so OnKpi can read
                // battle state before OnGame starts the scene change.
                if (null != this.exitConfigurator)
                {
                    if (entity.Info.Stage.IsRetire)
                    {
                        this.exitConfigurator.OnRetire();
                    }
                    else
                    {
                        this.exitConfigurator.OnKpi();
                        this.exitConfigurator.OnGame();
                    }
                }

                entity.ToolBox.Dispose();
                BackKeyService.Instance.Cleanup();
                GameSpeed.Instance.Cleanup();
            }
            else //from BattleManager.RestartBattle()
			{
				// 戦闘を再開させる(ループフローと再挑戦の2パターンが対象)
				entity.Views.FixUI.gameObject.SetActive(true);
				entity.Views.Split.gameObject.SetActive(true);

				// レイドはシード値もローテ
				if (entity.IsReplacedSeedNum)
				{
					entity.SetNewSeedNum();
				}

				entity.ChangeState(BattleStateID.Prepare);
			}

            // RestartBattle対象(遷移する場合はExit()で処理する)
            if (null != this.exitConfigurator)
            {
                // Disposed and nulled, so the next Enter must build a new one.
                this.exitConfigurator.Dispose();
                this.exitConfigurator = null;
            }
			// RestartBattle対象(遷移する場合はExit()で処理する)
			entity.Progress.Clear();

			// Execute1回のみで完了へ
			this.hasProcessed = true;
		}

		/// <summary>
		/// ToolBox is disposed again when the state is left.
		/// </summary>
		public override void Exit(BattleManager entity)
		{
			// 継続対象
			entity.ToolBox.Dispose();
		}

		public override int GetStateType()
		{
			return (int)BattleStateID.Close;
		}

		/// <summary>
		/// リザルトにデータを送る
		/// </summary>
		/// <param name="entity"></param>
		/// <param name="animationId"></param>
		private void SendToResultData(BattleManager entity, TankAnimationID animationId)
		{
			// 背景のコピー
			var skydome = entity.Views.GetSkydome(TeamID.Own).transform;
			skydome.transform.SetParent(null);
			// Taking the skydome out of BattleObjectList stops a later BattleObjectList.Destroy
			// from destroying it. The map blocks and tank views below are removed the same way
			// before being handed to ResultData.
			BattleObjectList.Remove(skydome.gameObject);
			var mapBlockTransforms = new Transform[3];
			var map = entity.Views.GetMap(TeamID.Own);
			map.CutOffBlocks(mapBlockTransforms);
			Tiger.OutGame.ResultData.current.SetBgModels(mapBlockTransforms, skydome);
			for (int i = 0; i < mapBlockTransforms.Length; i++)
			{
				BattleObjectList.Remove(mapBlockTransforms[i].gameObject);
			}

			// タンクのコピー
			var tanks = entity.Info.Team.GetMembers(TeamID.Own);
			TankView view = null;
			var tankTransforms = new Transform[tanks.Length];
			// Orders the tanks so the main tank is always at slot 0 (iter stays 0) and the others
			// fill the next slots in team order. With three tanks and mainIndex 1, the result is
			// [t1, t0, t2]. A tank with no view leaves its slot null.
			var mainIndex = this.GetMainActorIndex();
			var iter = 0;
			var offset = 0;
			// The knockback float is zeroed only for the Crash animation.
			var isBarrelVisible = (TankAnimationID.Crash == animationId);
			for (int i = 0; i < tanks.Length; i++)
			{
				view = entity.Views.GetTankView(tanks[i]);
				if (view == null) continue;

				view.SetVisible(true);
				view.SetAnimatorParameter(TankAnimatorExtensions.AnimatorMode.Stop.GetTankAnimationParameter());
				view.PlayAnimation(animationId, tanks[i].CommanderRarity);
				if (isBarrelVisible)
				{
					view.AnimatorParameter.Set(TankAnimationFloat.Knockback, 0.0f);
				}
				view.StopAnimation();
				view.Hatch.SetVisible(false);
				view.Hatch.Unmount();

				if (mainIndex == i)
				{
					tankTransforms[iter] = view.gameObject.transform;
				}
				else
				{
					// Skips slot 0, which is reserved for the main tank.
					if (iter == offset)
					{
						++offset;
					}
					tankTransforms[offset] = view.gameObject.transform;
					++offset;
				}
				BattleObjectList.Remove(view.gameObject);
			}
			Tiger.OutGame.ResultData.current.SetTankModels(tankTransforms);
		}

		/// <summary>
		/// リザルト表示のメインチームで表示するメインタンクのIndexを返す
		/// </summary>
		private int GetMainActorIndex()
		{
			var tanks = BattleManager.Instance.Info.Team.GetMembers(TeamID.Own);
			// Offline play always uses RESULT_MAIN_TANK_INDEX. Online play uses the first member
			// on the local player's team, falling back to the same index if none matches.
			if (PhotonManager.Instance.OfflineMode) return RESULT_MAIN_TANK_INDEX;

			for (int i = 0; i < tanks.Length; i++)
			{
				if (PhotonManager.Instance.IsMyTeamIndex(tanks[i].JoinTeam.teamIndex))
				{
					return i;
				}
			}
			return RESULT_MAIN_TANK_INDEX;
		}

		/// <summary>
		/// サウンドアセットバンドルのアンロード
		/// </summary>
		private void UnloadSoundGroups()
		{
			// BGMを止める
			SoundManager.StopBGM();

			// 読み込んだサウンドをアンロードする
			int[] groupIds = new int[]
			{
				2010,
				2030
			};

			// These are the same group IDs Prepare loads in loadSoundGroups, and the two lists
			// must match to free what was loaded.
			for ( int i = 0; i < groupIds.Length; i++ )
			{
				SoundManager.Unload(groupIds[i]);
			}
		}
	}
}

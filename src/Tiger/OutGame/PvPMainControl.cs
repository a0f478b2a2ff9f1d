using System.Collections;
using Caltenex.WebNetwork;
using DBaccessor;
using Message;
using Tiger.Common;
using UnityEngine;

namespace Tiger.OutGame
{
	/// <summary>
	/// Root of the PvPmain_002 scene: the player's league (pvp/info) with its title, the league's
	/// ranking (pvp/ranking) in the ranking dialog, and the way on to the deck screen in PvP mode.
	/// </summary>
	public class PvPMainControl : MonoBehaviour
	{
		[SerializeField] private PvPLeagueTitle _leagueTitle;
		[SerializeField] private ButtonAdapter _rankingButton;
		[SerializeField] private PvPRankingDialog _rankingDialog;
		[SerializeField] private ButtonAdapter _battleButton;

		long _rankingUpdateTime;

		IEnumerator Start()
		{
			yield return PlayerStatus.current.LoadData();
			yield return ApiControl.PvPInfo();
			_rankingDialog.Initialize(MessageManager.Instance.GetMessage(DB.Instance.PvPLeague.get_leagueName(PvPData.CurrentLeague)));
			_rankingButton.onClick.AddListener(OnRanking);
			_battleButton.onClick.AddListener(OnBattle);
			yield return _leagueTitle.Setup(PvPData.CurrentLeague);
		}

		void OnRanking()
		{
			StartCoroutine(ApiControl.PvPRanking(_rankingUpdateTime, res =>
			{
				var replace = res.response.replace;
				_rankingUpdateTime = replace.update_time.GetValueOrDefault(_rankingUpdateTime);
				_rankingDialog.Open(Utility.FromUnixTime(_rankingUpdateTime), replace.top_ranking, replace.user_ranking);
			}));
		}

		void OnBattle()
		{
			if (GameControl.IsBlocked(gameObject)) return;
			BattleMode.Instance.SetMode((uint)BattleMode.Mode.PVP);
			GameControl.GotoScene("DeckSelect_002", true, true, true, HeaderControl.StaminaType.PvPTicket, 1, 11989, true);
		}
	}
}

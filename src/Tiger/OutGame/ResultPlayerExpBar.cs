/*
 * Animates the player's experience bar and rank label from a before snapshot to an after snapshot.
 * Init binds reactive rank and remaining-experience values to the labels and sets both bars to the
 * starting fill. Update is then driven as a coroutine: it fills the bar frame by frame, raises the
 * rank whenever the bar fills, and finally snaps to the after values. IsFinished turns true one
 * frame after that snap.
 */
namespace Tiger.OutGame
{
    using System;
    using UnityEngine;
    using UnityEngine.UI;
    using UniRx;
    using DBaccessor;
    using Message;

    [Serializable]
    public class ResultPlayerExpBar
    {
        [SerializeField]
        Image _beforeExpBar;
        [SerializeField]
        Image _afterExpBar;
        [SerializeField]
        Text _nextExpLabel;
        [SerializeField]
        Text _rankLabel;
        [SerializeField]
        Text _rankUpLabel;
        [SerializeField]
        Image _rankUpArrow;

        ResultRecord _before;
        ResultRecord _after;
        int _resultExp = 0;
        bool _isFinished;

        IntReactiveProperty _rank = new IntReactiveProperty();
        IntReactiveProperty _nextExp = new IntReactiveProperty();

        public bool IsFinished { get { return _isFinished; } }

        /// <summary>
        /// AddTo ties the label subscriptions to panelObject, so they are disposed when that object
        /// is destroyed. The starting fill is the experience held divided by the current rank's
        /// full requirement.
        /// </summary>
        public void Init(GameObject panelObject, ResultRecord before, ResultRecord after)
        {
            _isFinished = false;
            _before = before;
            _after = after;
            _resultExp = GetResultExp(before, after);

            // プレイヤーランクをリアクティブに
            _rank.Select(
                rank => MessageManager.Instance.GetMessage(10108, rank)
            ).SubscribeToText(_rankLabel)
                .AddTo(panelObject);

            // 次のレベルまでの経験値というメッセージをセット
            _nextExp.Select(
                next => MessageManager.Instance.GetMessage(10109, next)
            ).SubscribeToText(_nextExpLabel)
                .AddTo(panelObject);

            // ランクアップ演出を外す
            _rankUpLabel.gameObject.SetActive(false);
            _rankUpArrow.gameObject.SetActive(false);

            // 現在の経験値バーをセット
            float current = Mathf.Clamp01((float)before.PlayerExp / (float)GetNextExpDef(before.PlayerRank));
            _beforeExpBar.fillAmount = current;
            _afterExpBar.fillAmount = current;

            // 現在の次レベルまでをセット
            _nextExp.Value = before.PlayerNextExp;
            _rank.Value = before.PlayerRank;
        }

        /// <summary>
        /// Same rank: the plain difference. One rank up: what remained to the next rank plus the
        /// experience held at the new rank. Each further rank adds its full requirement. Example:
        /// before rank 5 with 70 remaining, after rank 7 with 20, and rank 6 needing 150 give 70 +
        /// 20 + 150 = 240.
        /// </summary>
        int GetResultExp(ResultRecord before, ResultRecord after)
		{
			int rankDiff = after.PlayerRank - before.PlayerRank;
			
			if (rankDiff == 0)
				return after.PlayerExp - before.PlayerExp;

			int result = before.PlayerNextExp + after.PlayerExp;
			if (rankDiff == 1)
				return result;
			
			for (int i = 1; i < rankDiff; i++)
			{
				result += GetNextExpDef(before.PlayerRank + i);
			}

			return result;
		}

        /// <summary>
        /// Each frame adds ceil(_resultExp × deltaTime), at least 1, so the whole gain plays in
        /// about one second. For example, 240 at 0.016 s per frame adds 4 per frame and ends after
        /// 60 frames. With no gain the loop is skipped, and the final assignments also correct any
        /// drift caused by rounding.
        /// </summary>
        public System.Collections.IEnumerator Update()
        {
            int startExp = _before.PlayerExp;
            int startNextExp = _before.PlayerNextExp;
            int deltaExp = 0;
            int totalExp = 0;
            while (_resultExp > totalExp)
            {
                int delta = Mathf.Clamp(Mathf.CeilToInt(_resultExp * Time.deltaTime), 1, int.MaxValue);
                deltaExp = Mathf.Clamp(deltaExp + delta, 1, _resultExp);
                totalExp += delta;
                _nextExp.Value = Mathf.Clamp(_nextExp.Value - delta, 0, int.MaxValue);

                float currentExpRate = Mathf.Clamp01((float)(startExp + deltaExp) / (float)GetNextExpDef(_rank.Value));
                _afterExpBar.fillAmount = currentExpRate;

                if (currentExpRate >= 1f)
                {
                    _rank.Value++;

                    // ランクアップ演出を出す
                    _rankUpLabel.gameObject.SetActive(true);
                    _rankUpArrow.gameObject.SetActive(true);

                    // ゲージをリセット
                    _beforeExpBar.fillAmount = 0f;
                    // The overflow is measured against the old rank's requirement, not the new
                    // one.
                    _afterExpBar.fillAmount = (currentExpRate - 1f);

                    int nextExp = DB.Instance.PlayerExpTable.NextExp((uint)_rank.Value);
                    
                    _nextExp.Value = nextExp;

                    // 余剰分があれば残しつつ、次レベルスタートに戻す
                    startExp = 0;
                    startNextExp = nextExp;
                    deltaExp = 0;
                }

                yield return null;
            }

            // 結果に補正を書ける
            _rank.Value = _after.PlayerRank;
            _nextExp.Value = _after.PlayerNextExp;

            _afterExpBar.fillAmount = (float)_after.PlayerExp / (float)GetNextExpDef(_after.PlayerRank);

            yield return null;

            _isFinished = true;
        }

        int GetNextExpDef(int level)
        {
            return DB.Instance.PlayerExpTable.NextExp((uint)level);
        }
    }
}

/*
 * Draws an integer with one digit image per place and an optional plus sign. Awake sets the
 * displayable range from the digit count, and Set clamps the value into it. The value is then
 * split into decimal digits through a queue shared by every instance, and each digit's sprite is
 * fetched for a colour uid.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.InGame.UI
{
    public class NumbersView : MonoBehaviour
    {
        [SerializeField]
        private Image[] digits;
        [SerializeField]
        private Image plus;
        private int min;
        private int max;

        /// <summary>
        /// Static and shared; Apply clears it on entry and drains it before returning, so no digits
        /// carry over between calls.
        /// </summary>
        private static Queue<int> TemporalNumbersQueue = new Queue<int>(9);

        /// <summary>
        /// ダメージ数値のUI設定する
        /// </summary>
        public void Set(uint reactionColorUid, int amount, out uint dstDigitNum, bool isPlus = false)
        {
            if (IsOutOfRange(amount))
            {
                // Negative values become 0 and larger ones become the maximum; for example, 1234
                // with three digit images shows 999.
                amount = brivovio.TBMath.Clamp(amount, min, max);
            }

            Apply(reactionColorUid, amount, out dstDigitNum);
            SwitchPlus(isPlus);
        }

        /// <summary>
        /// 数値表示を非表示にする
        /// </summary>
        public void Unset()
        {
            for (int i = 0; i < digits.Length; i++)
            {
                digits[i].sprite = null;
                digits[i].gameObject.SetActive(false);
            }
            SwitchPlus(false);
        }

        private void SwitchPlus(bool isActive)
        {
            plus.gameObject.SetActive(isActive);
        }

        #region 桁計算

        /// <summary>
        /// デジットから許容数を決定する
        /// </summary>
        private void SetRange() 
        {
            min = 0;
            // Three digit images give a max of 10^3 - 1 = 999.
            max = brivovio.TBMath.Pow(10, digits.Length).GetInt() - 1;
        }

        private bool IsOutOfRange(int amount)
        {
            return amount < min || max < amount;
        }

        private void Apply(uint reactionColorUid, int amount, out uint dstDigitNum)
        {
            dstDigitNum = 0;
            // 数を文字数分、キューに格納
            TemporalNumbersQueue.Clear();
            // 0が来ることはないのでdo文で回す。
            do
            {
                // Queues the least significant digit first: 472 queues 2, 7, 4 and sets
                // dstDigitNum to 3.
                TemporalNumbersQueue.Enqueue(amount % 10);
                amount /= 10;
                dstDigitNum++;
            } while(0 < amount);

            int number = 0;
            // 余っている桁は非表示にしておく
            for (int i = TemporalNumbersQueue.Count; i < digits.Length; i++)
            {
                digits[i].sprite = null;
                digits[i].gameObject.SetActive(false);
            }

            Sprite sprite = null;
            // キューが空になるまでやる。
            while (0 < TemporalNumbersQueue.Count)
            {
                number = TemporalNumbersQueue.Dequeue();
                sprite = ReactionResources.Instance.GetNumber(reactionColorUid, number);
                // The index is the count left after dequeuing, so the units digit lands in the
                // last used slot: for 472, digits[2]=2, digits[1]=7 and digits[0]=4.
                digits[TemporalNumbersQueue.Count].sprite = sprite;
                // A colour with no sprite for this digit leaves that slot hidden.
                digits[TemporalNumbersQueue.Count].gameObject.SetActive(null != sprite);
            }
        }
        #endregion
        

        private void Awake()
        {
            SetRange();
        }
    }
}

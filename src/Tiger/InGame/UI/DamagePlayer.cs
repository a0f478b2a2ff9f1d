/*
 * Pops damage reactions over a tank, on the split-screen view of the actor's team. Start fills a
 * fixed ring of Reaction instances under this transform. Each Play call projects the tank's centre
 * into that view's rect, adds random jitter and resolves the UI settings uid, then hands the
 * position and number to the next slot in the ring. A slot is reused in turn whether or not its
 * previous animation has finished.
 */
using brivovio;
using UnityEngine;

namespace Tiger.InGame.UI
{
    /// <summary>
    /// ダメージ系のリアクションを再生する
    /// </summary>
    public class DamagePlayer : MonoBehaviour
    {
        [SerializeField]
        private Reaction viewPrefab;
        [SerializeField]
        private uint instanceNum = 20;

        private Reaction[] instances;
        /// <summary>
        /// Next ring slot; it wraps to 0 after instanceNum calls, so with 20 instances the 21st
        /// call reuses slot 0.
        /// </summary>
        private uint pushIndex = 0;

        private void Start()
        {
            instances = new Reaction[instanceNum];
            for (int i = 0; i < instances.Length; i++)
            {
                instances[i] = Instantiate(viewPrefab, transform);
                // Records this transform so the reaction reparents back here when its animation
                // ends.
                instances[i].Initialize(transform);
                instances[i].transform.localScale = Vector3.one;
            }
        }

        /// <summary>
        /// リアクションの再生
        /// </summary>
        /// <param name="actionDefUid">バトルアクションuid</param>
        /// <param name="type">リアクションのタイプ</param>
        /// <param name="num">数値</param>
        /// <param name="actor">誰に表示するのか</param>
        /// <param name="isHit">当たった場合はtrue 当たらなかった場合にはfalse</param>
        public void Play(uint actionDefUid, ReactionType type, int num, Actor actor, bool isHit)
        {
            if (actor == null || actor.JoinTeam.teamId == TeamID.Nil)
            {
                return;
            }
            SplitView child = BattleManager.Instance.Views.Split.GetView(actor.JoinTeam.teamId);
            if (null == child)
            {
                return;
            }
            Camera camera = child.Camera;
            TankView tank = BattleManager.Instance.Views.GetTankView(actor);
            if (!tank.IsValid())
            {
                return;
            }

            // The normalising size is the full screen, or the camera's render texture when it
            // draws into one.
            Vector2 max = new Vector2(Screen.width, Screen.height);
            if (null != camera.targetTexture)
            {
                max.x = camera.targetTexture.width;
                max.y = camera.targetTexture.height;
            }
            Transform parent = tank.CenterLocator;
            if (null == parent)
            {
                parent = tank.gameObject.transform;
            }
            Vector3 position = RectTransformUtility.WorldToScreenPoint(camera, parent.position);
            // Example: with a 1920x1080 texture, point (960, 270) gives (0.5, 0.25); an 800x600
            // rect with pivot (0.5, 0.5) then yields local (0, -150). Without a RectTransform the
            // raw pixel position is kept.
            Vector2 noodlePosition = new Vector2(position.x / max.x, position.y / max.y);
            RectTransform childRect = child.RectTransform;
            if (null != childRect)
            {
                Vector2 pivot = childRect.pivot;
                position.x = childRect.rect.width * (noodlePosition.x - pivot.x);
                position.y = childRect.rect.height * (noodlePosition.y - pivot.y);
            }
            brivovio.TBrand brand = new brivovio.TBrand();
            // Adds up to 100 units of horizontal and 50 units of vertical jitter, which spreads
            // successive numbers apart.
            position.x += brand.Range(new TBFixedDecimal(-100f), new TBFixedDecimal(100f)).GetFloat();
            position.y += brand.Range(new TBFixedDecimal(-50f), new TBFixedDecimal(50f)).GetFloat();

            uint index = Reaction.GetSettingsUid(actionDefUid, type, num, isHit);
            instances[pushIndex].SetPosition(position, childRect);
            instances[pushIndex].Play(index, num);
            pushIndex = (pushIndex + 1) % instanceNum;
        }

        /// <summary>
        /// A hit of 1000 or more is Large and a hit of 100 to 999 is Middle; anything lower, or any
        /// miss, is Default.
        /// </summary>
        private DamageFontSize GetFontSize(int num, bool isHit)
        {
            if (!isHit) { return DamageFontSize.Default; }

            if (1000 <= num) { return DamageFontSize.Large; }

            if (100 <= num) { return DamageFontSize.Middle; }

            return DamageFontSize.Default;
        }
    }
}

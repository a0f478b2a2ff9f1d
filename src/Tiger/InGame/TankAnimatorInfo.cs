/*
 * Caches one TankAnimationStateInfo per animation id. The cache is filled once from an Animator
 * and a parameter table, then read by id through the indexer.
 */
namespace Tiger.InGame
{
    /// <summary>
    /// 戦車アニメーションクリップ情報
    /// 
    /// 戦車ごとに独自に持つタンクビューから取り出したAnimationClipの情報
    /// Animation Clipはミリ扱いではなく秒扱い
    /// </summary>
    public class TankAnimatorInfo
    {
        private TankAnimationStateInfo[] infoes;

        public TankAnimationStateInfo this[TankAnimationID id]
        {
            // Valid only after Initialize; the id is used directly as an array index from 0 to
            // AnimationNum - 1.
            get { return infoes[(int)id]; }
        }

        public void Initialize(UnityEngine.Animator animator, TankAnimation.ITankAnimatorParameter parameter )
        {
            infoes = new TankAnimationStateInfo[TankAnimatorExtensions.AnimationNum];
            for (int i = 0; i < infoes.Length; ++i)
            {
                infoes[i] = animator.GetStateInfo((TankAnimationID)i, parameter);
            }
        }
    }
}

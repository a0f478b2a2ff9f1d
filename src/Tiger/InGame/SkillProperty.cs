/*
 * Data describing one requested skill use, shared by a SkillOrder and its SkillPreOrder. Extension
 * methods send it as an RPC and compare it with an actor and a slot.
 */
using Tiger.Common;
using Tiger.InGame.Net;
using Tiger.Photon;

namespace Tiger.InGame
{
    /// <summary>
    /// スキルキューにスキル名とポインタを記録する部分。キューから取り出すのに使う。
    /// </summary>
    public class SkillProperty 
    {
        public Actor owner;
        public int slotIndex;
        public uint actionParamUid;
        public long requestTurnCount;
    }

    /// <summary>
    /// 特殊な変数に依存して起こす複雑振る舞いを、できるだけ見やすくするには、
    /// インスタンスメソッド内の処理ではなく静的メソッドの引数を書き換えた方が良い。
    /// </summary>
    public static class SkillPropertyExtensions
    {
        public static bool SendToRPC(this SkillProperty self, PhotonManager networkManager, BattleNetInfo netInfo)
        {
            if (null == networkManager || null == netInfo || null == self.owner)
            {
                return false;
            }
            // The turn count is written into the property itself before sending, so later reads of
            // requestTurnCount, such as AddOrigin's, get the stamped value.
            self.requestTurnCount = netInfo.TurnCount;
            
            networkManager.
                Send_RpcCommand(
                    1006,
                    true,
                    (int)self.actionParamUid, self.owner.JoinTeam.uniqueId, self.owner.JoinTeam.teamId.ToInt(), self.requestTurnCount, self.slotIndex, SkillOrderService.UseOrderService
                    );
            return true;
        }

        /// <summary>
        /// 行動実体とスロットで比較する。
        /// </summary>
        public static bool IsSame(this SkillProperty self, Actor actor, int slotIndex)
        {
            // An extension method can be called on a null reference, hence this check; a match
            // needs both the same owner and the same slot.
            if (null == self || null == actor)
            {
                return false;
            }
            return (self.owner == actor && self.slotIndex == slotIndex);
        }
    }
}

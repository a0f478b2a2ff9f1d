/*
 * Tracks which action an actor is currently charging and, separately, which action parameter
 * should get direction-queue handling when that charge is released. Charge records a new charging
 * action and drops any earlier discharge target, so MightSetActionOnDischarge has to be called
 * after Charge. CanDischarge matches a parameter only while a charge is held.
 */
using Tiger.InGame.DataAccessor;
namespace Tiger.InGame
{
    public class ActionChargeStatus
    {
        /// <summary>
        /// Zero means nothing is being charged; HasCharging treats any nonzero value as an active
        /// charge.
        /// </summary>
        private uint chargingDefUid = 0;

        /// <summary>
        /// 解放時に演出キューの対象になる行動。
        /// </summary>
        private uint dischargeActionParamUid = 0;

        public ActionChargeStatus()
        {
        }

        public void Clear()
        {
            chargingDefUid = 0;
            dischargeActionParamUid = 0;
        }

        /// <summary>
        /// Replacing the charge also clears the discharge target, so a target set for an earlier
        /// charge never carries over.
        /// </summary>
        public void Charge(uint actionDefUid)
        {
            chargingDefUid = actionDefUid;
            dischargeActionParamUid = 0;
        }

        public bool HasCharging()
        {
            return (0 != chargingDefUid ) ? ( true ) : ( false );
        }
        public bool HasCharging(uint actionDefUid)
        {
            if (0 == actionDefUid)
            {
                return false;
            }

            return (chargingDefUid == actionDefUid);
        }

        public void MightSetActionOnDischarge( uint actionParamUid )
        {
            // A zero parameter is ignored and leaves any previously set target in place.
            if( 0 == actionParamUid )
            {
                return;
            }

            dischargeActionParamUid = actionParamUid;
        }

        /// <summary>
        /// 行動が解放された時に、演出キューに処理を行う必要があるか。
        /// </summary>
        /// <returns></returns>
        public bool CanDischarge(uint actionParamUid)
        {
            if ( !HasCharging() )
            {
                return false;
            }
            // The values are compared directly, so while a charge is held and no target is set, a
            // query for 0 also matches.
            return (dischargeActionParamUid == actionParamUid);
        }

        
    }
}

/*
 * Maps tank animation event ids to the locator names searched for them, so several events can
 * share one locator.
 */
using System;

namespace Tiger.InGame
{
    public static class TankAnimationEventExtensions
    {
        /// <summary>
        /// Counts the declared names, so two names that share one value are counted twice.
        /// </summary>
        public static readonly int EventNum = Enum.GetNames(typeof(TankAnimationEventID)).Length;

        /// <summary>
        /// ロケーター検索用の名前を返す
        /// </summary>
        public static string GetLocatorName(this TankAnimationEventID myself)
        {
            switch (myself)
            {
                // blast has no locator of its own and uses hit_bottom; dust_on and dust_off both
                // use hit_back.
                case TankAnimationEventID.blast:
                    return TankAnimationEventID.hit_bottom.ToString();

                case TankAnimationEventID.dust_on:
                case TankAnimationEventID.dust_off:
                    return TankAnimationEventID.hit_back.ToString();

                default:
                    break;
            }
            return myself.ToString();
        }

    }
}

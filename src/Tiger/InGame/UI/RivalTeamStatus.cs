/*
 * Team container for rival panels. It gathers only child RivalStatus components that are active at
 * that moment.
 */
using Tiger.OutGame;

namespace Tiger.InGame.UI
{
    public class RivalTeamStatus : TeamStatusBase<RivalStatus>
    {
        public override void Initialize()
        {
            // Without includeInactive, inactive panels are left out of _member.
            _member = gameObject.GetComponentsInChildren<RivalStatus>();
        }
    }
}

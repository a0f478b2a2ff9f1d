/*
 * Appends one team's members from the TeamInfo to the end of the list instead of filtering it. It
 * returns the number added rather than the list size.
 */
using System.Collections.Generic;

namespace Tiger.InGame
{
    namespace ActorSelect
    {
        public class SelectTeam : ISelectableActor
        {
            private TeamInfo _info        = null;
            private TeamID   _id          = TeamID.Nil;


            public SelectTeam(TeamID id, TeamInfo info)
            {
                _id   = id;
                _info = info;
            }

            public uint Select(List<Actor> targets)
            {
                var actors = _info.GetMembers(_id);
                // A team with no member array returns 0 and leaves the list unchanged.
                if (null == actors) return 0u;

                targets.AddRange(actors);

                return (uint)actors.Length;
            }
        }
    }
}

/*
 * Tries the first selector on a copy of the list and, when it keeps at least one actor, copies
 * that result back. Otherwise the second selector filters the untouched original. A null selector
 * is skipped, so with both null the list comes back unchanged.
 */
using System.Collections.Generic;

namespace Tiger.InGame
{
    namespace ActorSelect
    {
        // NOTE::
        // 第一引数のセレクターから選択出来なかった場合に第二引数を行う
        public class SelectIfNotFound : ISelectableActor
        {
            ISelectableActor _atFirst;
            ISelectableActor _onNotFound;

            List<Actor>      _copyTargets;


            public SelectIfNotFound(ISelectableActor atFirst, ISelectableActor onNotFound)
            {
                _atFirst = atFirst;
                _onNotFound = onNotFound;
                _copyTargets = new List<Actor>();
            }

            public uint Select(List<Actor> targets)
            {
                if (null == targets) return 0u;

                // A copy is used because selectors change the list they are given, and a failed
                // first attempt must leave the original for the fallback. The field is reused
                // across calls and cleared on both exits.
                _copyTargets.AddRange(targets);

                // IsFoundOnFirst:::::::::
                if (null != _atFirst)
                {
                    if(0u < _atFirst.Select(_copyTargets))
                    {
                        targets.Clear();
                        targets.AddRange(_copyTargets);
                        _copyTargets.Clear();

                        return (uint)targets.Count;
                    }
                }

                // IsNotFoundOnFirst:::::::
                if (null != _onNotFound)
                {
                    _onNotFound.Select(targets);
                }

                _copyTargets.Clear();

                return (uint)targets.Count;
            }
        }
    }
}

/*
 * Builds one result icon per drop through the GenericContentsMaker base and fills each icon with
 * its drop's type and reward. SetData must run first, because the other two methods loop over the
 * icons it stored.
 */
using System;
using UnityEngine;

namespace Tiger.OutGame
{
    [Serializable]
    public class ResultItemContent : GenericContentsMaker<ResultItemIconControl, ResultData.Drop>
    {
        ResultItemIconControl[] _activeContents;

        public void SetData(params ResultData.Drop[] data)
        {
            MakeAndSetActiveContents(data);

            _activeContents = GetContents(false);
            for (int i = 0; i < _activeContents.Length; i++)
            {
                // Indexes data by icon position, so data needs at least as many entries as there
                // are icons. A null entry leaves its icon unfilled.
                var entry = data[i];
                if(entry == null) continue;
                _activeContents[i].SetInfo(entry.type, entry.content);
            }
        }

        public void SetOnIconEvent(Action<Reward> action)
        {
            for (int i = 0; i < _activeContents.Length; i++)
            {
                _activeContents[i].SetOnIconEvent(action);
            }
        }

        public void SetIconInteractable(bool isActive)
        {
            for (int i = 0; i < _activeContents.Length; i++)
            {
                _activeContents[i].SetIconInteractable(isActive);
            }
        }
    }
}

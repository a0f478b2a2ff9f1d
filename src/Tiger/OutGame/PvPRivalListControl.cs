/*
 * Lists rivals and keeps at most one selected, exposing the selected rival's data. Rebuilding and
 * sorting run as coroutines, and per-icon work happens only after each finishes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Caltenex;

namespace Tiger.OutGame {
    public class PvPRivalListControl : GenericTableControl<PvPRivalIconControl, PvPRivalData> {
        private PvPRivalIconControl _currentIcon;
        public PvPRivalData CurrentRivalData { get; private set; }
        /// <summary>
        /// The callbacks are attached once the reset has made every icon: a scrolling list makes
        /// them over several frames.
        /// </summary>
        public void SetData(List<PvPRivalData> data) {
            // Turning the old selection off goes through its toggle callback, which clears
            // _currentIcon and CurrentRivalData before the list is rebuilt.
            if(_currentIcon != null) {
                _currentIcon.SetToggleValue(false);
            }
            StartCoroutine(ResetAndHook(data));
        }
        IEnumerator ResetAndHook(List<PvPRivalData> data) {
            yield return ResetList(data);
            // Callbacks are attached only after ResetList has finished making the icons.
            iconList.ForEach(icon => icon.SetToggleOnEvent(OnIconToggle));
        }
        private void OnIconToggle(PvPRivalIconControl icon, bool isOn) {
            if(icon == null) {
                return;
            }
            if(isOn) {
                if(_currentIcon != null) {
                    // This fires OnIconToggle(old, false), which nulls the selection, so the
                    // assignments below must come after it.
                    _currentIcon.SetToggleValue(false);
                }
                _currentIcon = icon;
                CurrentRivalData = icon.Data;
            } else {
                // Any off event clears the selection; with one row on at a time, that row is the
                // current one.
                _currentIcon = null;
                CurrentRivalData = null;
            }
        }

        PvPRivalSortRule _sortRule;
        public void OnSort(PvPRivalSortRule sortRule) {
            // The rule is kept in a field for the coroutine to read, so a later call changes what
            // an unfinished sort uses.
            _sortRule = sortRule;
            StartCoroutine(SetSort());
        }
        IEnumerator SetSort() {
            yield return SetSortCoroutine(_sortRule);
            // After sorting, each icon refreshes its power text for the new rule.
            iconList.ForEach(icon => icon.OnSortRule(_sortRule));
        }
    }
}

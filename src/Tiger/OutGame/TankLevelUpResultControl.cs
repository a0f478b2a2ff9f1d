/*
 * Shows the tank level-up result dialog. Show pairs the given pre-level-up Tank with a new Tank
 * built from the PlayerStatus entry that has the same id, then fills both icons and the status
 * panel. It then starts a coroutine that waits until GameControl no longer blocks this object,
 * clears the block object, plays a sound and opens the dialog.
 */
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame {
  public class TankLevelUpResultControl : MonoBehaviour {
    public DialogControl dialog;
    public TankIconControl beforeIcon;
    public TankIconControl afterIcon;
    public TankLevelUpStatusControl dialogStatus;

    System.IDisposable showFunc;

    public void Show(Tank beforeData) {
      if (dialog == null || beforeData == null || beforeIcon == null ||
          afterIcon == null || dialogStatus == null)
        return;

      Tank afterData = new Tank(PlayerStatus.current.tankList.Find(a => a.id == beforeData.id));

      beforeIcon.SetData(beforeData);
      afterIcon.SetData(afterData);
      
      dialogStatus.SetDataLevelUp(beforeData, afterData);

      // Disposing the earlier subscription stops a still-pending ShowDialog, so only the latest
      // call opens the dialog.
      if (showFunc != null) showFunc.Dispose();
      showFunc = Observable.FromCoroutine(_ => ShowDialog())
        .Subscribe(_ => showFunc = null)
        .AddTo(this);
    }

    public bool IsShow() {
      return dialog != null && dialog.isActiveAndEnabled;
    }

    IEnumerator ShowDialog() {
      while (GameControl.IsBlocked(gameObject))
        yield return null;

      GameControl.SetBlockObject(null);

      Sound.SoundManager.PlaySE(DBaccessor.SOUNDSE.Defs.SE_1076);

      dialog.Show();
      showFunc = null;
    }
  }
}

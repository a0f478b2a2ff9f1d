using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame {
  /// <summary>
  /// ゲージの表示制御
  /// </summary>
  public class TankStatusBar : MonoBehaviour {
    /// <summary>
    /// 現在のステータスゲージ
    /// </summary>
    [SerializeField]
    Image nowBar;

    /// <summary>
    /// 増加した時のステータスゲージ
    /// </summary>
    [SerializeField]
    Image addBar;

    /// <summary>
    /// 最大時のステータスゲージ
    /// </summary>
    [SerializeField]
    Image maxBar;

    /// <summary>
    /// ステータステキスト
    /// </summary>
    [SerializeField]
    Text statusText;

    /// <summary>
    /// 現在のステータスゲージのセット
    /// </summary>
    /// <param name="rate"></param>
    public void SetNowBar(float rate) {
      if (nowBar == null)
        return;

      // Out-of-range rates are clamped: for example, 1.3 fills the whole bar and -0.2 empties it.
      rate = Mathf.Clamp01(rate);
      nowBar.fillAmount = rate;
    }

    /// <summary>
    /// 増加した時のステータスゲージのセット
    /// </summary>
    /// <param name="rate"></param>
    public void SetAddBar(float rate) {
      // Each bar is optional; a missing Image turns the call into a no-op instead of an exception.
      if (addBar == null)
        return;

      // This is clamped the same way as the current bar, so the increase overlay never exceeds a
      // full gauge.
      rate = Mathf.Clamp01(rate);
      addBar.fillAmount = rate;
    }

    /// <summary>
    /// 最大時のステータスゲージのセット
    /// </summary>
    /// <param name="rate"></param>
    public void SetMaxBar(float rate) {
      if (maxBar == null)
        return;

      // The max bar is clamped in the same way, so all three layers share the 0 to 1 range of
      // Image.fillAmount.
      rate = Mathf.Clamp01(rate);
      maxBar.fillAmount = rate;
    }

    /// <summary>
    /// ステータステキストのセット
    /// </summary>
    /// <param name="setText"></param>
    public void SetStatusText(string setText) {
      // This is skipped when no text is assigned, so gauge-only prefabs can still take status text
      // calls.
      if (statusText == null)
        return;

      statusText.text = setText;
    }
  }
}

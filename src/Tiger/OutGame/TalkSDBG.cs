/*
 * Background for the talk scene: when made to fall, it replays its exit animation, waits for it to
 * stop, then destroys its own game object.
 */
using System.Collections;
using UnityEngine;

namespace Tiger.OutGame
{
    /// <summary>
    /// 背景制御 ※スクリプトトスクリプトレポート用の制御
    /// </summary>
    public class TalkSDBG : TalkBGControl.TalkBG
	{
        public CompositeAnimator comAni;

        [ContextMenu("Out")]
        public override void Fall(GameObject newParent = null)
        {
            base.Fall(newParent);
            StartCoroutine(OutUpdate());
            return;
        }

        IEnumerator OutUpdate()
        {
            if (comAni != null)
            {
                comAni.Replay();
                while(comAni.IsPlaying() == true)
                {
                    yield return null;
                }
            }
            // Also reached when comAni is unset, in which case the object is removed at once.
            Destroy(gameObject);
            yield break;
        }
    }
}

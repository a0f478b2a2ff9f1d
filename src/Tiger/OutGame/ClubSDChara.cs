/*
 * Runs one character image on the club screen. It loads the character's base and laugh sprites,
 * plays an entry animation, and then repeats an idle cycle of a pause followed by a wait
 * animation. Speech and stamp balloons interrupt that cycle. Each action runs in updateCoroutine,
 * and ResetCoroutine stops the current action and destroys its balloon before the next one starts.
 * Stamp sprite loads use loadCoroutine instead. Timed waits share elapsedTime and waitTime, which
 * FixedUpdate advances.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using Message;

namespace Tiger.OutGame
{
  public class ClubSDChara : MonoBehaviour
  {
    /// <summary>
    /// Set false at the start of Load and true at its end; RemoveChara, speak and balloon calls are
    /// ignored while it is false.
    /// </summary>
    public bool loaded
    {
      get;
      protected set;
    }

    public uint charaId
    {
      get;
      protected set;
    }
    public Image sdImage;
    public GameObject shadowObj;
    public GameObject balloon;
    public GameObject stampBalloon;
    public GameObject balloonStage;
    public Text playerName = null;
    [Space]
    public float stopBaseTime = 1.0f;
    public float stopRandomTime = 2.0f;
    public float waitBaseTime = 5.0f;
    public float waitRandomTime = 3.0f;

    [Space]
    public CompositeAnimator inAnime;
    public CompositeAnimator outAnime;
    public CompositeAnimator waitAnime;
    public CompositeAnimator speakAnime;

    [Space]
    public bool isUse;

    Coroutine updateCoroutine = null;
    Coroutine loadCoroutine = null;

    /// <summary>
    /// Shared by TimeWait and the non-looping branch of Wait, so starting either one resets the
    /// timer for the other.
    /// </summary>
    float waitTime = 0.0f;//次の処理までの待機時間
    float elapsedTime = 0.0f;//次の処理までの経過時間
    GameObject balloonBuff;//作成した吹き出しオブジェクト
    public ClubMember clubMember;

    Sprite baseSprite;
    Sprite laughSprite;

    void Start ()
    {
    }

    public void SetChara (uint setCharaId)
    {
      // An id of 0 is ignored, and the current character and its running action stay as they are.
      if (setCharaId == 0)
      {
        return;//キャラIDが飛んできていません
      }
      charaId = setCharaId;
      // Any earlier action and balloon are stopped before Load runs, so two actions never drive
      // the same image.
      ResetCoroutine();
      updateCoroutine = StartCoroutine(Load());
    }

    public void RemoveChara ()
    {
      if (!loaded)
      {
        return;
      }
      ResetCoroutine();
      updateCoroutine = StartCoroutine(Remove());
    }

    public void PlaySpeakAction (float setWaitTime)
    {
      if (!loaded)
      {
        return;
      }
      ResetCoroutine();
      updateCoroutine = StartCoroutine(SpeakAction(setWaitTime));
    }

    public void PlayBalloonTalk (DateTime dateTime, float setWaitTime, string setStr)
    {
      if (!loaded || balloon==null)
      {
        return;
      }

      // Balloons go under balloonStage if it is set, otherwise under this object's parent; with
      // neither, nothing is shown.
      Transform parent = balloonStage != null ? balloonStage.transform : gameObject.transform.parent;
      if(parent == null)
      {
        return;
      }
      // PlaySpeakAction calls ResetCoroutine, which destroys balloonBuff. It must run before the
      // new balloon is created, or the new balloon would be destroyed at once.
      PlaySpeakAction(setWaitTime);

      //吹き出しを生成
      balloonBuff = Instantiate(balloon, parent);
      //吹き出しを編集
      SDBalloonControl bsc = balloonBuff.GetComponent<SDBalloonControl>();
      if (bsc == null)
      {
        return;
      }
      bsc.SetText(gameObject, setStr, setWaitTime);
      //ちらつき防止
      balloonBuff.transform.SetAsLastSibling();
    }

    public void PlayBalloonStamp (DateTime dateTime, float setWaitTime, Sprite setSprite)
    {
      if (!loaded || balloon==null)
      {
        return;
      }

      Transform parent = balloonStage != null ? balloonStage.transform : gameObject.transform.parent;
      if(parent == null)
      {
        return;
      }
      // Same order as the text balloon: the reset inside PlaySpeakAction clears the old balloon
      // before stampBalloon is created.
      PlaySpeakAction(setWaitTime);

      //吹き出しを生成
      balloonBuff = Instantiate(stampBalloon, parent);
      //吹き出しを編集
      SDBalloonControl bsc = balloonBuff.GetComponent<SDBalloonControl>();
      if (bsc == null)
      {
        return;
      }
      bsc.SetStamp(gameObject, setSprite, setWaitTime);
      //ちらつき防止
      balloonBuff.transform.SetAsLastSibling();
    }

    //スタンプ表示（非同期）
    public void PlayBalloonStamp (DateTime dateTime, float setWaitTime, uint resId)
    {
      // A zero wait time or a zero resource id skips the load entirely.
      if (setWaitTime == 0 || resId == 0)
      {
        return;
      }
      // A pending stamp load is cancelled, so only the latest request shows a stamp.
      if (loadCoroutine != null)
      {
        StopCoroutine(loadCoroutine);
        loadCoroutine = null;
      }
      loadCoroutine = StartCoroutine(LoadPlayStamp(dateTime, setWaitTime, resId));
    }

    IEnumerator LoadPlayStamp (DateTime dateTime, float setWaitTime, uint resId)
    {
      if (resId != 0)
      {
        var ab = AssetBundles.AssetBundleManager.LoadAssetAsync(resId, typeof(Sprite));
        if (ab != null)
        {
          yield return new WaitUntil(ab.IsDone);
          var sprite = ab.GetAsset<Sprite> ();
          if (sprite == null)
          {
            yield break;
          }
          // The sprite overload still checks loaded and the balloon, so a stamp that finishes
          // loading before the character is ready is dropped.
          PlayBalloonStamp(dateTime, setWaitTime, sprite);
        }
      }
    }

    IEnumerator Load ()
    {
      loaded = false;
      if (sdImage != null)
      {
        sdImage.gameObject.SetActive(false);
        if (shadowObj != null)
        {
          shadowObj.gameObject.SetActive(false);
        }

        Debug.Log ("charaId = " + charaId);
        var table = DBaccessor.DB.Instance.CharacterInfo;

        uint sdBaseResId = table.get_default_home_sd_image(charaId);
        // If the base sprite fails to load, baseSprite keeps its earlier value and sdImage is left
        // as it was.
        yield return StartCoroutine(LoadSprite((Sprite sprite)=>{
          baseSprite = sprite;
        }, sdBaseResId));
        if(baseSprite != null)
        {
          sdImage.sprite = baseSprite;
        }

        // The laugh sprite is only stored here; SpeakAction swaps it in while the character
        // speaks.
        uint sdLaughResId = table.get_home_sd_laugh_image(charaId);
        yield return StartCoroutine(LoadSprite((Sprite sprite)=>{
          laughSprite = sprite;
        }, sdLaughResId));

        sdImage.gameObject.SetActive(true);
        if(shadowObj != null)
        {
          shadowObj.gameObject.SetActive(true);
        }

        if (inAnime)
        {
          PlayAnime(inAnime);
          //アニメーション再生フレーム対策
          yield return new WaitForSeconds(0.1f);
          // After a 0.1 second delay, IsPlaying is checked every frame until the entry animation
          // ends.
          while (inAnime.IsPlaying())
          {
            yield return null;
          }
        }

        // clubMember is dereferenced here, so it must be assigned before SetChara; the zoom plays
        // only for the player's own character.
        if(HomeBGControl.current != null && clubMember.friend_team.player.friendId == PlayerStatus.current.playerIdValue) {
          HomeBGControl.current.PlayZoomInAnimation(this.gameObject.GetComponent<RectTransform>());
        }
      }
      // loaded becomes true even when sdImage is null, and the idle cycle starts.
      loaded = true;
      PlayWait();
    }

    IEnumerator Remove ()
    {

      // The exit animation plays fully before the image and shadow are hidden and charaId is
      // cleared.
      if (outAnime)
      {
        PlayAnime(outAnime);
        //アニメーション再生フレーム対策
        yield return new WaitForSeconds(0.1f);
        while (outAnime.IsPlaying())
        {
          yield return null;
        }
      }

      if (sdImage != null)
      {
        sdImage.gameObject.SetActive(false);
      }

      if (shadowObj != null)
      {
        shadowObj.gameObject.SetActive(false);
      }
      charaId = 0;
    }

    void PlayWait ()
    {
      if (!loaded)
      {
        return;
      }
      ResetCoroutine();
      updateCoroutine = StartCoroutine(Wait());
    }

    IEnumerator Wait ()
    {
      // Wait and speak animations are stopped first, so the character is still during the pause.
      StopAllAnime();

      //止まっている時間
      yield return StartCoroutine(TimeWait(stopBaseTime + UnityEngine.Random.Range(0.0f, stopRandomTime)));

      if (waitAnime)
      {
        PlayAnime(waitAnime);
        //待機時間
        float waitTimeBuff = waitBaseTime + UnityEngine.Random.Range(0.0f, waitRandomTime);

        // A looping wait animation simply runs for the chosen time. A one-shot animation is
        // replayed whenever it stops, until the time has passed and the last play has finished.
        if (waitAnime.style == CompositeAnimator.Style.Loop)
        {
          yield return StartCoroutine(TimeWait(waitTimeBuff));
        }
        else
        {
          elapsedTime = 0.0f;
          waitTime = waitTimeBuff;
          while (waitAnime.IsPlaying() || (elapsedTime < waitTime))
          {
            if (!waitAnime.IsPlaying())
            {
              PlayAnime(waitAnime);
            }
            yield return null;
          }
        }
      }
      // Starts the next idle cycle through updateCoroutine, so the idle loop repeats until another
      // action replaces it.
      PlayWait();
    }

    IEnumerator SpeakAction (float setWaitTime)
    {
      StopAllAnime();

      if (sdImage != null && laughSprite != null)
      {
        sdImage.sprite = laughSprite;
      }

      PlayAnime(speakAnime);
      yield return StartCoroutine(TimeWait(setWaitTime));
      // The idle cycle is restarted first, and then the base sprite is put back in place of the
      // laugh sprite.
      PlayWait();

      if (sdImage != null && baseSprite != null)
      {
        sdImage.sprite = baseSprite;
      }
    }

    /// <summary>
    /// loadCoroutine is left running, so a stamp load started before a new action can still finish.
    /// </summary>
    void ResetCoroutine ()
    {
      if (updateCoroutine != null)
      {
        StopCoroutine(updateCoroutine);
        updateCoroutine = null;
      }

      if (balloonBuff != null)
      {       
        Destroy(balloonBuff);
        balloonBuff = null;
      }
    }

    IEnumerator LoadSprite(Action<Sprite> loadAction, uint resId)
    {
      // A zero id or a null callback does nothing. If the asset is missing, the callback is not
      // called, so the caller's field keeps its old sprite.
      if ((resId != 0) && (loadAction != null))
      {
        var ab = AssetBundles.AssetBundleManager.LoadAssetAsync(resId, typeof(Sprite));
        if (ab != null)
        {
          yield return new WaitUntil(ab.IsDone);
          var sprite = ab.GetAsset<Sprite> ();
          if (sprite == null)
          {
            yield break;
          }
          loadAction.Invoke(sprite);
        }
      }
    }

    IEnumerator TimeWait (float setWaitTime)
    {
      // Resets the shared timer; the loop ends once FixedUpdate has added enough time to reach
      // waitTime.
      elapsedTime = 0.0f;
      waitTime = setWaitTime;
      while (elapsedTime < waitTime)
      {
        yield return null;
      }
    }

    void FixedUpdate ()
    {
      if (elapsedTime < waitTime)
      {
        // Inside FixedUpdate, Time.deltaTime returns the fixed step, so the timer advances once
        // per physics step.
        elapsedTime += Time.deltaTime;
      }
    }

    void PlayAnime (CompositeAnimator anime)
    {
      if (anime != null)
      {
        anime.enabled = true;
        // Seek is rewound to 0 before Replay, so every play starts from the first frame.
        anime.Seek = 0.0f;
        anime.Replay();
      }
    }

    void StopAllAnime ()
    {
      // Only the wait and speak animations are stopped; the entry and exit animations are never
      // stopped here.
      StopAnime (waitAnime);
      StopAnime (speakAnime);
    }

    void StopAnime (CompositeAnimator anime)
    {
      if (anime != null)
      {
        anime.Seek = 0.0f;
        anime.Stop();
        anime.enabled = false;
      }
    }
  }
}

using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DBaccessor;

namespace Tiger
{
    namespace OutGame
    {
        public class Talk3DControl : TalkControlBase
        {
            public static void SetEpisodeId(uint setId)
            {
                episodeId = setId;
            }

            private const int START_ACTION = 0;
            private const int MIDDLE_ACTION = 1;

            private const int FIRST_LINE = 0;
            private const int SECOND_LINE = 2;

            // キャラクターアクションインデックス
            private const int LEFT_CHARA_OFFSET = 0;
            private const int RIGHT_CHARA_OFFSET = 4;

            [Header("3DChara")]
            public Talk3DCharaControl[] chara;

            [Header("Voice")]
            public GameObject voiceMark;

            [Header("LongVoiceWaitSetting")]
            public float LongVoiceTime = 5.0f;
            public float waitTimeForLongVoice = 1.0f;


            private enum LineAction
            {
                First_Start,
                First_Middle,
                Second_Start,
                Second_Middle,
                Max,
            }


            private float displayWaitTimeCount = 0.0f;

            private bool secondLine = false;
            private float charaActionWaitCount = 0.0f;
            private Coroutine voiceCoroutine = null;
            private Coroutine skipCoroutine = null;
            private List<Coroutine>[] charaActionCoroutine = null;

            private float charaInOutWaitTime = 0;
            private float charaInOutWaitTimeCount = 0;

            /// <summary>
            /// 初期化が終わった時に呼ばれる
            /// </summary>
            protected override IEnumerator SetupEndCoroutine()
            {
                if (talkLog != null)
                {
                    talkLog.newLineAction.Add(OnNewLine);
                }

                charaActionCoroutine = new List<Coroutine>[(int)LineAction.Max];
                for (int i = 0; i < charaActionCoroutine.Length; i++)
                {
                    charaActionCoroutine[i] = new List<Coroutine>();
                }

                yield return StartCoroutine(SetupChara());
                yield return ApiControl.CharacterTalk(episodeId);
            }

            /// <summary>
            /// テーブルデータ添付
            /// </summary>
            protected override void AttacthTable(byte[] data)
            {
                DB.Instance.Talk3DScriptInfo.attach(data);
            }

            protected override void FixedUpdate()
            {
                base.FixedUpdate();
                if (talkState == TalkState.TextDisplay)
                {
                    displayWaitTimeCount += Time.deltaTime;
                    charaActionWaitCount += Time.deltaTime;
                }
            }

            protected override void OnDestroy()
            {
                base.OnDestroy();
                StopCharaPlayCoroutine();
            }

            protected override void OnTouch()
            {
                base.OnTouch();
                if (talkState == TalkState.Showing)
                {
                    skipCoroutine = StartCoroutine(OnSkipLine());
                }
            }

            protected override void LineSetSetup()
            {
                base.LineSetSetup();
                SetChara();
                if (DB.Instance.Talk3DScriptInfo.HasUIDRecord(talkId))
                {
                    charaInOutWaitTime = DB.Instance.Talk3DScriptInfo.charaMoveWait(talkId);
                }
                charaInOutWaitTimeCount = 0;
                if (sound != null)
                {
                    sound.StopVoice();
                }
            }

            protected override void LineSetUpdate()
            {
                if (skipCoroutine != null)
                {
                    return;
                }
                base.LineSetUpdate();
            }

            protected override void WindowOpenUpdate()
            {
                // キャラクターの入場待機
                if (waitMode != WaitMode.Skip)
                {
                    if ((charaInOutWaitTime <= 0 && IsCharaInOut())
                        || charaInOutWaitTime > charaInOutWaitTimeCount)
                    {
                        charaInOutWaitTimeCount += Time.deltaTime;
                        return;
                    }
                }
                base.WindowOpenUpdate();
            }

            protected override void TextDisplaySetup()
            {
                base.TextDisplaySetup();
                UpdateVoice();
                LineStart();
                displayWaitTimeCount = 0;
            }

            protected override void TextDisplayUpdate()
            {
                if (false == touch
                    && waitMode != WaitMode.Skip
                    && IsPlayVoice())
                {
                    return;
                }
                base.TextDisplayUpdate();
            }

            private void UpdateVoice()
            {
                if (voiceMark != null)
                {
                    voiceMark.SetActive(false);
                }
                StopPlayCoroutine(ref voiceCoroutine);

                int gId = GetVoiceId(talkId);

                if (voiceMark != null)
                {
                    voiceMark.SetActive(0 < gId && gId < DB.Instance.SoundVoice.GetSize());
                }
                voiceCoroutine = StartCoroutine(PlayVoiceCoroutine(gId, GetVoiceWaitTime(talkId)));
            }

            private bool IsPlayVoice()
            {
                return (sound != null && sound.IsPlayVoice())
                    || (voiceCoroutine != null);
            }

            private IEnumerator PlayVoiceCoroutine(int voiceId, float waitTime)
            {
                if (sound == null || voiceId <= 0 || DB.Instance.SoundVoice.GetSize() <= voiceId)
                {
                    yield break;
                }

               
                yield return new WaitForSeconds(waitTime);

                sound.PlayVoice(DB.Instance.SoundVoice.group(voiceId), DB.Instance.SoundVoice.fileName(voiceId));
                voiceCoroutine = null;
            }

            private void StopPlayCoroutine(ref Coroutine target)
            {
                if (target != null)
                {
                    StopCoroutine(target);
                    target = null;
                }
            }

            protected override void ShowingSetup()
            {
                base.ShowingSetup();
                if (sound != null)
                {
                    sound.StopVoice();
                }
            }

            protected override bool IsWaitDefault()
            {
                return !autoMode || IsWaitAuto() || (((displayWaitTimeCount < LongVoiceTime) ? autoWaitTime : waitTimeForLongVoice) > timeCount);
            }

            /// <summary>
            /// 全会話終了時に呼ばれる
            /// </summary>
            protected override void OnAllEnd()
            {
                GameControl.GotoScene("MemberDetail"
                    , true
                    , true
                    , true
                    , HeaderControl.StaminaType.Stamina
                    , 10005, 15099
                    , true
                    , 1.0f / 10.0f
                    , 1.0f * 20.0f
                    );

            }
            /// <summary>
            /// sound関連読み込み処理
            /// </summary>
            protected override IEnumerator LoadSound()
            {
                yield return StartCoroutine(base.LoadSound());
                if (talkId == 0 || sound == null)
                {
                    yield break;
                }
                yield return StartCoroutine(sound.SetupGroup(DB.Instance.TalkInfo.VoiceGroup(episodeId)));

                uint idBuff = talkId;
                while (idBuff != 0)
                {
                    int voiceId = GetVoiceId(idBuff);
                    if (0 < voiceId && voiceId < DB.Instance.SoundVoice.GetSize())
                    {
                        yield return StartCoroutine(sound.SetupGroup(DB.Instance.SoundVoice.group(voiceId)));
                    }

                    idBuff = GetNextTalkId(idBuff);
                }
            }

            /// <summary>
            /// 次のデータを取得する モジュール依存
            /// </summary>
            protected override uint GetNextTalkId(uint id)
            {
                return DB.Instance.Talk3DScriptInfo.NextId(id);
            }

            /// <summary>
            /// 選択キャラクターを取得する モジュール依存
            /// </summary>
            protected override uint GetCharaId(uint id)
            {
                return DB.Instance.Talk3DScriptInfo.SelectCharaId(id);
            }

            /// <summary>
            /// 名前を取得する モジュール依存
            /// </summary>
            protected override uint GetNameId(uint id)
            {
                return textId = DB.Instance.Talk3DScriptInfo.Name(id);
            }

            /// <summary>
            /// テキストを取得する モジュール依存
            /// </summary>
            protected override uint GetTalkTextId(uint id)
            {
                return DB.Instance.Talk3DScriptInfo.Text(id);
            }

            /// <summary>
            /// idを文字列に変換する モジュール依存
            /// </summary>
            protected override string GetText(uint messageId)
            {
                if (messageId == 0)
                {
                    return null;
                }
                return Message.MessageManager.Instance.GetMessage((ushort)messageId);
            }

            /// <summary>
            /// ウィンドウの状態を取得する モジュール依存
            /// </summary>
            protected override WindowState GetWindowControl(uint id)
            {
                return (WindowState)DB.Instance.Talk3DScriptInfo.TextWindow(id);
            }

            /// <summary>
            /// ユーザーの操作を取得する モジュール依存
            /// </summary>
            protected override WaitMode GetWaitMode(uint id)
            {
                return (WaitMode)DB.Instance.Talk3DScriptInfo.PageFeed(id);
            }

            /// <summary>
            /// BGMidを取得する
            /// </summary>
            protected override uint GetBGMId(uint id)
            {
                return DB.Instance.Talk3DScriptInfo.bgmId(id);
            }

            /// <summary>
            /// BGM再生待ち時間を取得する
            /// </summary>
            protected override float GetBGMWait(uint id)
            {
                return DB.Instance.Talk3DScriptInfo.bgmWait(id);
            }


            /// <summary>
            /// SEのid最大数を取得する モジュール依存
            /// </summary>
            protected override uint GetSEIdNum()
            {
                return 3;
            }

            /// <summary>
            /// SEのidを取得する モジュール依存
            /// </summary>
            protected override uint GetSEId(uint id, int index)
            {
                return DB.Instance.Talk3DScriptInfo.se_id(id, index);
            }

            /// <summary>
            /// SE開始待ち時間を取得する
            /// </summary>
            protected override float GetSEWait(uint id, int index)
            {
                return DB.Instance.Talk3DScriptInfo.se_wait(id, index);
            }

            /// <summary>
            /// SE再生継続を取得する
            /// </summary>
            protected override bool GetSEContinue(uint id, int index)
            {
                return DB.Instance.Talk3DScriptInfo.se_Continue(id, index) != 0;
            }

            /// <summary>
            /// 停止するSEのidを取得する モジュール依存
            /// </summary>
            protected override uint GetStopSEIdNum()
            {
                return 3;
            }

            /// <summary>
            /// 停止するSEのidを取得する モジュール依存
            /// </summary>
            protected override uint GetStopSEContinue(uint id, int index)
            {
                return DB.Instance.Talk3DScriptInfo.StopSE(id, index);
            }

            /// <summary>
            /// フェード時間を取得する
            /// </summary>
            protected override float GetFadeTime(uint id)
            {
                if (id == 0)
                {
                    return 0;
                }
                return DB.Instance.Talk3DScriptInfo.FadeTime(id);
            }

            /// <summary>
            /// フェード色を取得する
            /// </summary>
            protected override Color GetFadeColor(uint id)
            {
                Color color = Color.clear;
                color.r = DB.Instance.Talk3DScriptInfo.FadeColor_R(id);
                color.g = DB.Instance.Talk3DScriptInfo.FadeColor_G(id);
                color.b = DB.Instance.Talk3DScriptInfo.FadeColor_B(id);
                color.a = DB.Instance.Talk3DScriptInfo.FadeColor_A(id);
                return color;
            }

            /// <summary>
            /// 振動IDを取得する
            /// </summary>
            protected override int GetShakeId(uint id)
            {
                return DB.Instance.Talk3DScriptInfo.shakeId(id);
            }

            /// <summary>
            /// 振動待ち時間を取得する
            /// </summary>
            protected override float GetShakeWait(uint id)
            {
                return DB.Instance.Talk3DScriptInfo.shakeWait(id);
            }

            /// <summary>
            /// 背景のIDを取得する
            /// </summary>
            protected override uint GetBGId(uint id)
            {
                return DB.Instance.Talk3DScriptInfo.BGResId(id);
            }

            /// <summary>
            /// ボイスを再生する為のIDを取得する
            /// </summary>
            private int GetVoiceId(uint id)
            {
                return (int)DB.Instance.Talk3DScriptInfo.voice(id);
            }

            /// <summary>
            /// ボイスを流すタイミングを取得する
            /// </summary>
            private float GetVoiceWaitTime(uint id)
            {
                return DB.Instance.Talk3DScriptInfo.voiceWait(id);
            }

            private IEnumerator SetupChara()
            {
                if (chara.IsNullOrEmpty() || !DB.Instance.Talk3DScriptInfo.HasUIDRecord(talkId))
                {
                    yield break;
                }

                for (int i = 0; i < chara.Length; i++)
                {
                    if (chara[i] == null || i >= RIGHT_CHARA_OFFSET)
                    {
                        continue;
                    }
                    uint charaId = DB.Instance.Talk3DScriptInfo.CharaModel_charaId(talkId, i);

                    if (DB.Instance.CharacterInfo.HasUIDRecord(charaId))
                    {
                        chara[i].SetCharacter(charaId
                                , DB.Instance.Talk3DScriptInfo.CharaModel_body(talkId, i)
                                , DB.Instance.Talk3DScriptInfo.CharaModel_hair(talkId, i)
                                , null);
                    }
                }
                for (int i = 0; i < chara.Length; i++)
                {
                    if (chara[i] == null)
                    {
                        continue;
                    }
                    while (!chara[i].IsLoadEnd())
                    {
                        yield return null;
                    }
                    chara[i].SetTriggerAll(DB.Instance.Talk3DScriptInfo.CharaModel_startTrigger(talkId, i));
                }
            }

            private void SetChara()
            {
                DoFuncToChara((int index, Talk3DCharaControl target) =>
                {
                    if (index >= RIGHT_CHARA_OFFSET)
                    {
                        return;
                    }

                    uint charaId = DB.Instance.Talk3DScriptInfo.CharaModel_charaId(talkId, index);
                    if (DB.Instance.CharacterInfo.HasUIDRecord(charaId))
                    {
                        target.ChangeChara(charaId
                                , DB.Instance.Talk3DScriptInfo.CharaModel_body(talkId, index)
                                , DB.Instance.Talk3DScriptInfo.CharaModel_hair(talkId, index)
                                , DB.Instance.Talk3DScriptInfo.CharaModel_startTrigger(talkId, index));
                    }
                    else
                    {
                        target.Out();
                    }
                });
            }

            private bool IsCharaInOut()
            {
                if (chara.IsNullOrEmpty())
                {
                    return false;
                }

                for (int i = 0; i < chara.Length; i++)
                {
                    if (chara[i] != null && chara[i].IsPlayInOut())
                    {
                        return true;
                    }
                }

                return false;
            }

            private void StopCharaPlayCoroutine()
            {
                if (charaActionCoroutine.IsNullOrEmpty())
                {
                    return;
                }

                for (int i = 0; i < charaActionCoroutine.Length; i++)
                {
                    StopPlayCoroutine(ref charaActionCoroutine[i]);
                }
            }

            private void LineStart()
            {
                secondLine = false;
                charaActionWaitCount = 0.0f;
                StopCharaPlayCoroutine();

                DoFuncToChara((int index, Talk3DCharaControl target) =>
                {
                    AddTrigger(charaActionCoroutine[index], target, GetFirstLineStartTrigger(index));
                    AddTrigger(charaActionCoroutine[index], target, GetFirstLineMiddleTrigger(index));
                });
            }

            private void OnNewLine()
            {
                secondLine = true;
                charaActionWaitCount = 0.0f;
                StopCharaPlayCoroutine();

                DoFuncToChara((int index, Talk3DCharaControl target) =>
                {
                    AddTrigger(charaActionCoroutine[index], target, GetSecondLineStartTrigger(index));
                    AddTrigger(charaActionCoroutine[index], target, GetSecondLineMiddleTrigger(index));
                });
            }

            /// <summary>
            /// 次のテキストまでスキップする
            /// </summary>
            private IEnumerator OnSkipLine()
            {
                StopCharaPlayCoroutine();

                int skipCount = 0;
                int skipEndCount = 0;

                DoFuncToChara((int index, Talk3DCharaControl target) =>
                {
                    var trigger = null as TriggerData;

                    ReflectTrigger(ref trigger, GetFirstLineStartTrigger(index), !secondLine);
                    ReflectTrigger(ref trigger, GetFirstLineMiddleTrigger(index), !secondLine);

                    var meetActionFirstLine = ReflectTrigger(ref trigger, GetSecondLineStartTrigger(index), secondLine);
                    meetActionFirstLine = ReflectTrigger(ref trigger, GetSecondLineMiddleTrigger(index), secondLine) || meetActionFirstLine;

                    if ((trigger != null && trigger.waitTime > charaActionWaitCount)
                        || (!secondLine && meetActionFirstLine))
                    {
                        skipCount++;
                        StartCoroutine(SkipCharaAction(target, trigger, () => { skipEndCount++; }));
                    }
                });

                // At least a frame passes, so the field is cleared after OnTouch has set it.
                do
                {
                    yield return null;
                } while (skipCount > skipEndCount);
                skipCoroutine = null;
            }

            private void DoFuncToChara(System.Action<int, Talk3DCharaControl> func)
            {
                if (chara.IsNullOrEmpty())
                {
                    return;
                }

                for (int i = 0; i < chara.Length; i++)
                {
                    if (i >= RIGHT_CHARA_OFFSET)
                    {
                        break;
                    }
                    if (chara[i] == null)
                    {
                        continue;
                    }
                    func(i, chara[i]);
                }
            }

            private void AddTrigger(List<Coroutine> targetList, Talk3DCharaControl targetChara, TriggerData addData)
            {
                if (targetList == null || targetChara == null || addData == null)
                {
                    return;
                }
                targetList.Add(StartCoroutine(CharaAction(targetChara, addData)));
            }

            private IEnumerator CharaAction(Talk3DCharaControl targetChara, TriggerData trigger)
            {
                if (targetChara == null)
                {
                    yield break;
                }
                while (trigger.waitTime > charaActionWaitCount)
                {
                    yield return null;
                }
                targetChara.SetTriggerAll(trigger.bodyTrigger, trigger.headTrigger, trigger.hairTrigger);
            }

            /// <summary>
            /// キャラクターアクションスキップ
            /// </summary>
            private IEnumerator SkipCharaAction(Talk3DCharaControl targetChara, TriggerData trigger, System.Action endAction)
            {
                if (targetChara != null && trigger != null)
                {
                    targetChara.ResetAnimeAll();

                    targetChara.SetTriggerAll(trigger.bodyTrigger, trigger.headTrigger, trigger.hairTrigger);
                    targetChara.SetDynamicBoneEnabled(false);

                    yield return null;

                    SetCharaAnimationSpeed(targetChara, 100000.0f);

                    yield return null;

                    SetCharaAnimationSpeed(targetChara, 1);

                    targetChara.SetDynamicBoneEnabled(true);
                }
                endAction();
            }

            private void SetCharaAnimationSpeed(Talk3DCharaControl targetChara, float setSpeed)
            {
                if (targetChara == null)
                {
                    return;
                }
                SetAnimatorSpeed(targetChara.bodyObject, setSpeed);
                SetAnimatorSpeed(targetChara.headObject, setSpeed);
                SetAnimatorSpeed(targetChara.hairObject, setSpeed);
            }

            private void SetAnimatorSpeed(GameObject target, float setSpeed)
            {
                if (target == null)
                {
                    return;
                }

                Animator animator = target.GetComponent<Animator>();
                if (animator == null)
                {
                    return;
                }

                animator.speed = setSpeed;
            }

            private void StopPlayCoroutine(ref List<Coroutine> target)
            {
                if (target.IsNullOrEmpty())
                {
                    return;
                }

                for (int i = 0; i < target.Count; i++)
                {
                    if (target[i] == null)
                    {
                        continue;
                    }
                    StopCoroutine(target[i]);
                }
                target.Clear();
            }

            private class TriggerData
            {
                public float waitTime = 0.0f;
                public string bodyTrigger = string.Empty;
                public string headTrigger = string.Empty;
                public string hairTrigger = string.Empty;
            }

            private bool ReflectTrigger(ref TriggerData target, TriggerData refrectData, bool timeUpdate)
            {
                if (refrectData == null)
                {
                    return false;
                }

                if (target == null)
                {
                    target = refrectData;
                }
                else
                {
                    if (timeUpdate)
                    {
                        target.waitTime = refrectData.waitTime;
                    }
                    target.bodyTrigger = refrectData.bodyTrigger.IsNullOrEmpty() ? target.bodyTrigger : refrectData.bodyTrigger;
                    target.headTrigger = refrectData.headTrigger.IsNullOrEmpty() ? target.headTrigger : refrectData.headTrigger;
                    target.hairTrigger = refrectData.hairTrigger.IsNullOrEmpty() ? target.hairTrigger : refrectData.hairTrigger;
                }
                return true;
            }

            private TriggerData GetFirstLineStartTrigger(int index)
            {
                TriggerData target = new TriggerData();
                target.waitTime = DB.Instance.Talk3DScriptInfo.CharaModel_firstLineStartTtime(talkId, index);
                target.bodyTrigger = DB.Instance.Talk3DScriptInfo.CharaModel_firstLineStartTrigger_Boby(talkId, index);
                target.headTrigger = DB.Instance.Talk3DScriptInfo.CharaModel_firstLineStartTrigger_Head(talkId, index);
                target.hairTrigger = DB.Instance.Talk3DScriptInfo.CharaModel_firstLineStartTrigger_Hair(talkId, index);

                return (!target.bodyTrigger.IsNullOrEmpty() || !target.headTrigger.IsNullOrEmpty() || !target.hairTrigger.IsNullOrEmpty()) ? target : null;
            }

            private TriggerData GetFirstLineMiddleTrigger(int index)
            {
                TriggerData target = new TriggerData();
                target.waitTime = DB.Instance.Talk3DScriptInfo.CharaModel_firstLineMiddleTtime(talkId, index);
                target.bodyTrigger = DB.Instance.Talk3DScriptInfo.CharaModel_firstLineMiddleTrigger_Boby(talkId, index);
                target.headTrigger = DB.Instance.Talk3DScriptInfo.CharaModel_firstLineMiddleTrigger_Head(talkId, index);
                target.hairTrigger = DB.Instance.Talk3DScriptInfo.CharaModel_firstLineMiddleTrigger_Hair(talkId, index);

                return (!target.bodyTrigger.IsNullOrEmpty() || !target.headTrigger.IsNullOrEmpty() || !target.hairTrigger.IsNullOrEmpty()) ? target : null;
            }

            private TriggerData GetSecondLineStartTrigger(int index)
            {
                TriggerData target = new TriggerData();
                target.waitTime = DB.Instance.Talk3DScriptInfo.CharaModel_secondLineStartTtime(talkId, index);
                target.bodyTrigger = DB.Instance.Talk3DScriptInfo.CharaModel_secondLineStartTrigger_Boby(talkId, index);
                target.headTrigger = DB.Instance.Talk3DScriptInfo.CharaModel_secondLineStartTrigger_Head(talkId, index);
                target.hairTrigger = DB.Instance.Talk3DScriptInfo.CharaModel_secondLineStartTrigger_Hair(talkId, index);

                return (!target.bodyTrigger.IsNullOrEmpty() || !target.headTrigger.IsNullOrEmpty() || !target.hairTrigger.IsNullOrEmpty()) ? target : null;
            }

            private TriggerData GetSecondLineMiddleTrigger(int index)
            {
                TriggerData target = new TriggerData();
                target.waitTime = DB.Instance.Talk3DScriptInfo.CharaModel_secondLineMiddleTtime(talkId, index);
                target.bodyTrigger = DB.Instance.Talk3DScriptInfo.CharaModel_secondLineMiddleTrigger_Boby(talkId, index);
                target.headTrigger = DB.Instance.Talk3DScriptInfo.CharaModel_secondLineMiddleTrigger_Head(talkId, index);
                target.hairTrigger = DB.Instance.Talk3DScriptInfo.CharaModel_secondLineMiddleTrigger_Hair(talkId, index);

                return (!target.bodyTrigger.IsNullOrEmpty() || !target.headTrigger.IsNullOrEmpty() || !target.hairTrigger.IsNullOrEmpty()) ? target : null;
            }
        }
    }
}

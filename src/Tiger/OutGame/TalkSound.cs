/*
 * Manages talk-scene audio: loaded sound groups, one BGM, delayed sound effects, voice playback
 * and cached lip-sync data. The list of loaded groups decides which voice requests play, and End
 * unloads those same groups. Each sound effect gets an entry whose coroutine handles an optional
 * delay; Update drops entries that are neither waiting nor playing. End runs again from OnDestroy,
 * stopping voice and sound effects, unloading groups and clearing the lip-sync cache.
 */
using UnityEngine;
using UniRx;
using System.Collections;
using System.Collections.Generic;
using Sound;
using DBaccessor;
using RogoDigital.Lipsync;
using AssetBundles;

//--------------------------------------------------------------------------------
//! \file	音管理
//
//  TalkSound.cs
//--------------------------------------------------------------------------------
namespace Tiger.OutGame
{
    public class TalkSound : MonoBehaviour
    {
        /// <summary>
        /// cor is non-null while the delayed start is pending, and se holds the playing source.
        /// continueFlag exempts the entry from StopSE.
        /// </summary>
        class SEData
        {
            public uint id;
            public CriAtomSource se;
            public bool continueFlag;
            public Coroutine cor;
        }

        Coroutine bgnCoroutine;
        /// <summary>
        /// The last requested BGM id, recorded before any delay ends, so a repeat request during
        /// the delay is ignored.
        /// </summary>
        uint gbmId;

        /// <summary>
        /// Groups added through SetupGroup; PlayVoice plays only from these, and End unloads each
        /// of them.
        /// </summary>
        List<int> groupIdList = new List<int>();

        List<SEData> seList = new List<SEData>();
        Dictionary<uint, LipSyncData> lipSyncDataDict = new Dictionary<uint, LipSyncData>();

        /// <summary>
        /// Unknown or already-listed groups return at once. A group is listed before its load
        /// finishes, so a second request for it does not wait for that load.
        /// </summary>
        public IEnumerator SetupGroup(int setGroupId)
        {
            if (DB.Instance.SoundGroup.HasUIDRecord((uint)setGroupId) == false
                || groupIdList == null
                || groupIdList.Contains(setGroupId) == true)
            {
                yield break;
            }

            groupIdList.Add(setGroupId);


            bool loaded = false;

            yield return Observable.FromCoroutine((_) =>
            {
                return SoundManager.Load(setGroupId);
            })
            .Subscribe(_ =>
            {
                loaded = true;
            })
            .AddTo(this);

            // Polls every frame until the load observable emits. AddTo ties the subscription to
            // this component's lifetime.
            while (loaded == false)
            {
                yield return null;
            }
        }

        void Update()
        {
            SEUpdate();
        }

        void OnDestroy()
        {
            End();
        }

        /// <summary>
        /// RemoveSE does not shrink seList here; the emptied entries are dropped later by SEUpdate.
        /// </summary>
        public void End()
        {
            StopVoice();

            if (seList.IsNullOrEmpty() == false)
            {
                for (int i = 0; i < seList.Count; i++)
                {
                    RemoveSE(seList[i]);
                }
            }

            if (groupIdList.IsNullOrEmpty() == false)
            {
                for (int i = 0; i < groupIdList.Count; i++)
                {
                    SoundManager.Unload(groupIdList[i]);
                }
            }

            groupIdList.Clear();

            ClearLipSyncData();
        }

        /// <summary>
        /// Id 0 is ignored. A pending delayed BGM is cancelled before the new one is scheduled.
        /// </summary>
        public void PlayBGM(uint id, float waitTime)
        {
            if (id == 0 || gbmId == id)
            {
                return;
            }
            if (bgnCoroutine != null)
            {
                StopCoroutine(bgnCoroutine);
                bgnCoroutine = null;
            }

            // The current BGM is stopped before a different id starts. Requesting the same id
            // again returns early, so the current or pending BGM is kept.
            SoundManager.StopBGM();

            bgnCoroutine = StartCoroutine(PlayBGMCoroutine(id, waitTime));
            gbmId = id;
        }

        /// <summary>
        /// When waitTime is 0 or less, the BGM starts without any delay. Group and cue come from
        /// the SoundBGM table.
        /// </summary>
        IEnumerator PlayBGMCoroutine(uint id, float waitTime)
        {
            if (waitTime > 0)
            {
                yield return new WaitForSeconds(waitTime);
            }

            SoundManager.PlayBGM((int)DB.Instance.SoundBGM.get_group(id), DB.Instance.SoundBGM.get_cueId(id));
        }

        /// <summary>
        /// Iterates backwards because entries are removed. An entry stays while its start is
        /// pending or its source is playing.
        /// </summary>
        void SEUpdate()
        {
            if (seList.IsNullOrEmpty())
            {
                return;
            }

            for (int i = seList.Count - 1; i >= 0; i--)
            {
                if (seList[i].cor != null
                    || seList[i].se != null
                    && seList[i].se.status == CriAtomSource.Status.Playing)
                {
                    continue;
                }

                seList.Remove(seList[i]);
            }
        }

        /// <summary>
        /// Id 0 is ignored. Each call adds a new entry, even when the same id is already playing.
        /// </summary>
        public void PlaySE(uint id, float waitTime, bool continueFlag)
        {
            if (id == 0)
            {
                return;
            }

            SEData data = new SEData();

            data.id = id;
            data.cor = StartCoroutine(PlaySECoroutine(data, waitTime, continueFlag));

            seList.Add(data);
        }

        /// <summary>
        /// Only non-continue sound effects stop here; continue sound effects need StopContinueSE
        /// with their id.
        /// </summary>
        public void StopSE()
        {
            if (seList.IsNullOrEmpty())
            {
                return;
            }

            for (int i = seList.Count - 1; i >= 0; i--)
            {
                if (seList[i].continueFlag == false)
                {
                    RemoveSE(seList[i]);
                    seList.Remove(seList[i]);
                }
            }
        }

        /// <summary>
        /// Stops every entry with this id, whatever its continueFlag.
        /// </summary>
        public void StopContinueSE(uint id)
        {
            if (seList.IsNullOrEmpty())
            {
                return;
            }

            for (int i = seList.Count - 1; i >= 0; i--)
            {
                if (seList[i].id == id)
                {
                    RemoveSE(seList[i]);
                    seList.Remove(seList[i]);
                }
            }
        }

        /// <summary>
        /// Cancels a pending start and stops the source. Clearing both fields also lets SEUpdate
        /// prune the entry.
        /// </summary>
        void RemoveSE(SEData data)
        {
            if (data == null)
            {
                return;
            }

            if (data.cor != null)
            {
                StopCoroutine(data.cor);
                data.cor = null;
            }

            if (data.se != null)
            {
                data.se.Stop();
                data.se = null;
            }
        }

        IEnumerator PlaySECoroutine(SEData data, float waitTime, bool continueFlag)
        {
            data.continueFlag = continueFlag;

            if (waitTime > 0)
            {
                yield return new WaitForSeconds(waitTime);
            }

            data.se = SoundManager.PlaySE((int)DB.Instance.SoundSE.get_group(data.id), DB.Instance.SoundSE.get_cueId(data.id), continueFlag);

            // The one-frame yield lets PlaySE store the coroutine handle in data.cor before it is
            // cleared here. Otherwise cor could stay non-null, and SEUpdate would keep the entry
            // forever.
            yield return null;

            data.cor = null;
        }

        /// <summary>
        /// The current voice stops even when the group is not loaded, so such a request silences
        /// any voice.
        /// </summary>
        public void PlayVoice(int group, int cue)
        {
            StopVoice();

            if (groupIdList.IsNullOrEmpty() || !groupIdList.Contains(group))
            {
                return;
            }

            SoundManager.PlayVoice(group, cue);
        }

        public void PlayVoice(int group, string fileName)
        {
            StopVoice();

            if (groupIdList.IsNullOrEmpty() || !groupIdList.Contains(group))
            {
                return;
            }

            SoundManager.PlayVoice(group, fileName);
        }

        public void StopVoice()
        {
            SoundManager.StopVoice();
        }

        public bool IsPlayVoice()
        {
            return SoundManager.IsPlayVoice();
        }

        /// <summary>
        /// Loads one LipSyncData asset and caches it by resource id; id 0 and failed loads cache
        /// nothing.
        /// </summary>
        public IEnumerator LoadLipSyncData(uint resId)
        {
            if (resId != 0)
            {
                LoadAssetOperation ab = null;
                ab = AssetBundleManager.LoadAssetAsync(resId, typeof(LipSyncData));
                
                if (ab != null)
                {
                    yield return new WaitUntil(ab.IsDone);

                    var op = ab.GetAsset<LipSyncData>();
                    if (op == null)
                    {
                        string fileName = DB.Instance.ResourceFiles.get_fileName(resId);
                    }
                    else
                    {
                        // Dictionary.Add throws if this id is already cached, so each id should be
                        // loaded once between ClearLipSyncData calls.
                        lipSyncDataDict.Add(resId, op);
                    }
                }
                else
                {
                    string assetBundleName = DB.Instance.ResourceFiles.get_assetBundleName(resId);
                }
            }
        }

        /// <summary>
        /// Returns null for id 0 or for data that is not loaded.
        /// </summary>
        public LipSyncData GetLipSyncData(uint resId)
        {
            if (resId != 0 && lipSyncDataDict.ContainsKey(resId))
            {
                return lipSyncDataDict[resId];
            }
            return null;
        }

        public void ClearLipSyncData()
        {
            if (lipSyncDataDict == null)
            {
                return;
            }
            lipSyncDataDict.Clear();
        }
    }
}

/*
 * Tracks which talk characters are lit and drives their on/off animations, plus a stage-wide fade.
 * SetSpotlight and RemoveSpotlight only queue changes. UpdateSpotlight applies the queued
 * removals, then the additions. After that, it plays the fade group when the lit set changes
 * between empty and non-empty.
 */
using UnityEngine;
using System.Collections.Generic;

//--------------------------------------------------------------------------------
//! \file	Spotlight
//
//  TalkSpotlight.cs
//--------------------------------------------------------------------------------
namespace Tiger.OutGame
{
    public class TalkSpotlight : MonoBehaviour
    {
        /// <summary>
        /// Both names are matched against CompositeAnimator.group on the character spotlight
        /// objects and on this object.
        /// </summary>
        public string lightOn = "Light On";
        public string lightOff = "Light Off";
        class CharaData
        {
            public TalkSDChara chara;
            public CompositeAnimator[] anime;
        }

        /// <summary>
        /// Animators on this object, fetched the first time UpdateSpotlight runs.
        /// </summary>
        CompositeAnimator[] fadeAnime;
        /// <summary>
        /// Starts false, so an update with nobody lit plays nothing, and the first non-empty update
        /// plays lightOn.
        /// </summary>
        bool fadeOn;

        List<CharaData> charaDataList = new List<CharaData>();

        List<TalkSDChara> addCharaList = new List<TalkSDChara>();
        List<TalkSDChara> deleteCharaList = new List<TalkSDChara>();

        public void SetSpotlight(TalkSDChara target)
        {
            // A character already lit is not queued again unless its removal is pending; changes
            // are queued and applied only on UpdateSpotlight.
            if (charaDataList != null
                && (charaDataList.Find(a => { return a.chara == target; }) == null
                    || deleteCharaList.Contains(target)))
            {
                // A lit character is queued again only when its removal is pending, so it ends lit
                // after the update.
                AddList(target, addCharaList);
            }
        }

        /// <summary>
        /// Only characters already lit are queued; a character still waiting to be added cannot be
        /// removed this way.
        /// </summary>
        public void RemoveSpotlight(TalkSDChara target)
        {
            if (charaDataList != null
                && charaDataList.Find(a => { return a.chara == target; }) != null)
            {
                AddList(target, deleteCharaList);
            }
        }

        public void UpdateSpotlight()
        {
            if (fadeAnime == null)
            {
                fadeAnime = gameObject.GetComponents<CompositeAnimator>();

            }

            // Removals run before additions. For example, a character removed and re-added between
            // updates gets lightOff and then lightOn, and stays lit.
            if (deleteCharaList.IsNullOrEmpty() == false)
            {
                for (int i = 0; i < deleteCharaList.Count; i++)
                {
                    RemoveChara(deleteCharaList[i]);
                }
                deleteCharaList.Clear();
            }

            if (addCharaList.IsNullOrEmpty() == false)
            {
                for (int i = 0; i < addCharaList.Count; i++)
                {
                    AddChara(addCharaList[i]);
                }
                addCharaList.Clear();
            }

            bool newFadeOn = charaDataList.IsNullOrEmpty() == false;

            if (fadeOn != newFadeOn)
            {
                fadeOn = newFadeOn;
                PlayAnime(fadeOn ? lightOn : lightOff, fadeAnime);
            }
        }

        void PlayAnime(string group, CompositeAnimator[] animeArray)
        {
            if (animeArray == null || animeArray.Length <= 0)
            {
                return;
            }

            for (int i = 0; i < animeArray.Length; i++)
            {
                if (animeArray[i] != null
                    && animeArray[i].group == group)
                {
                    // Seeking to 0 first makes Replay start the animation from the beginning.
                    animeArray[i].Seek = 0.0f;
                    animeArray[i].Replay();
                }
            }
        }

        void AddChara(TalkSDChara target)
        {
            // A character without a spotlight object is never added, so it does not count toward
            // the fade.
            if (target == null || target.spotlightObj == null)
            {
                return;
            }

            CharaData data = new CharaData();

            data.chara = target;
            data.anime = target.spotlightObj.GetComponents<CompositeAnimator>();

            PlayAnime(lightOn, data.anime);

            charaDataList.Add(data);
        }

        void RemoveChara(TalkSDChara target)
        {
            if (target == null || charaDataList == null)
            {
                return;
            }

            CharaData data = charaDataList.Find(a => { return a.chara == target; });

            if (data != null)
            {
                PlayAnime(lightOff, data.anime);
                charaDataList.Remove(data);
            }
        }

        void AddList(TalkSDChara target, List<TalkSDChara> list)
        {
            if (target == null || list == null || list.Contains(target))
            {
                return;
            }
            list.Add(target);
        }
    }
}

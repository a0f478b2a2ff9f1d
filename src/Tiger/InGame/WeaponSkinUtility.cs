/*
 * Resolves the skins of a weapon from the skin databases. GetSkinListByWeapon turns a weapon's ten
 * skin UID slots into a list of SKU_MASTER definitions sorted by uid. GetSkins passes that list
 * through FitsToLevelList, which keeps only skins the current player owns, and returns the UIDs.
 * GetBaseSkin searches the same list for the default skin.
 */
using DBDef;
using System;
using System.Collections.Generic;
using System.Linq;
using Tiger;
using UnityEngine;
using Wnd;

namespace Tiger.InGame
{
    //===============================================
    // 武器スキン関連ユーティリティ
    //===============================================
    public static class WeaponSkinUtility
    {
        /// <summary>
        /// 武器UIDから持っているスキンのUID一覧を返す
        /// </summary>
        /// <param name="weaponUid">武器UID</param>
        public static List<uint> GetSkins(uint weaponUid)
        {
            // An unknown weapon UID yields null rather than an empty list, so callers must tell
            // "no weapon" apart from "no owned skins".
            var weaponDB = DBManager.DB_SkinW.GetDef(weaponUid);
            if (weaponDB == null)
            {
                return null;
            }

            var skinByWeapon = GetSkinListByWeapon(weaponDB);

            var retValue = FitsToLevelList(skinByWeapon);

            // Filtering keeps the uid order of GetSkinListByWeapon, and the sort leaves the result
            // in ascending UID order.
            retValue.Sort();

            return retValue;
        }

        /// <summary>
        /// 所持しているスキンのみ返す処理
        /// </summary>
        /// <param name="skuList">対象のスキンリスト</param>
        /// <returns>所持でフィルタ済みのスキンリスト</returns>
        public static List<uint> FitsToLevelList(List<DBDef.SKU_MASTER> skuList)
        {
            var retList = new List<uint>();

            // Membership is found by a linear Find over the player's skin list for each candidate,
            // matching skuUid against the skin's uid.
            var haveWeaponSkinList = PlayerStatus.current.weaponSkinList;
            for (int i = 0; i < skuList.Count; i++)
            {
                var skin = skuList[i];

                // DEFAULT_SKINはPlayerStatusに情報を持たないため無条件で設定する
                if (!skin.NAME.Equals("DEFAULT_SKIN"))
                {
                    // 所持していない場合は追加しない
                    var haveSkin = haveWeaponSkinList.Find(element => element.skuUid == skin.uid);
                    if (haveSkin == null)
                    {
                        continue;
                    }
                }

                retList.Add(skin.uid);
            }

            return retList;
        }

        /// <summary>
        /// 武器UIDからベーススキンのUIDを取得する
        /// </summary>
        /// <param name="weaponUID">武器UID</param>
        /// <returns></returns>
        public static uint GetBaseSkin(uint weaponUID)
        {
            var weaponDB = DBManager.DB_SkinW.GetDef(weaponUID);
            if (weaponDB == null)
            {
                // Returns 0 both for an unknown weapon and for a weapon with no default skin, so 0
                // means "none".
                return 0;
            }

            // Uses a prefix test, unlike the exact-name test in FitsToLevelList, and takes the
            // lowest-uid match because the list is sorted. For example, of uids 5 "DEFAULT_B" and
            // 3 "DEFAULT_A", 3 is returned.
            var baseSkin = WeaponSkinUtility.GetSkinListByWeapon(weaponDB).Find(skin => skin.NAME.StartsWith("DEFAULT"));
            if (baseSkin != null)
            {
                return baseSkin.uid;
            }

            return 0;
        }

        /// <summary>
        /// 武器DBデータからスキン一覧を配列化して返す
        /// </summary>
        /// <param name="weaponDB">武器DBデータ</param>
        /// <returns>武器のスキン一覧をUID順で格納したリスト</returns>
        public static List<DBDef.SKU_MASTER> GetSkinListByWeapon(SKINW weaponDB)
        {
            // Each of the ten slots is looked up in DB_SkinU. A slot whose lookup returns null is
            // dropped below, so the list can hold fewer than ten entries.
            var retValue = new List<DBDef.SKU_MASTER>
            {
                DBManager.DB_SkinU.GetDef(weaponDB.U1_UID),
                DBManager.DB_SkinU.GetDef(weaponDB.U2_UID),
                DBManager.DB_SkinU.GetDef(weaponDB.U3_UID),
                DBManager.DB_SkinU.GetDef(weaponDB.U4_UID),
                DBManager.DB_SkinU.GetDef(weaponDB.U5_UID),
                DBManager.DB_SkinU.GetDef(weaponDB.U6_UID),
                DBManager.DB_SkinU.GetDef(weaponDB.U7_UID),
                DBManager.DB_SkinU.GetDef(weaponDB.U8_UID),
                DBManager.DB_SkinU.GetDef(weaponDB.U9_UID),
                DBManager.DB_SkinU.GetDef(weaponDB.U10_UID),
            };

            // Removes null lookups and sorts by uid ascending. Duplicate entries are kept.
            retValue = (from value
                        in retValue
                        where value != null
                        orderby value.uid ascending
                        select value).ToList();

            return retValue;
        }
    }
}

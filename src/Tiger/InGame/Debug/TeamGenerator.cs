/*
 * Builds a test Team from tank and crew stats edited in the Inspector. Start loads the API layer,
 * the asset bundle manager and the database. Generate must run only after that, because the tank
 * conversion reads a value from the database. Each stat is written to both the Min and the Max
 * field of the tank or card info, and the generated team is also kept in a field.
 */
using System;
using System.Collections;
using DBaccessor;
using Tiger.OutGame;
using UnityEngine;

namespace Tiger.InGame.Debug
{
    [Serializable]
    public class GenerateTankParameter
    {
        public uint weight;
        public int maxHp;
        public int attack;
        public int defense;
        public int reload;
        /// <summary>
        /// Sized to AttributeNum (5), and the array below to WeightTypeNum (4). Editing the arrays
        /// in the Inspector can change these lengths.
        /// </summary>
        public float[] resistDamageScaleByAttribute = new float[TeamGenerator.AttributeNum];
    }

    [Serializable]
    public class GenerateCardParameter
    {
        public uint attribute;
        public int maxHp;
        public int attack;
        public int defense;
        public int reload;
        public int criticalRate;
        public int blockRate;
        public float[] addDamageScaleByTankWeight = new float[TeamGenerator.WeightTypeNum];
    }

    /// <summary>
    /// チーム自動生成クラス
    /// </summary>
    public class TeamGenerator : MonoBehaviour
    {
        /// <summary>
        /// 相性値数
        /// </summary>
        public const int AttributeNum = 5;

        /// <summary>
        /// 戦車の重量値数
        /// </summary>
        public const int WeightTypeNum = 4;

        /// <summary>
        /// チーム数
        /// </summary>
        public const int MaxTeamNum = 5;

        /// <summary>
        /// 乗組員数
        /// </summary>
        public const int MaxCrewNum = 6;


        /// <summary>
        /// 戦車
        /// </summary>
        public GenerateTankParameter tank;


        /// <summary>
        /// 乗組員
        /// </summary>
        public GenerateCardParameter[] crews = new GenerateCardParameter[MaxCrewNum];



        Team team;
        static Func<bool> bps;


        // 初期化
        IEnumerator Start()
        {
            // Each step waits for the previous one to finish. The final loop waits until the
            // database reports ready again after the load.
            yield return Tiger.OutGame.ApiControl.ApiInit(null, null);
            yield return StartCoroutine(GameControl.current.LoadAssetBundleManager());
            yield return new WaitUntil(()=>DBaccessor.DB.IsReady);
            yield return DBaccessor.DB.Instance.Load(2);
            while (!DBaccessor.DB.IsReady)
            {
                yield return null;
            }
        }

        /// <summary>
        /// チーム生成
        /// </summary>
        public Team Generate()
        {
            // Returns null when there is no crew or no tank, so callers must check the result.
            if ((null == crews) || (0 >= crews.Length)) return null;
            if (null == tank) return null;

            Team team = new Team();

            team.tank = ConvertToTank(tank);
            // There is one card per crew entry, so the crew count (6 by default) also sets the
            // tank's seat count.
            team.card = new Card[crews.Length];

            for (int i = 0; i < team.card.Length; ++i)
            {
                team.card[i] = ConvertToCard(crews[i]);
            }

            this.team = team;

            return team;
        }

        Tank ConvertToTank(GenerateTankParameter param)
        {
            // The weight is cast to byte, which keeps only its low 8 bits. The attribute scale
            // array is shared by reference with the Inspector parameter, not copied.
            Tank tank = new Tank(new TANKINFO
            {
                weightType = (byte)param.weight,
                Seat = (null != crews) ? crews.Length : 0,
                HPMin = param.maxHp,
                HPMax = param.maxHp,
                AttackMin = param.attack,
                AttackMax = param.attack,
                DefenceMin = param.defense,
                DefenceMax = param.defense,
                ReloadMin = param.reload,
                ReloadMax = param.reload,
                receiveDamageScaleByAttribute = param.resistDamageScaleByAttribute,
            });

            // Reads the tank level from the database's common key-value table, so the load in
            // Start must have finished.
            tank.level = DB.Instance.CommonKeyValue.IntValue(9004);

            return tank;
        }


        Card ConvertToCard(GenerateCardParameter param)
        {
            Card card = new Card();

            // The card starts at level 1, with every Min and Max pair set to the same configured
            // value.
            card.info.LevelMin = 0;
            card.level = 1;
            card.info.HPMin = param.maxHp;
            card.info.HPMax = param.maxHp;
            card.info.AttackMin = param.attack;
            card.info.AttackMax = param.attack;
            card.info.DefenceMin = param.defense;
            card.info.DefenceMax = param.defense;
            card.info.ReloadMin = param.reload;
            card.info.ReloadMax = param.reload;
            card.info.CriticalMin = param.criticalRate;
            card.info.CriticalMax = param.criticalRate;
            card.info.BlockMin = param.blockRate;
            card.info.BlockMax = param.blockRate;
            card.info.addDamageScaleByRideTankWeight = param.addDamageScaleByTankWeight;
            // The skill definition ids are fixed and the same for every generated card.
            card.info.skillDef = new uint[6] { 5, 1, 2, 4, 4, 4 };

            return card;
        }
    }
}

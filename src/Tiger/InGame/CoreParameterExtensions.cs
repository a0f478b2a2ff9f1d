/*
 * Fills an ICoreParameter from a rival table row or from an out-game team, or copies one parameter
 * into another. Both fill paths start HP at the maximum, scale it in PvP and derive Recast from
 * the values already set.
 */
namespace Tiger.InGame
{
    using DBaccessor;
    using System;
    using System.Runtime.CompilerServices;
    using brivovio;
    using Tiger.Common;
    using Tiger.OutGame;

    public static class CoreParameterExtensions
    {
        /// <summary>
        /// In PvP only, HP is multiplied by the fixed value under common key 20026 and converted
        /// back to int, so a factor of 2 would turn 1000 into 2000. Outside PvP the input is
        /// returned unchanged.
        /// </summary>
        private static int IfNeededScaleHp(int baseHp)
        {
            if (GameStatus.IsPvP)
            {
                TBFixedDecimal num = DB.Instance.CommonKeyValue.FixedValue(20026);
                baseHp = (num * baseHp).GetInt();
            }
            return baseHp;
        }

        public static void SetupParameterFromRivalParamDB(this ICoreParameter myself, uint uid)
        {
            BATTLERIVALPARAM battlerivalparam = DB.Instance.BattleRivalParam[uid];
            myself.Lv = battlerivalparam.level;
            myself.MaxHP = IfNeededScaleHp(battlerivalparam.spec.hp);
            // A rival starts at full HP, after any PvP scaling.
            myself.HP = myself.MaxHP;
            myself.Attack = battlerivalparam.spec.attack;
            myself.Defense = battlerivalparam.spec.defense;
            myself.Reload = battlerivalparam.spec.reload;
            // Called after Reload and the values above are set, since it receives the partly
            // filled parameter.
            myself.Recast = BattleCalculator.CalculateRecast(myself);
            myself.Critical = battlerivalparam.spec.critical;
            myself.Block = battlerivalparam.spec.block;
            // Writes into the existing arrays element by element, so they must be at least as long
            // as the row's arrays; any later elements keep their old values.
            for (int i = 0; i < battlerivalparam.addResists.Length; i++)
            {
                myself.ResistAttributes[i] = new TBFixedDecimal(battlerivalparam.addResists[i], true);
            }
            for (int j = 0; j < battlerivalparam.resistBadEffect.Length; j++)
            {
                myself.ResistBadStatus[j] = battlerivalparam.resistBadEffect[j];
            }
        }

        public static void CopyValues(this ICoreParameter myself, ICoreParameter copyTo)
        {
            copyTo.Lv = myself.Lv;
            copyTo.MaxHP = myself.MaxHP;
            copyTo.HP = myself.HP;
            copyTo.Attack = myself.Attack;
            copyTo.Defense = myself.Defense;
            copyTo.Reload = myself.Reload;
            copyTo.Recast = myself.Recast;
            copyTo.Critical = myself.Critical;
            copyTo.Block = myself.Block;
            // Array.CopyTo copies contents, so copyTo keeps its own arrays, and they must be at
            // least as long as the source's.
            myself.ResistAttributes.CopyTo(copyTo.ResistAttributes, 0);
            myself.ResistBadStatus.CopyTo(copyTo.ResistBadStatus, 0);
        }

        public static void SetupParameterFromTeamData(this ICoreParameter myself, Team teamData)
        {
            if (TBdebug.IsDisableFilter(TBdebug.LogFilter.Parameter))
            {
                TBdebug.EnableFilter(TBdebug.LogFilter.Parameter);
            }
            // The level comes from the first card alone.
            myself.Lv = (uint) teamData.card[0].level;
            myself.MaxHP = IfNeededScaleHp(CoreParameterCalculator.GetTeamHp(teamData));
            myself.HP = myself.MaxHP;
            myself.Attack = CoreParameterCalculator.GetTeamAttack(teamData);
            myself.Defense = CoreParameterCalculator.GetTeamDefense(teamData);
            myself.Reload = CoreParameterCalculator.GetTeamReload(teamData);
            myself.Recast = BattleCalculator.CalculateRecast(myself);
            myself.Critical = CoreParameterCalculator.GetTeamCriticalRate(teamData);
            myself.Block = CoreParameterCalculator.GetTeamBlockRate(teamData);
            // The calculator's arrays are assigned as returned, unlike the rival path, which
            // copies into the existing arrays.
            myself.ResistAttributes = CoreParameterCalculator.GetResistAttributes(teamData);
            myself.ResistBadStatus = CoreParameterCalculator.GetResistBadStatusRates(teamData);
        }
    }
}

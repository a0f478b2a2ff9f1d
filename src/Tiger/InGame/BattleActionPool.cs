/*
 * Owns the three object pools for actions, commands and units, and sizes each level from the one
 * above it. BattleAction.Initialize draws commands from this object, and Dispose frees every pool
 * and sets each type's static ActiveCount back to zero.
 */
using System;
using brivovio;

namespace Tiger.InGame
{
	public class BattleActionPool : IDisposable
	{
		private TBObjectPool<BattleAction> actionPool = null;
		private TBObjectPool<BattleCommand> commandPool = null;
		private TBObjectPool<BattleCommandUnit> unitPool = null;

		public BattleActionPool()
		{
			// 40 actions with a second argument of 20. Commands scale by MaxCommandCountPerAction
			// and units by MaxCommandUnitCountPerCommand.
			int actionMaxNum = 20 * 2;
			int actionHardDebtNum = actionMaxNum / 2;
			this.actionPool = new TBObjectPool<BattleAction>(actionMaxNum, actionHardDebtNum);

			int commandMaxNum = actionMaxNum * BattleDefinitions.MaxCommandCountPerAction;
			int commandHardDebtNum = commandMaxNum / 2;
			this.commandPool = new TBObjectPool<BattleCommand>(commandMaxNum, commandHardDebtNum);

			int unitMaxNum = commandMaxNum * BattleDefinitions.MaxCommandUnitCountPerCommand;
			int unitHardDebtNum = 5 * commandHardDebtNum;
			this.unitPool = new TBObjectPool<BattleCommandUnit>(unitMaxNum, unitHardDebtNum);
		}

		public void Dispose()
		{
			// Each pool is set to null after disposal, so a second Dispose call skips it.
			if (null != this.actionPool)
			{
				this.actionPool.Dispose();
				this.actionPool = null;
				BattleAction.ActiveCount = 0;
			}

			if (null != this.commandPool)
			{
				this.commandPool.Dispose();
				this.commandPool = null;
				BattleCommand.ActiveCount = 0;
			}

			if (null != this.unitPool)
			{
				this.unitPool.Dispose();
				this.unitPool = null;
				BattleCommandUnit.ActiveCount = 0;
			}

			GC.SuppressFinalize(this);
		}

		public BattleAction GetBlankAction()
		{
			return actionPool.Get();
		}

		public BattleCommand GetBlankCommand()
		{
			return commandPool.Get();
		}

		public BattleCommandUnit GetBlankUnit()
		{
			return unitPool.Get();
		}
	}
}

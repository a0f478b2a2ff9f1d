/*
 * Caches display text for actions. For an action-param UID it looks up the skill name and flavor
 * message IDs and the action level in the action table, resolves both IDs to strings through the
 * MessageManager, and keeps the result. Initialize must run before Add or Get, and it clears
 * entries built from earlier sources. Get fills missing entries on demand.
 */
using System.Collections.Generic;
using Message;
using UnityEngine;
using DBaccessor;

namespace Tiger.InGame.UI
{
	public class ActionMessage
	{
		public uint level = 0;
		public string name = string.Empty;
		public string flavor = string.Empty;
	}

	public class ActionMessageCache
	{
		public void Initialize(MessageManager manager, BattleActionParam_accessor actionTable)
		{
			this.manager = manager;
			this.actionTable = actionTable;
			Clear();
		}

		public bool Contains(uint actionParamUid)
		{
			return _messageCache.ContainsKey(actionParamUid);
		}

		public void Clear()
		{
			_messageCache.Clear();
		}

		public void Add(uint actionParamUid)
		{
			uint nameId = actionTable.get_skill_name(actionParamUid);
			uint flavorId = actionTable.get_skill_flavor(actionParamUid);
			uint level = actionTable.get_action_level(actionParamUid);
			ActionMessage messages = new ActionMessage();
			messages.name = manager.GetMessage(nameId);
			messages.flavor = manager.GetMessage(flavorId);
			messages.level = level;
			// Dictionary.Add throws if the UID is already cached, which is why Get checks for the
			// key before calling Add.
			_messageCache.Add(actionParamUid, messages);
		}

		public ActionMessage Get(uint actionParamUid)
		{
			if (_messageCache.ContainsKey(actionParamUid) == false)
			{
				Add(actionParamUid);
			}
			return _messageCache[actionParamUid];
		}

		private MessageManager manager;
		private BattleActionParam_accessor actionTable;
		private Dictionary<uint, ActionMessage> _messageCache = new Dictionary<uint, ActionMessage>();
	}

}

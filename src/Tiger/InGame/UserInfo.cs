using System.Collections.Generic;

namespace Tiger.InGame
{
	/// <summary>
	/// Who controls each actor: the user setting registered for it when the battle was set up.
	/// Actors with no setting are nobody's (rivals).
	/// </summary>
	public class UserInfo
	{
		private Dictionary<Actor, BattleUserSetting> settings = new Dictionary<Actor, BattleUserSetting>();

		public void Clear()
		{
			settings.Clear();
		}

		public void Add(Actor actor, BattleUserSetting setting)
		{
			settings[actor] = setting;
		}

		public bool IsMineActor(Actor actor)
		{
			BattleUserSetting setting;
			return null != actor && settings.TryGetValue(actor, out setting) && setting.IsMine();
		}

		public bool IsAliveOwner(Actor actor)
		{
			BattleUserSetting setting;
			return null != actor && settings.TryGetValue(actor, out setting) && setting.IsAliveOwner();
		}

		public void SetAuto(Actor actor, bool isAuto)
		{
			BattleUserSetting setting;
			if (null != actor && settings.TryGetValue(actor, out setting))
			{
				setting.Auto = isAuto;
			}
		}

		public void SetCanUseExtraOnAuto(Actor actor, bool canUse)
		{
			BattleUserSetting setting;
			if (null != actor && settings.TryGetValue(actor, out setting))
			{
				setting.UseExtraOnAuto = canUse;
			}
		}

		// The owner left the room: the actor goes on under auto control.
		public void Disconnect(Actor actor)
		{
			BattleUserSetting setting;
			if (null != actor && settings.TryGetValue(actor, out setting))
			{
				setting.AliveOwner = false;
				setting.Auto = true;
			}
		}
	}
}

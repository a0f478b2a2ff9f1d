using brivovio;

/*
 * Status 효과(이상 상태, 죽음, 특정 상태)가 발생할 때 발생
 * 다른 Trigger와 다른 유형으로 여러가지 효과가 하나의 Passive Skill에 저장되어 발동되기 때문에
 * 여러가지 유효(관찰대상)한 skill을 체크하는 StatusEffectTrigger가 필요함
 */
namespace Tiger.InGame
{
	public class StatusEffectTrigger : PassiveTrigger
	{
		/// <summary>
		/// Null means any bad status counts; otherwise any one listed group counts.
		/// </summary>
		private uint[] triggerGroupActionDefUids;

		public StatusEffectTrigger() { }

		public void Initialize( Actor owner, uint actionParamUid, ISendPassiveAction sender, uint[] groupActionDefUids = null ) 
		{
			base.Initialize( owner, actionParamUid, sender );
			triggerGroupActionDefUids = groupActionDefUids;
		}

		public override bool CanTrigger()
        {
			if ( false == base.CanTrigger() )
				return false;

            if ( null == triggerGroupActionDefUids )
                return owner.IsSickBadStatus();

            for ( int i = 0; i < triggerGroupActionDefUids.Length; ++i )
            {
                if ( 0 == triggerGroupActionDefUids[i] )
                    continue;

                // The first matching group is enough.
                if ( owner.IsSickGroup( triggerGroupActionDefUids[i] ) )
                    return true;
            }

            return false;
        }

		public override void Cleanup()
		{
			triggerGroupActionDefUids = null;
			base.Cleanup();
		}
	}
}

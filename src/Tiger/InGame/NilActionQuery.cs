/*
 * Action query that rejects every action for any actor or uid.
 */
namespace Tiger.InGame{
	public class NilActionQuery : IActionQuery{
		public bool IsDeserveAction( Actor actor, uint actionUid){
			return false;
		}

	}
}

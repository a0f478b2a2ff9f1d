/*
 * Holds the character id, level and reward for one unlock entry. It is built either from a network
 * reward record or by looking the reward up in the character database. The display name is
 * resolved from the message table on each read.
 */
using UnityEngine;

namespace Tiger.OutGame {
public class UnlockInfo
{
    public uint CharacterId { get; private set; }
    public int Level { get; private set; }
    public string CharacterName {
        get {
			try {
				return Message.MessageManager.Instance.GetMessage(DBaccessor.DB.Instance.CharacterInfo.get_name(CharacterId));
			}
			catch {
				// If the name lookup throws for any reason, a readable placeholder with the raw id
				// is returned instead.
				return "CharacterName: " + CharacterId;
			}
		}
    }
	public Reward Reward { get; private set;}

    public UnlockInfo(Caltenex.WebNetwork.NwoGirlpowerreward data) {
        this.CharacterId = data.character_id;
        this.Level = data.rank;
        this.Reward = new Reward( data.content );
    }

    public UnlockInfo(uint characterInfoUid, int level)
    {
        this.CharacterId = characterInfoUid;
        this.Level = level;

		// An id of 0 skips the database lookup, so Reward stays null.
		if (characterInfoUid != 0)
		{
			var id = DBaccessor.DB.Instance.CharacterInfo.get_UnlockReward(characterInfoUid, level);
			this.Reward = new Reward(id);
		}
    }
}
}

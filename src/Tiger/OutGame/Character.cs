/*
 * Models a player character as its static CHARACTERINFO record plus mutable rank, experience,
 * tension, battle and survival counts and equipped costumes. It can be filled from a network
 * record through SetData, copied from another Character, or created fresh from an info record or
 * its uid, with counters at zero and default costumes. Experience figures derive from Rank through
 * the experience table.
 */
using UnityEngine;
using DBaccessor;

namespace Tiger.OutGame {
	using WebNetwork = Caltenex.WebNetwork;

	public class Character : SortHandler<Character> {
		public Character( WebNetwork.NwoCharacter data ) {
			SetData( data );
		}

		/// <summary>
		/// Copies values but not data, so the copy's data stays null.
		/// </summary>
		public Character( Character other ) {
			info			= other.info;
			Rank			= other.Rank;
			Exp				= other.Exp;
			Tension			= other.Tension;
			BattleCount		= other.BattleCount;
			Survival		= other.Survival;
			bodyCostume		= other.bodyCostume;
			hairCostume		= other.hairCostume;
		}

		public Character( CHARACTERINFO info ) {
			this.info		= info;
			Rank			= 0;
			Exp				= 0;
			Tension			= 0;
			BattleCount		= 0;
			Survival		= 0;
			bodyCostume 	= info.default_costume_body;
			hairCostume		= info.default_costume_hair;
		}

		public Character( uint uid ) : this( DB.Instance.CharacterInfo[ uid ] ) {}


		public WebNetwork.NwoCharacter	data { get; private set; }

		public CHARACTERINFO info { get; private set; }
		public int	Rank { get; set; }
		public int	Exp { get; set; }
		public int	Tension { get; set; }
		public int	BattleCount { get; set; }
		public int	Survival { get; set; }

		public uint	bodyCostume { get; set; }
		public uint	hairCostume { get; set; }

		public int NextExp { get { return (int)DB.Instance.CharacterExpTable.get_NextExp( Rank ); } }
		public int SumExp { get { return (int)DB.Instance.CharacterExpTable.get_SumExp( Rank ) + Exp; } }
		/// <summary>
		/// Clamped at zero: NextExp 100 and Exp 30 give 70, and Exp 120 gives 0.
		/// </summary>
		public int RemainExp { get { return Mathf.Max( NextExp - Exp, 0 ); } }
		public float NextExpRatio { get { return (float)Exp / NextExp; } }

		public string Name {
			get {
				try {
					return Message.MessageManager.Instance.GetMessage( info.name );
				} catch {
					return "Name: " + info.name;
				}
			}
		}

		public void SetData( WebNetwork.NwoCharacter data ) {
			this.data = data;

			info			= DB.Instance.CharacterInfo[ data.character_id ];
			Rank			= data.rank;
			Exp				= data.exp;
			Tension			= data.tension;
			Survival		= data.survival;
			bodyCostume		= (uint)data.costume_body_uid;
			hairCostume		= (uint)data.costume_hair_uid;
		}
	}
}

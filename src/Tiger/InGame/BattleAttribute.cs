/*
 * Holds a battle attribute type id and compares two attributes through the attribute table's
 * weakness rates. The id comes from a card, a raw id, or a rival parameter row, and defaults to 0.
 */
using DBaccessor;
using Tiger.OutGame;

namespace Tiger.InGame
{
    public class BattleAttribute
    {
        private uint uid;

        public BattleAttribute() 
        {
            uid = 0;
        }

        public BattleAttribute( uint attributeUid )
        {
            uid = attributeUid;
        }

        public BattleAttribute( Card card )
        {
			uid = (uint)(( null != card ) ? ( card.info.AttributeType ) : ( 0 ));
        }

        public uint TypeUid
        {
            get { return uid; }
        }

        public void SetupFromRivalParam( uint rivalParamUid )
        {
            uid = DB.Instance.BattleRivalParam.get_attribute( rivalParamUid );
        }
    }

    /// <summary>
    /// The table accessor is read once when the class is first used. A rate below zero counts as
    /// weak and a rate above zero as strong. A rate of exactly zero is neither.
    /// </summary>
    public static class BattleAttributeExtensions
    {
        private static AttributeType_accessor table = DB.Instance.AttributeType;
        public static int AttributeNum = 6; // PropertyTable들은 0:none을 포함해 6으로 잡음

        public static bool IsWeak( this BattleAttribute myself, BattleAttribute rival )
        {
			float weeknessAddRate = GetWeeknessAddRate( myself, rival );
			return ( weeknessAddRate < 0.0f );
        }

        public static bool IsStrong( this BattleAttribute myself, BattleAttribute rival )
        {
			float weeknessAddRate = GetWeeknessAddRate( myself, rival );
			return ( weeknessAddRate > 0.0f );
        }

		public static float GetWeeknessAddRate( this BattleAttribute myself, BattleAttribute rival )
		{
			// The attacker's id goes in as uint and the rival's id is cast to int as the second
			// argument.
			return table.get_weaknessAddRate( myself.TypeUid, ( int ) rival.TypeUid );
		}
    }
}

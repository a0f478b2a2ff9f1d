
/*
 * Wraps a tank or a card in the same set of stats (attribute, total power, attack and defense)
 * behind one interface, so selection code can compare either kind alike. Both wrappers copy the
 * values once when built and expose them read-only.
 */
namespace Tiger.OutGame
{
    public class TankParameter : ISelectableAutoDeck
    {
        public TankParameter( Tank tank )
        {
            Data = tank;
            // A null tank still gives a usable wrapper: Data is null and every stat stays at its
            // zero default.
            if (tank == null) return;
            Attribute = tank.AttributeType;
            TotalPower = tank.total;
            Attack = tank.attack;
            Defense = tank.defence;
        }
        
        public Tank Data { get; private set; }
        public uint Attribute { get; private set; }
        public int TotalPower { get; private set; }
        public int Attack { get; private set; }
        public int Defense { get; private set; }

        public bool IsMatchAttribute( uint attribute )
        {
            // An argument of 0 matches any attribute; otherwise the values must be equal, e.g. 3
            // matches only Attribute 3.
            return ( attribute == 0 || attribute == Attribute );
        }
    }
    
    public class CardParameter : ISelectableAutoDeck
    {
        public CardParameter( Card card )
        {
            Data = card;
            if (card == null) return;
            Attribute = card.AttributeTypeId;
            TotalPower = card.TotalPower;
            Attack = card.Attack;
            Defense = card.Defence;
        }
        
        public Card Data { get; private set; }
        public uint Attribute { get; private set; }
        public int TotalPower { get; private set; }
        public int Attack { get; private set; }
        public int Defense { get; private set; }

        public bool IsMatchAttribute( uint attribute )
        {
            return ( attribute == 0 || attribute == Attribute );
        }
    }
}

/*
 * Holds one actor's core battle stats as plain get/set values, plus two resistance arrays sized
 * from the attribute-type and bad-status tables. It also exposes HP as a fraction of max HP and a
 * text dump for logging.
 */
namespace Tiger.InGame
{
    using System;
    using brivovio;

    [Serializable]
    public class CoreParameter : ICoreParameter
    {
        /// <summary>
        /// These static limits are public and writable, and no setter in this class clamps to them;
        /// MaxValueHp is 0xf423f, that is 999999.
        /// </summary>
        public static int MaxValueCritical = 999;
        public static int MaxValueBlock = 999;
        public static int MaxValueHp = 0xf423f;
        public static int MaxValueAttack = 0xf423f;
        public static int MaxValueDefense = 0x270f;
        public static int MaxValueReload = 0x270f;
        public static int MaxValueAccuracy = 100;
        public static int MaxValueEvasion = 100;
        public static int MinValueHp = 0;
        public static int MinValueAttack = 1;
        public static int MinValueDefense = 1;
        public static int MinValueReload = 1;
        public static int MinValueAccuracy = 0;
        public static int MinValueEvasion = 0;
        public static int MinValueCritical = 0;
        public static int MinValueBlock = 0;
        private uint lv;
        private int maxHp;
        private int hp;
        private int attack;
        private int defense;
        private int reload;
        private int recast;
        private int critical;
        private int block;
        /// <summary>
        /// One entry per attribute-type row, indexed directly by attribute uid.
        /// </summary>
        private TBFixedDecimal[] resistAttributes;
        /// <summary>
        /// One entry per bad-status-effect row.
        /// </summary>
        private int[] resistBadStatus;

        public CoreParameter()
        {
            // Sizes are read from the DB tables at construction; assigning arrays through the
            // properties later can change them.
            this.resistAttributes = new TBFixedDecimal[DBaccessor.DB.Instance.AttributeType.GetSize()];
            this.resistBadStatus = new int[DBaccessor.DB.Instance.BadStatusEffectDef.GetSize()];
        }

        /// <summary>
        /// Zeroes every stat and every array element but keeps the arrays and their lengths; the
        /// null checks cover arrays set to null through the setters.
        /// </summary>
        public void Clear()
        {
            this.lv = 0;
            this.maxHp = 0;
            this.hp = 0;
            this.attack = 0;
            this.defense = 0;
            this.reload = 0;
            this.recast = 0;
            this.critical = 0;
            this.block = 0;
            if (this.resistBadStatus != null)
            {
                for (int i = 0; i < this.resistBadStatus.Length; i++)
                {
                    this.resistBadStatus[i] = 0;
                }
            }
            if (this.resistAttributes != null)
            {
                for (int j = 0; j < this.resistAttributes.Length; j++)
                {
                    this.resistAttributes[j] = (TBFixedDecimal) 0;
                }
            }
        }

        /// <summary>
        /// Uses the uid as an array index with no check, so a uid at or past the attribute-type
        /// count throws IndexOutOfRangeException.
        /// </summary>
        public TBFixedDecimal GetResist(uint attributeUid)
        {
            return this.resistAttributes[attributeUid];
        }

        private string ResistBadStatusToString()
        {
            // Always empty, so ToString shows nothing after "ResistBadStatus:".
            return string.Empty;
        }

        public override string ToString()
        {
            return string.Format("MaxHP: {0} HP: {1}, Attack: {2}, Defense: {3}, Reload: {4}, Recast: {5}, Critical: {6}, Block: {7}, Lv: {8}, ResistBadStatus: {9}", new object[] { this.MaxHP, this.HP, this.Attack, this.Defense, this.Reload, this.Recast, this.Critical, this.Block, this.Lv, this.ResistBadStatusToString() });
        }

        /// <summary>
        /// HP divided by MaxHP in fixed decimal: 250 of 1000 gives 0.25. The HP setter does not
        /// clamp, so the result can exceed 1.
        /// </summary>
        public TBFixedDecimal HPRate
        {
            get
            {
                TBFixedDecimal num = new TBFixedDecimal(this.HP);
                return (num / new TBFixedDecimal(this.MaxHP));
            }
        }

        public uint Lv
        {
            get
            {
                return this.lv;
            }
            set
            {
                this.lv = value;
            }
        }

        public int MaxHP
        {
            get
            {
                return this.maxHp;
            }
            set
            {
                this.maxHp = value;
            }
        }

        public int HP
        {
            get
            {
                return this.hp;
            }
            set
            {
                this.hp = value;
            }
        }

        public int Attack
        {
            get
            {
                return this.attack;
            }
            set
            {
                this.attack = value;
            }
        }

        public int Defense
        {
            get
            {
                return this.defense;
            }
            set
            {
                this.defense = value;
            }
        }

        public int Reload
        {
            get
            {
                return this.reload;
            }
            set
            {
                this.reload = value;
            }
        }

        public int Recast
        {
            get
            {
                return this.recast;
            }
            set
            {
                this.recast = value;
            }
        }

        public int Critical
        {
            get
            {
                return this.critical;
            }
            set
            {
                this.critical = value;
            }
        }

        public int Block
        {
            get
            {
                return this.block;
            }
            set
            {
                this.block = value;
            }
        }

        /// <summary>
        /// The getter returns the stored array itself and the setter stores the given reference, so
        /// callers writing into it change this parameter directly.
        /// </summary>
        public int[] ResistBadStatus
        {
            get
            {
                return this.resistBadStatus;
            }
            set
            {
                this.resistBadStatus = value;
            }
        }

        /// <summary>
        /// Uses the same reference handling as ResistBadStatus; CopyValues writes into the array
        /// returned by this getter.
        /// </summary>
        public TBFixedDecimal[] ResistAttributes
        {
            get
            {
                return this.resistAttributes;
            }
            set
            {
                this.resistAttributes = value;
            }
        }
    }
}

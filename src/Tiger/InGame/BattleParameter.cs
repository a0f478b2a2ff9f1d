/*
 * A battle parameter set made of a core part and a potential part, with Clear, string output and a
 * deep copy. DeepCopy round-trips the whole object through BinaryFormatter in memory. Because of
 * that, the concrete core and potential objects must also be serializable, or Serialize throws.
 */
using System;
using System.IO;
using DBaccessor;
using System.Runtime.Serialization.Formatters.Binary;
using Tiger.OutGame;

namespace Tiger.InGame
{
    [Serializable]
    public class BattleParameter : IBattleParameter
    {
        protected ICoreParameter core = new CoreParameter();
        protected IPotentialParameter potential = new PotentialParameter();

        public BattleParameter() {}

        public ICoreParameter Core
        {
            get { return core; }
        }

        public IPotentialParameter Potential
        {
            get { return potential; }
        }

        public void Clear()
        {
            core.Clear();
            potential.Clear();
        }

        public static BattleParameter DeepCopy( BattleParameter source )
        {
            // If serialization throws, the stream is still closed in finally, and the exception
            // reaches the caller rather than returning null.
            BattleParameter copyObject = null;

            BinaryFormatter bf = new BinaryFormatter();
            MemoryStream ms = new MemoryStream();
            try
            {
                bf.Serialize( ms, source );
                ms.Position = 0;
                copyObject = ( BattleParameter )bf.Deserialize( ms );
            }
            finally
            {
                ms.Close();
            }

            return copyObject;
        }

        public override string ToString()
        {
            // Only the core part is printed; the potential part does not appear.
            return string.Format( "[Core] {0}", core.ToString() );
        }
    }
}

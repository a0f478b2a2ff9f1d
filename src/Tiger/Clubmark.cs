/*
 * Read-only wrapper around a CLUBMARKINFO row that exposes its uid as mark_id and its image id. It
 * is built from a row or from a uid looked up in ClubMarkInfo.
 */
using Message;
using DBaccessor;

namespace Tiger
{
	namespace OutGame
	{
		public class Clubmark : SortHandler<Clubmark>
		{
            CLUBMARKINFO info;

            public Clubmark(CLUBMARKINFO info)
            {
                this.info = info;
            }

            public Clubmark(uint uid) : this(DB.Instance.ClubMarkInfo[uid])
            {
            }

            public override string ToString()
            {
                // Mark 5 with image 300 prints Clubmark[5, 300].
                return string.Format("Clubmark[{0}, {1}]", this.mark_id, this.clubmarkImage);
            }

            public uint clubmarkImage
            {
                get
                {
                    return info.image;
                }
            }

            public uint mark_id
            {
                get
                {
                    return info.uid;
                }
            }


		}
	}
}

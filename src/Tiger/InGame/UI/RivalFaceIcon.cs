/*
 * Face icon for a rival; it adds nothing to the base behaviour.
 */
using Tiger.OutGame;

namespace Tiger.InGame.UI
{
    public class RivalFaceIcon : FaceIconBase
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}

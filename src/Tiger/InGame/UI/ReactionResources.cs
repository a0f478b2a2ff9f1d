using System.Collections.Generic;
using UnityEngine;

namespace Tiger.InGame.UI
{
    public class ReactionResources : MonoBehaviour
    {
        public struct Caption
        {
            public Sprite baseSprite;
            public Sprite overlaySprite;
        }

        public static ReactionResources Instance { get; private set; }
        private Sprite[][] numbers;
        private Dictionary<uint, Caption> captions;
        public bool IsReady { get { return null != numbers && null != captions; } }

        private void Awake()
        {
            if (null != Instance)
            {
#if ENABLE_LOG
				Debug.LogWarning( "Exist Game Instance" );
#endif
                Destroy(this);
                return;
            }
            Instance = this;
        }

        /// <summary>
        /// リソースの登録
        /// </summary>
        public void RegisterResources(ReactionUIResourceEntity resourceEntity)
        {
            this.captions = resourceEntity.captions;
            this.numbers = resourceEntity.numbers;
        }

        /// <summary>
        /// リソースの破棄
        /// </summary>
        public void Release()
        {
            this.captions = null;
            this.numbers = null;
        }

        /// <summary>
        /// キャプションの取得
        /// </summary>
        public Sprite GetCaption(uint uiSettingsUid, bool isOverlay = false)
        {
            Caption caption;
            if(!captions.TryGetValue(uiSettingsUid, out caption))
            {
                return null;
            }
            return isOverlay ? caption.overlaySprite : caption.baseSprite;
        }

        /// <summary>
        /// 指定した数字と色UIDに応じた数値を取得する
        /// </summary>
        public Sprite GetNumber(uint reactionColorUid, int number)
        {
            return numbers[reactionColorUid][number];
        }
    }
}

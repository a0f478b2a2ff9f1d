/*
 * Shows a tap effect under each pressed touch. Start loads the TapEffect prefab and builds a pool
 * of five inactive instances under a new parent on the global canvas, initializing each one.
 * Update gives each pressed touch the next pool entry in round-robin order. A sixth press while
 * five effects are still playing restarts the oldest one. Only the first instance is kept, and any
 * later duplicate destroys its whole GameObject.
 */
using UnityEngine;

namespace Tiger.Common
{
    public class TapEffectControl : MonoBehaviour
    {
        public static TapEffectControl Instance { get; private set; }

        public static GameObject GlobalCanvasObject
        {
            get { return GlobalCanvasControl.GlobalCanvasObject; }
        }

        public const int MAX_EFFECT_NUM = 5;

        private const string prefabPath = "2D/TapEffect";
        private GameObject imagePrefab = null;

        private TapEffect[] _tapEffectObjects;
        public int NextIndex { get; private set; }

        private void Awake()
        {
            if(Instance != null) {
                Destroy(this.gameObject);
                return;
            }
            Instance = this;
        }

        void Start()
        {
            imagePrefab = Resources.Load(prefabPath) as GameObject;
            Debug.Assert(imagePrefab != null, "2D/TapEffect is not found.");

            // _tapEffectObjectsのオブジェクトを作る
            {
                // The parent is placed at the canvas origin with unit scale, and the clones keep
                // their prefab-local layout through SetParent(..., false).
                GameObject parent = new GameObject("TapEffects");
                var tf = parent.AddComponent<RectTransform>();
                tf.SetParent(GlobalCanvasObject.transform);
                tf.localPosition = Vector3.zero;
                tf.localScale = Vector3.one;

                _tapEffectObjects = new TapEffect[MAX_EFFECT_NUM];
                for(int i = 0; i < MAX_EFFECT_NUM; ++i) {
                    var obj = Instantiate(imagePrefab);
                    obj.transform.SetParent(parent.transform, false);
                    obj.name = string.Format("{0}_{1}", imagePrefab.name, i);
                    obj.SetActive(false);

                    _tapEffectObjects[i] = obj.GetComponent<TapEffect>();
                    _tapEffectObjects[i].Initialize();
                }
                NextIndex = 0;
            }
        }

        void Update()
        {
            // Update relies on Start having built the pool; each pressed touch in one frame takes
            // its own pool entry.
            int touchNum = brivovio.TBinput.GetTouchCount();
            if (0 < touchNum) {
                for (int i = 0; i < touchNum; ++i) {
                    var pos = Vector2.zero;
                    bool enable = brivovio.TBinput.GetPress(i, ref pos);
                    if (enable) {
                        _tapEffectObjects[NextIndex].OneShot(new Vector3(pos.x, pos.y));
                        // The modulo wraps the index: from 4 the next is (4 + 1) % 5 = 0.
                        NextIndex = (NextIndex + 1) % MAX_EFFECT_NUM;
                    }
                }
            }
        }
    }
}

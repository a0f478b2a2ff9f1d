/*
 * Plays one floating damage number. Start takes the finish event, animator and text from the first
 * child, then hides itself. Play moves the view under a screen rect and restarts the damage
 * animation. OnFinish, raised by the child, moves the view back under its owner and hides it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.InGame.UI
{
    public class DamageView : MonoBehaviour
    {
        private static readonly int hash = Animator.StringToHash("damage");

        private Transform owner = null;
        private RectTransform rect = null;
        [SerializeField]
        private Animator animator = null;
        [SerializeField]
        private Text text = null;
        [SerializeField]
        private int[] fontSizes = new int[System.Enum.GetNames(typeof(DamageFontSize)).Length];
        
        private void Start()
        {
            rect = GetComponent<RectTransform>();

            Transform child = transform.GetChild(0);
            if (null != child)
            {
                DamageViewEvent e = child.GetComponent<DamageViewEvent>();
                e.OnFinishDamageUIAnimation += OnFinish;

                // The child's components replace any values assigned in the inspector.
                animator = child.GetComponent<Animator>();
                text = child.GetComponent<Text>();
                text.enabled = false;
                text.gameObject.SetActive(false);
            }
            gameObject.SetActive(false);
        }

        public void OnFinish()
        {
            // SetOwner must run first; otherwise owner is null and the view ends up at the scene
            // root.
            transform.SetParent(owner);
            gameObject.SetActive(false);
        }

        public void SetOwner(Transform owner)
        {
            this.owner = owner;
        }

        public void Play(DamageFontSize size, string message, Vector2 position, RectTransform screenTransform)
        {
            this.gameObject.SetActive(true);
            transform.SetParent(screenTransform);
            rect.localPosition = position;
            text.gameObject.SetActive(true);
            text.enabled = true;
            text.text = message;
            text.fontSize = GetFontSize(size);
            text.color = Color.white;
            // Restarts the state from normalized time 0 on layer 0, so a replay begins from the
            // start.
            animator.Play(hash, 0, 0f);
            // フロントのイベントから終了は通知される
        }

        private int GetFontSize(DamageFontSize size)
        {
            return fontSizes[(int)size];
        }
    }
}

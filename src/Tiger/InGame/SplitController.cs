/*
 * Blends a two-pane split screen from one signed value. Setting Direction writes its negation to
 * alpha and itself to moveDirection. The alpha observer brings one pane to the front and
 * cross-fades both panes and the border line. The moveDirection observer shifts splitRoot by a
 * share of the panes' combined offsets. The own team maps to the Left view and the rival to the
 * Right.
 */
using System;
using UniRx;
using UnityEngine;

namespace Tiger.InGame
{
    public class SplitController : MonoBehaviour
    {
        /// <summary>
        /// Sized from the number of Split names, which also sets the length of the default views
        /// array.
        /// </summary>
        private static readonly uint SplitNum = (uint)Enum.GetNames(typeof(Split)).Length;

        [SerializeField]
        private RectTransform splitRoot;

        [SerializeField]
        private SplitBorderLine borderLine;

        private float movableWidth = 0.0f;

        [SerializeField]
        private SplitView[] views = new SplitView[SplitNum];

        [SerializeField, RangeReactiveProperty(-1.0f, 1.0f)]
        private FloatReactiveProperty alpha = new FloatReactiveProperty(0.0f);

        [SerializeField, RangeReactiveProperty(-1.0f, 1.0f)]
        private FloatReactiveProperty moveDirection = new FloatReactiveProperty(0.0f);

        [SerializeField, RangeReactiveProperty(-1.0f, 1.0f)]
        private FloatReactiveProperty direction = new FloatReactiveProperty(0.0f);

        public float Alpha
        {
            get { return alpha.Value; }
            set { alpha.Value = value; }
        }

        public float MoveDirection {
            get { return moveDirection.Value; }
            set { moveDirection.Value = value; }
        }
        
        public float Direction
        {
            get { return direction.Value; }
            set { direction.Value = value; }
        }

        public float OffsetX
        {
            get
            {
                return null == splitRoot ? 0.0f : splitRoot.anchoredPosition.x;
            }
        }

        public float MovableWidth {
            get { return movableWidth;  }
        }
        
        private void Start()
        {
            // The observers are attached before SetupFadeWidth sums the widths, and the
            // moveDirection subscription runs ApplyMove at once, so this first placement is
            // computed with a movableWidth of 0 and gives an offset of 0.
            SetupObservers();
            SetupFadeWidth();
        }

        public SplitView GetView(Split target)
        {
            // The enum's numeric value is used directly as the array index.
            return views[(uint)target];
        }

        public SplitView GetView(TeamID teamId)
        {
            Split split = Split.Left;

            switch (teamId)
            {
                case TeamID.Nil:
                    return null;
                case TeamID.Own:
                    split = Split.Left;
                    break;
                case TeamID.Rival:
                    split = Split.Right;
                    break;
                default:
                    return null;
            }

            return GetView(split);
        }

        private void SetupObservers()
        {
            direction
                .Subscribe(x =>
                {
                    // Example: Direction 0.5 gives alpha −0.5 and moveDirection 0.5. Pane 0 is
                    // then drawn in front at alpha 0.5, pane 1 at 0, and the border line at 0.5.
                    alpha.Value = x * -1.0f;
                    moveDirection.Value = x;
                })
                .AddTo(this);

            moveDirection
                .Subscribe(_ => ApplyMove())
                .AddTo(this);

            alpha
                .Subscribe(x =>
                {
                    ToFrontOrder(x < 0.0f ? 0 : 1);
                    ApplyAlpha();
                })
                .AddTo(this);
        }

        private void SetupFadeWidth()
        {
            RectTransform rectTransform = null;

            for (int i = 0; i < views.Length; i++)
            {
                rectTransform = views[i].RectTransform;
                // Summing the absolute x anchors gives the total span between panes; panes at −480
                // and 480 give 960.
                movableWidth += Mathf.Abs(rectTransform.anchoredPosition.x);
            }
        }
        private void ToFrontOrder(int targetIndex)
        {
            // Putting the target right after its partner in sibling order draws it over that
            // partner. The border line then moves to index views.Length, which is 2 for two panes,
            // so that it follows both.
            views[targetIndex].transform.SetSiblingIndex(views[(targetIndex + 1) % 2].transform.GetSiblingIndex() + 1);
            borderLine.transform.SetSiblingIndex(views.Length);
        }

        private void ApplyAlpha()
        {
            views[0].Alpha = Mathf.Clamp(alpha.Value * -1.0f, 0.0f, 1.0f);
            views[1].Alpha = Mathf.Clamp(alpha.Value, 0.0f, 1.0f);
            borderLine.Alpha = Mathf.Clamp(1.0f - Mathf.Abs(alpha.Value), 0.0f, 1.0f);
        }

        private void ApplyMove()
        {
            if (null == splitRoot)
            {
                return;
            }

            float offsetX = 0.0f;

            // With a movableWidth of 960, a moveDirection of 1 and a root scale of 1, the offset
            // is 480, half the total span.
            offsetX = moveDirection.Value * movableWidth * 0.5f * splitRoot.localScale.x;

            TBtransform.SetLocalPositionX(splitRoot, offsetX);
        }

    }
}

/*
 * Lays out a linked list of child RectTransforms in one row or column. Placement starts at the
 * padded top-left corner and advances by each child's size plus spacing, with each child's
 * anchoredPosition set to its centre and y negative going down. Each add or remove resets a timer,
 * and for _time seconds Update eases every child toward its slot and then snaps it, resizing this
 * RectTransform to fit. When a ScrollRect and a focus child are set, the scroll position is eased
 * toward that child in the same window. Aligned places everything at once.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame {

    /// <summary>
    /// スクロールビューの子のオブジェクトの行列を整頓する
    /// </summary>
    [AddComponentMenu("UI/Tiger/Dropdown Layout")]
    public class DropdownLayout : MonoBehaviour
    {
        /// <summary>
        /// 現在経過時間
        /// </summary>
        float _current = 0.0f;

        /// <summary>
        /// 縦方向か
        /// </summary>
        public bool _isVertical;

        /// <summary>
        /// 余白
        /// </summary>
        public RectOffset _padding;

        /// <summary>
        /// 間隔
        /// </summary>
        public Vector2 _spacing;

        /// <summary>
        /// スクロール用部品
        /// </summary>
        public ScrollRect _scrollView;

        /// <summary>
        /// 自身のトランスフォーム
        /// </summary>
        public RectTransform _rect;

        /// <summary>
        /// スクロール時に注目させる子
        /// </summary>
        RectTransform _focus = null;

        /// <summary>
        /// スクロールビューの子のオブジェクト達
        /// </summary>
        LinkedList<RectTransform> _contentList = new LinkedList<RectTransform>();

        /// <summary>
        /// 所要時間
        /// </summary>
        public float _time = 0.5f;

        /// <summary>
        /// 初期化
        /// </summary>
        void Awake()
        {
            // Replaces any inspector-assigned _rect with this object's own RectTransform.
            _rect = GetComponent<RectTransform>();
        }

        /// <summary>
        /// 毎フレーム
        /// </summary>
        void Update()
        {
            //  指定時間経過している場合は何もしない
            if (_current > _time)
            {
                // Once settled, Update does nothing until an add or remove resets _current.
                return;
            }
            // 経過時間足す
            _current += Time.deltaTime;
            // 子を先頭
            var node = _contentList.First;
            // 左上の位置を開始位置にする
            Vector2 cursol = new Vector2(_padding.left, -_padding.top);
            // 子を一つずつループする
            for (; node != null; node = node.Next)
            {
                // 子
                RectTransform content = node.Value;
                // 子の半分のサイズ
                Vector2 halfSize = new Vector2(content.rect.width / 2, -content.rect.height / 2);
                // 経過時間が指定時間未満の場合
                if (_current < _time)
                {
                    // 現在地から到着地までの移動量を割合で動く
                    Vector2 velocity = ((cursol + halfSize) - content.anchoredPosition) * _current / _time;
                    // 割合分移動させる
                    content.anchoredPosition += velocity;
                }
                else
                {
                    // 子を座標に設定する
                    content.anchoredPosition = (cursol + halfSize);
                }
                // フォーカスを設定している場合
                if (_scrollView != null)
                {
                    // Only the focused child drives scrolling; the other children are only
                    // positioned.
                    if (_focus == content)
                    {
                        // Vertical ratio = 1 - (childCentreDepth - (padding.top + halfHeight)) /
                        // (contentHeight - viewportHeight), clamped to 0..1. For example, with
                        // padding.top 10, child height 40, centre at y -230, content 1000 and
                        // viewport 400, this gives 1 - (230 - 30) / 600 ≈ 0.67. The scroll then
                        // moves the growing fraction _current/_time of the remaining gap each
                        // frame.
                        if (_isVertical)
                        {
                            // スクロールビューのscrollRectの高さを取得
                            float scrollHeight = _rect.sizeDelta.y;
                            // スクロールビューのviewportの高さを取得
                            float viewHeight = _scrollView.viewport.rect.height;
                            // 子の位置-上
                            float currentX = -content.anchoredPosition.y;
                            // スクロールが上端の時子の上の空白（半分）
                            float paddingX = _padding.top - halfSize.y;
                            // 1(最上)から0(最下)で何％の位置か求める
                            float ratioX = Mathf.Clamp(1.0f - (currentX - paddingX) / (scrollHeight - viewHeight), 0.0f, 1.0f);
                            // 縦方向のスクロール
                            float velocity = ((ratioX) - _scrollView.verticalNormalizedPosition) * _current / _time;
                            // スクロール移動
                            _scrollView.verticalNormalizedPosition += velocity;
                        }
                        else
                        {
                            // スクロールビューのscrollRectの横幅を取得
                            float scrollWidth = _rect.sizeDelta.x;
                            // スクロールビューのviewportの横幅を取得
                            float viewWidth = _scrollView.viewport.rect.width;
                            // 子の位置-左
                            float currentX = content.anchoredPosition.x;
                            // スクロールが左端の時子の左の空白（半分）
                            float paddingX = _padding.left + halfSize.x;
                            // 0(最左)から1(最右)で何％の位置か求める
                            float ratioX = Mathf.Clamp((currentX - paddingX) / (scrollWidth - viewWidth), 0.0f, 1.0f);
                            // Horizontal ratio = (childCentreX - (padding.left + halfWidth)) /
                            // (contentWidth - viewportWidth), clamped, with 0 at the far left; the
                            // inputs are logged every frame of the settling window.
                            Debug.LogWarningFormat("max[{0}] size[{1}] current[{2}] ratio[{3}]", scrollWidth, viewWidth, currentX, ratioX);
                            // 横方向のスクロール
                            float velocity = ((ratioX) - _scrollView.horizontalNormalizedPosition) * _current / _time;
                            // スクロール移動
                            _scrollView.horizontalNormalizedPosition += velocity;
                        }
                    }
                }
                // 次に表示する子の座標を配置場所
                cursol += _isVertical ? new Vector2(0, -content.rect.height) : new Vector2(content.rect.width, 0);
                // 次に表示する子の座標を子と子の間隔
                cursol += new Vector2(_spacing.x, -_spacing.y);
            }
            // 全体の大きさ設定
            _rect.sizeDelta = _isVertical ? new Vector2(_rect.sizeDelta.x, -(cursol.y + _padding.bottom)) : new Vector2(cursol.x + _padding.right, _rect.sizeDelta.y);
        }

        /// <summary>
        /// 子を追加
        /// </summary>
        /// <param name="content">子</param>
        /// <returns>追加位置</returns>
        public LinkedListNode<RectTransform> AddContent(RectTransform content)
        {
            // Resetting _current restarts the settling animation. A new child starts at the last
            // child's world position, so it slides out from there; in an empty list it stays where
            // it is.
            _current = 0;
            if (_contentList.Last != null)
            {
                var last = _contentList.Last;
                content.position = last.Value.position;
            }
            return _contentList.AddLast(content);
        }

        /// <summary>
        /// 子を追加
        /// </summary>
        /// <param name="content">子</param>
        /// <param name="parent">親を指定する</param>
        /// <returns>追加位置</returns>
        public LinkedListNode<RectTransform> AddContent(RectTransform content, LinkedListNode<RectTransform> parent)
        {
            // With no parent the child is appended in place. Otherwise it is inserted right after
            // parent and starts at the parent's position, so it appears to expand out of it.
            _current = 0;
            if (parent == null)
            {
                return _contentList.AddLast(content);
            }
            content.position = parent.Value.position;
            return _contentList.AddAfter(parent, content);
        }

        /// <summary>
        /// 子を除外
        /// </summary>
        /// <param name="node">除外対象の子の位置</param>
        public void RemoveContent(LinkedListNode<RectTransform> node)
        {
            _current = 0;
            // LinkedList.Remove(node) throws if the node does not belong to this list.
            _contentList.Remove(node);
        }

        /// <summary>
        /// 子を除外
        /// </summary>
        /// <param name="content">除外対象の子</param>
        public void RemoveContent(RectTransform content)
        {
            _current = 0;
            // Removes the first matching entry; a child not in the list is ignored, but the
            // animation timer is still reset.
            _contentList.Remove(content);
        }

        /// <summary>
        /// 座標を即時に配置する
        /// </summary>
        public void Aligned()
        {
            // Setting _current to _time means Update still runs one more frame, in which it snaps
            // the children again and applies any focus scroll, and then it stops.
            _current = _time;
            // 子を先頭
            var node = _contentList.First;
            // 左上の位置を開始位置にする
            Vector2 cursol = new Vector2(_padding.left, -_padding.top);
            // 子を一つずつループする
            for (; node != null; node = node.Next)
            {
                // 子
                RectTransform content = node.Value;
                // 子の半分のサイズ
                Vector2 halfSize = new Vector2(content.rect.width / 2, -content.rect.height / 2);
                // 子を配置
                content.anchoredPosition = (cursol + halfSize);
                // 次に表示する子の座標を配置場所
                cursol += _isVertical ? new Vector2(0, -content.rect.height) : new Vector2(content.rect.width, 0);
                // 次に表示する子の座標を子と子の間隔
                cursol += new Vector2(_spacing.x, -_spacing.y);
            }
            // 全体の大きさ設定
            _rect.sizeDelta = _isVertical ? new Vector2(_rect.sizeDelta.x, -(cursol.y + _padding.bottom)) : new Vector2(cursol.x + _padding.right, _rect.sizeDelta.y);
        }

        /// <summary>
        /// フォーカスを設定する
        /// </summary>
        /// <param name="content"></param>
        public void Focus(RectTransform content)
        {
            // Only stores the target and does not reset _current, so the scroll happens during the
            // next settling window started by an add or remove.
            _focus = content;
        }
    }
}

/*
 * Builds a two-level dropdown list: one parent icon per entry of dataList, each able to expand
 * into child icons built from its own data's children. SetScroll resizes the parent icons to the
 * data count, binds each one and realigns the layout. Every parent and child icon is registered in
 * DropdownLayout, and each parent keeps its children's layout nodes. Taps on parents raise onOpen
 * and taps on children raise onSelect. Subclasses decide what opening does and call OpenChildren,
 * which toggles the children and, with singleOpen, closes the other parents first; closing always
 * raises onClose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tiger.Common;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Tiger.OutGame.StageSelect
{
    public class GenericDropdownControl<P_ICON, P_DATA, C_ICON, C_DATA> : MonoBehaviour
        where P_ICON : Component, IDataHandler<P_DATA>, IDataDropdown<C_DATA>
        where P_DATA : SortHandler<P_DATA>
        where C_ICON : Component, IDataHandler<C_DATA>
        where C_DATA : SortHandler<C_DATA>
    {
        /// <summary>
        /// Parent icons in display order; after SetScroll, index i shows dataList[i].
        /// </summary>
        public List<P_ICON> iconList = new List<P_ICON>();
        public List<P_DATA> dataList = new List<P_DATA>();

        public ScrollRect scrollView;
        public Text noDataText = null;
        public RectTransform content = null;
        public DropdownLayout layout = null;
        public P_ICON parentTemplate = null;
        public C_ICON childTemplate = null;
        public bool singleOpen = false;

        [Serializable]
        public class DropdownParentEvent : UnityEvent<P_ICON>
        {

        }

        [Serializable]
        public class DropdownChildEvent : UnityEvent<C_ICON>
        {

        }

        public DropdownParentEvent onOpen = new DropdownParentEvent();
        public DropdownParentEvent onClose = new DropdownParentEvent();
        public DropdownChildEvent onSelect = new DropdownChildEvent();

        protected virtual void Awake()
        {
            Init();
        }

        /// <summary>
        /// A disabled component skips setup entirely. The templates are hidden so they are never
        /// shown as entries, and existing children of content are destroyed so the list starts
        /// empty.
        /// </summary>
        protected void Init()
        {
            if (this.enabled == false)
            {
                return;
            }

            parentTemplate.gameObject.SetActive(false);
            childTemplate.gameObject.SetActive(false);

            content.GetChildren().ForEach((GameObject a) => { Destroy(a); });

            Refresh();
        }

        /// <summary>
        /// Turning the content's parent off and back on makes Unity run OnDisable and OnEnable on
        /// it and on its children.
        /// </summary>
        public void Refresh()
        {
            content.parent.gameObject.SetActive(false);
            content.parent.gameObject.SetActive(true);
        }

        /// <summary>
        /// Equal size changes nothing. Growing clones the parent template, so resizing 3 icons to 5
        /// adds Parent03 and Parent04.
        /// </summary>
        public void Resize(int size)
        {
            if (size == iconList.Count)
            {
                return;
            }

            if (size < iconList.Count)
            {
                //  サイズが小さくなっていたら不要なアイコンを削除
                var remove_list = iconList.Skip(size).Take(iconList.Count - size).ToList();
                // With 5 icons and size 3, the icons at indices 3 and 4 are closed, removed from
                // the layout and destroyed; the list then keeps the first 3.
                remove_list.ForEach((P_ICON icon) =>
                {
                    CloseChildren(icon);
                    layout.RemoveContent(icon.Rect);
                    Destroy(icon.gameObject);
                });
                iconList = iconList.Take(size).ToList();
            }
            else
            {
                for (int i = iconList.Count; i < size; i++)
                {
                    P_ICON icon = Instantiate<P_ICON>(parentTemplate, content);
                    icon.name = string.Format("Parent{0:00}", i);
                    icon.gameObject.SetActive(true);
                    var buttons = icon.GetComponentsInChildren<Button>();
                    // Every Button under the icon opens it, so a click on any nested button routes
                    // to onOpen.
                    buttons.ForEach((Button button) =>
                    {
                        button.OnPointerClickAsObservable()
                            .Subscribe(_ => OnSelectParent(icon));
                    });
                    // The node returned by the layout is kept on the icon, and its children are
                    // later added relative to it.
                    icon.Node = layout.AddContent(icon.Rect);
                    iconList.Add(icon);
                }
            }
        }

        public void SetScroll()
        {
            var size = dataList.Count;
            Resize(size);

            for (int i = 0; i < size; i++)
            {
                if (i >= iconList.Count)
                {
                    continue;
                }
                var icon = iconList[i];
                var data = dataList[i];
                icon.SetData(data);
            }
            layout.Aligned();
        }

        private void OnSelectParent(P_ICON icon)
        {
            onOpen.Invoke(icon);
        }

        /// <summary>
        /// Toggles the children: a parent with no child icons builds them, and one that has them
        /// closes them; focus moves to the parent either way.
        /// </summary>
        protected void OpenChildren(P_ICON icon)
        {
            if (singleOpen)
            {
                // 最初に他の開いているダウンをすべて閉じる
                iconList.ForEach((P_ICON temp) =>
                {
                    if (temp != icon)
                    {
                        CloseChildren(temp);
                    }
                });
            }

            if (icon.ChildrenIcon.Count == 0)
            {
                // An empty child list creates nothing, so the next call builds again instead of
                // closing.
                var children = icon.GetChildren();

                //  child を生成して 配置
                for (int i = 0; i < children.Count; i++)
                {
                    C_ICON child = Instantiate<C_ICON>(childTemplate, content);
                    // Names each child after its parent, e.g. Parent03 Child00.
                    child.name = string.Format("{1} Child{0:00}", i, icon.name);
                    child.gameObject.SetActive(true);
                    child.SetData(children[i]);

                    var buttons = child.GetComponentsInChildren<Button>();
                    buttons.ForEach((Button button) =>
                    {
                        button.OnPointerClickAsObservable()
                            .Subscribe(_ => OnSelectChild(child));
                    });

                    // Passing the parent's node lets the layout place the child in relation to its
                    // parent.
                    icon.ChildrenIcon.Add(layout.AddContent(child.GetComponent<RectTransform>(), icon.Node));
                }

                layout.Focus(icon.Rect);
            }
            else
            {
                //  child を閉じて生成済み child を削除
                CloseChildren(icon);
                layout.Focus(icon.Rect);
            }
        }

        /// <summary>
        /// Removes each child from the layout before destroying it, then empties the list; onClose
        /// fires even when no children were open.
        /// </summary>
        private void CloseChildren(P_ICON icon)
        {
            icon.ChildrenIcon.ForEach((LinkedListNode<RectTransform> node) =>
            {
                layout.RemoveContent(node);
                Destroy(node.Value.gameObject);
            });
            icon.ChildrenIcon.Clear();

            onClose.Invoke(icon);
        }

        private void OnSelectChild(C_ICON icon)
        {
            onSelect.Invoke(icon);
        }
    }
}

/*
 * Shows a list of data in icons built from a template, either paged or as a scrolling list that
 * keeps only a few lines of icons alive and rebinds them as the view moves. In paged mode, SetPage
 * shows one page of data per call. Init reads layout metrics from the content's layout groups,
 * wires paging, flick and renumbering, and clears the content. ResetList or SetSort then rebuild
 * icons through the Resize coroutine and bind data to them. Update recycles icon lines by
 * comparing the content's offset with the last recycle point, and eases the scroll toward a focus
 * ratio. Selection lives in selectedList, and FireValueChanged pushes its count and contents out
 * through selectedCount and onValueChanged, which renumbers the icons.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Tiger.OutGame
{
    /// <summary>
    /// Control table size and contents.
    /// 
    /// !!! CAUTION !!!
    /// ICON MUST OVERRIDE OnDestoy TO REMOVE OBSERVABLE EVENT BINDING.
    /// IF ICON DOES NOT DO SO, EVENT FROM ICON IS MISUSED
    /// </summary>
    public class GenericTableControl<ICON, DATA> : MonoBehaviour where ICON : Component, IDataHandler<DATA> where DATA : SortHandler<DATA>
    {
        /// <summary>
        /// The UnityEvent subclasses are declared concretely so these generic events can be
        /// serialized and wired in the Inspector.
        /// </summary>
        [Serializable] public class TableControlEvent : UnityEvent<ICON> { }
        [Serializable] public class TableContentEvent : UnityEvent<List<DATA>> { }

        /// <summary>
        /// Scrolling area
        /// </summary>
        public ScrollRect scrollView;

        /// <summary>
        /// Text view when no data.
        /// </summary>
        public Text noDataText;

        /// <summary>
        /// Contents
        /// </summary>
        public RectTransform content;

        /// <summary>
        /// Content template
        /// </summary>
        public ICON template;

        /// <summary>
        /// Page navigation control.
        /// </summary>
        public PageControl pageControl;

        /// <summary>
        /// Navigate to previous page. If null, no navigation.
        /// </summary>
        public ButtonAdapter prevPage;

        /// <summary>
        /// Navigate to next page. If null, no navigation.
        /// </summary>
        public ButtonAdapter nextPage;

        /// <summary>
        /// Display icon count per page.
        /// </summary>
        public Text sizeText;

        //////////////////////////////////////// basic table

        /// <summary>
        /// How many icons are in one page.
        /// </summary>
        public int pageSize;

        /// <summary>
        /// List max size
        /// </summary>
        public int maxSize;

        /// <summary>
        /// How many contents can be selected.If larger than 0, the contents can select.
        /// </summary>
        public int selectedMax;

        /// <summary>
        /// Flick parts. If null, no flick navigation.
        /// </summary>
        private FlickControl flick;

        /// <summary>
        /// Button last clicked on an icon. OnSelectWithButton sets it before onSelectWithButton
        /// fires, so listeners can read it.
        /// </summary>
        public Button selectedButton;

        /// <summary>
        /// 選択変化のリアクティブプロパティ
        /// </summary>
        public IntReactiveProperty selectedCount = new IntReactiveProperty();

        /// <summary>
        /// Holding actions are available.
        /// </summary>
        public bool actionOnHold = true;

        /// <summary>
        /// Whether scroll-able or not.
        /// </summary>
        public bool isScroll;

        /// <summary>
        /// Size of each icon
        /// </summary>
        public Vector2 iconScale;

        /// <summary>
        /// Space between two icons.
        /// </summary>
        public Vector2 spacing;

        /// <summary>
        /// Space between end of the frame and icon.
        /// </summary>
        public RectOffset padding;

        /// <summary>
        /// Icons
        /// </summary>
        public List<ICON> iconList = new List<ICON>();

        /// <summary>
        /// Data array
        /// </summary>
        public List<DATA> dataList = new List<DATA>();

        /// <summary>
        /// Currently selected data array
        /// </summary>
        public List<DATA> _selectedList = new List<DATA>();

        /// <summary>
        /// Assigning a new list replaces the reference and calls FireValueChanged. Editing the list
        /// in place does not, which is why SelectIcon, OnClear and SelectRange call
        /// FireValueChanged themselves.
        /// </summary>
        public List<DATA> selectedList
        {
            get
            {
                return _selectedList;
            }

            set
            {
                _selectedList = value;
                FireValueChanged();
            }
        }

        /// <summary>
        /// Triggered when selecting.
        /// </summary>
        public TableControlEvent onSelect = new TableControlEvent();

        /// <summary>
        /// Triggered when holding.
        /// </summary>
        public TableControlEvent onHold = new TableControlEvent();

        /// <summary>
        /// Triggered when selecting.
        /// </summary>
        public TableControlEvent onSelectWithButton = new TableControlEvent();

        /// <summary>
        /// Called when the table contents are changed.
        /// </summary>
        public TableContentEvent onValueChanged = new TableContentEvent();

        /// <summary>
        /// Called when all icon are reset.
        /// </summary>
        public TableControlEvent onIconReset = new TableControlEvent();

        /// <summary>
        /// 便宜上のアンカー位置.
        /// </summary>
        private float AnchoredPosition => scrollView.vertical ? -content.anchoredPosition.y : content.anchoredPosition.x;

        /// <summary>
        /// Instance initialization.
        /// </summary>
        protected virtual void Awake()
        {
            Debug.Log("GenericTableControl: " + this);

            // Awake calls Init once; when the component starts disabled, Init returns at once,
            // with no subscriptions and no clearing of the content's children.
            Init();
        }

        /// <summary>
        /// おまじないイニシャライザ.
        /// </summary>
        protected void Init()
        {
            if (!enabled)
            {
                return;
            }

            if (pageControl)
            {
                // Every page number pushed by pageControl starts SetPage as a coroutine on this
                // component to rebind the shown page.
                this.pageControl.page.Subscribe(a => StartCoroutine(SetPage(a)));

                // With a pageControl set, both prevPage and nextPage are used here without a
                // check, so both must be assigned.
                prevPage.onClick.AddListener(OnPrev);
                nextPage.onClick.AddListener(OnNext);


                //ページ送られたらiconを再採番する
                pageControl.page.Subscribe(_ => RenumberIcon());
            }

            //  Scroll
            if (isScroll && scrollView != null)
            {
                //  Get icon scale
                if (iconScale.sqrMagnitude <= 0 && content != null)
                {
                    // The first source for icon size is the grid's cell size. It is used only when
                    // iconScale was left at zero in the Inspector.
                    var hoReceiver = content.GetComponent<GridLayoutGroup>();

                    if (hoReceiver != null)
                    {
                        iconScale = hoReceiver.cellSize;
                    }
                }

                //  Using template
                if (iconScale.sqrMagnitude <= 0 && template != null)
                {
                    // Fallback: the icon size is taken from the template's rect, keeping only the
                    // scroll axis. For example, a template 120 high in a vertical view gives (0,
                    // 120).
                    var childTransform = template.GetComponent<RectTransform>();

                    if (childTransform != null)
                    {
                        iconScale = scrollView.vertical ? new Vector2(0, childTransform.rect.height) : new Vector2(childTransform.rect.width, 0);
                    }
                }

                if (content != null)
                {
                    //  Get space
                    if (spacing.sqrMagnitude <= 0)
                    {
                        // Spacing is sought in order: grid, then horizontal layout (horizontal
                        // view only), then vertical layout (vertical view only). Each step runs
                        // only if the previous ones left spacing at zero.
                        var hoReceiver = content.GetComponent<GridLayoutGroup>();
                        if (hoReceiver != null)
                        {
                            spacing = hoReceiver.spacing;
                        }
                    }

                    //  Using horizontal layout
                    if (spacing.sqrMagnitude <= 0)
                    {
                        var hoReceiver = content.GetComponent<HorizontalLayoutGroup>();
                        if (hoReceiver != null && !scrollView.vertical)
                        {
                            spacing = new Vector2(hoReceiver.spacing, 0);
                        }
                    }

                    //  Using vertical layout
                    if (spacing.sqrMagnitude <= 0)
                    {
                        var hoReceiver = content.GetComponent<VerticalLayoutGroup>();
                        if (hoReceiver != null && scrollView.vertical)
                        {
                            spacing = new Vector2(0, hoReceiver.spacing);
                        }
                    }
                }

                //  Number in line
                if (numberInLine <= 0 && content != null)
                {
                    // numberInLine starts at -1, so the first scrolling Init fills it here: a grid
                    // gives its constraint count, and any other layout gives one icon per line.
                    var hoReceiver = content.GetComponent<GridLayoutGroup>();
                    if (hoReceiver != null)
                    {
                        numberInLine = hoReceiver.constraintCount;
                    }
                    else
                    {
                        numberInLine = 1;
                    }
                }

                //  Get padding
                var hoPadding = content.GetComponent<LayoutGroup>();
                // Padding from any layout group on content replaces the Inspector value, even when
                // iconScale or spacing were set by hand.
                if (hoPadding != null)
                {
                    padding = hoPadding.padding;
                }

                // diff is the scroll distance of one line of icons along the scroll axis. For
                // example, cell height 100 and spacing 10 give 110, the step Update recycles by.
                diff = scrollView.vertical ? (iconScale + spacing).y : (iconScale + spacing).x;
            }

            
            //毎度iconを再採番する
            onValueChanged.AddListener(_ => RenumberIcon());


            //  Flick event callback
            flick = content.GetComponentInParent<FlickControl>();
            // A flick left goes to the next page and a flick right to the previous one, both
            // through pageControl's page number.
            if (flick)
            {
                Debug.Log("FlickControl: " + flick);
                flick.onLeft.Subscribe(_ => OnNext());
                flick.onRight.Subscribe(_ => OnPrev());
            }

            //  Get back data
            template.gameObject.SetActive(false);

            //  Get rid of content.
            content.GetChildren().ForEach(a => Destroy(a));

            // The children are destroyed above and iconList starts empty, so the first Resize
            // instantiates every icon from the template.
            iconList = new List<ICON>();


            //サイズ表示
            SizeText = string.Empty;
        }

        /// <summary>
        /// Grows or shrinks iconList to size. Shrinking destroys the icons past size at once.
        /// Growing clones the template, hooks each child Button to the select and hold handlers,
        /// and yields a frame after each full line; with 3 per line it pauses after icons 2, 5 and
        /// 8. The resize flag makes a grow request that arrives while another grow is running
        /// return without creating anything.
        /// </summary>
        protected IEnumerator Resize(int size)
        {
            if (size == iconList.Count)
            {
                yield break;
            }

            if (size < iconList.Count)
            {
                //  Truncate contents if current size is larger.
                var toRemove = iconList.Skip(size).Take(iconList.Count - size).ToList();
                foreach (var icon in toRemove)
                {
                    iconList.Remove(icon);
                    Destroy(icon.gameObject);
                }

                yield break;
            }

            if (resize)
            {
                yield break;
            }

            resize = true;

            //  Create icon
            for (int i = iconList.Count; i < size; ++i)
            {
                var child = Instantiate(template, content);
                // Names run Icon00, Icon01 and so on. The index counts on from the current list
                // size, so later icons continue the sequence.
                child.name = string.Format("Icon{0:00}", i);
                // New icons start hidden; SetPage or IconReset activates them once data is bound.
                child.gameObject.SetActive(false);

                var buttons = child.GetComponentsInChildren<Button>();
                if (0 < buttons.Length)
                {
                    //  ボタンが子供にある時のみ、押したらデータが選択される。メタ・バトル一覧では利用。
                    foreach (var button in buttons)
                    {
                        // Each button gets two click subscriptions: one for plain select, one that
                        // also records which button was pressed. An icon with several buttons gets
                        // a pair per button.
                        button.OnPointerClickAsObservable()
                            .Subscribe(_ => OnSelect(child));

                        button.OnPointerClickAsObservable()
                            .Subscribe(_ => OnSelectWithButton(child, button));

                        //  Notice holding.
                        if (actionOnHold)
                        {
                            // Only buttons present when the icon is created are hooked, and only
                            // if actionOnHold is true at that moment.
                            button.OnPointerHoldAsObservable()
                                .Subscribe(_ => OnHold(child));
                        }
                    }
                }

                iconList.Add(child);


                //  すべて１フレームでやると重なり重い
                if (i % numberInLine == numberInLine - 1)
                {
                    yield return null;   //  1frame per 1cell
                }
            }

            resize = false;
        }

        /// <summary>
        /// リスト生成.
        /// </summary>
        public IEnumerator ResetList(List<DATA> _dataList)
        {
            //ソートされた状態で渡される
            dataList = _dataList;

            // Both sizes become the item count, so the whole list fits one page and Resize builds
            // an icon for every item. For example, 40 items give 40 icons and a page count of 1.
            maxSize = dataList.Count;
            pageSize = dataList.Count;

            iconList = new List<ICON>();
            // Old icons are dropped from the list as their objects are destroyed, so Resize starts
            // from zero and rebuilds all of them.
            content.GetChildren().ForEach(a => Destroy(a));

            SizeText = string.Empty;

            yield return Resize(pageSize);
            Refresh();
            yield return SetPage(0);
        }

        /// <summary>
        /// Toggling the parent off and on runs OnDisable and OnEnable on everything under it, which
        /// makes its layout groups mark themselves for rebuild.
        /// </summary>
        public void Refresh()
        {
            content.parent.gameObject.SetActive(false);
            content.parent.gameObject.SetActive(true);
        }

        /// <summary>
        /// Write-only: publishes the page count to pageControl and shows the arrow buttons only
        /// when there is more than one page.
        /// </summary>
        private int PageCount
        {
            set
            {
                if (pageControl)
                {
                    pageControl.pageCount = value;
                }

                if (prevPage)
                {
                    prevPage.gameObject.SetActive(value > 1);
                }

                if (nextPage)
                {
                    nextPage.gameObject.SetActive(value > 1);
                }
            }
        }

        protected string SizeText
        {
            set
            {
                if (sizeText)
                {
                    sizeText.text = value;
                }
            }
        }

        /// <summary>
        /// Text for sizeText, taken from the message table with the item count and maxSize as
        /// arguments; subclasses may override it.
        /// </summary>
        protected virtual string SizeTextFormat =>
            Message.MessageManager.Instance.GetMessage(13055u, new object[] { dataList.Count, maxSize });

        private bool NoData
        {
            set
            {
                if (noDataText)
                {
                    noDataText.gameObject.SetActive(value);
                }
            }
        }

        public string NoDataText
        {
            set
            {
                if (noDataText)
                {
                    noDataText.text = value;
                }
            }
        }


        /// <summary>
        /// 現在ページ数取得.
        /// </summary>
        /// <returns>現在ページ数</returns>
        public int GetPage()
        {
            // Without a pageControl the table is treated as always being on page 0.
            return pageControl ? pageControl.pageNumber : 0;
        }

        /// <summary>
        /// ページ番号をセットする.
        /// </summary>
        /// <param name="page">Page number</param>
        public IEnumerator SetPage(int page)
        {
            // Resets the scroll view to normalized (1, 1), the top edge for a vertical view,
            // before new data is bound.
            if (scrollView)
            {
                scrollView.normalizedPosition = Vector2.one;
            }

            // A null list shows the no-data text, a single page and an empty size label, and
            // leaves the icons as they were.
            if (dataList == null)
            {
                PageCount = 1;

                SizeText = string.Empty;
                NoData = true;
                yield break;
            }

            // For example, 25 items with pageSize 10 give ceil(2.5) = 3 pages, and the arrows
            // appear since 3 > 1.
            PageCount = Mathf.CeilToInt((float)dataList.Count / pageSize);

            SizeText = SizeTextFormat;

            NoData = dataList.Count == 0;

            //  Take data in this page
            var subList = dataList.Skip(page * pageSize).Take(pageSize).ToList();

            //  Generate sub size
            yield return Resize(subList.Count);

            //  Set data or de-activate
            for (int i = 0; i < iconList.Count; i++)
            {
                var icon = iconList[i];
                // Page p takes items p*pageSize up to p*pageSize+pageSize-1. With 25 items and
                // pageSize 10, page 2 holds items 20 to 24, so Resize leaves 5 icons. A page past
                // the end gives an empty slice, and Resize destroys every icon.
                if (i < subList.Count)
                {
                    var data = subList[i];
                    icon.SetData(data);
                    icon.gameObject.SetActive(true);
                }
                else
                {
                    //  Reset icon 
                    icon.SetData(default(DATA));
                    icon.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// 現在ページ番号で更新.
        /// </summary>
        public IEnumerator SetPage()
        {
            // Rebinds the current page, for example after dataList was re-sorted.
            yield return SetPage(GetPage());
        }

        /// <summary>
        /// Set scroll.
        /// </summary>
        /// <param name="ratio"></param>
        public IEnumerator SetScroll(float ratio = 1f)
        {
            var layout = content.GetComponent<LayoutGroup>();

            // Scrolling needs a scroll view, a layout group on content and a data list. If any is
            // missing, isScroll is turned off, so Update stops recycling and later sorts go
            // through SetPage.
            if (scrollView == null || layout == null || dataList == null)
            {
                PageCount = 1;
                SizeText = string.Empty;
                NoData = true;
                isScroll = false;
                yield break;
            }

            SizeText = SizeTextFormat;

            NoData = dataList.Count == 0;


            //  Take data

            //  Decided by experiments.
            instantateLineCount = pageSize / numberInLine + 3;
            // Only the visible page plus three spare lines of icons are built. For example,
            // pageSize 12 with 3 per line gives 12/3+3 = 7 lines, at most 21 icons, however long
            // dataList is.
            var subList = dataList.Take(numberInLine * instantateLineCount).ToList();

            //  Generate sub size
            yield return Resize(subList.Count);

            //  Size scroll area
            {
                var rect = content.GetComponent<RectTransform>();
                var size = rect.sizeDelta;

                // The content length fits every line: one icon plus one (icon + spacing) for each
                // further line. For example, 10 items at 3 per line make 4 lines; height 100 and
                // spacing 10 give 100 + 110*3 = 430, plus padding.
                var v = (iconScale + (iconScale + spacing) * (Mathf.CeilToInt((float)dataList.Count / numberInLine) - 1));
                if (scrollView.vertical)
                {
                    size.y = v.y + padding.vertical;
                }
                else
                {
                    size.x = v.x + padding.horizontal;
                }

                rect.sizeDelta = size;
            }

            //  初期化して生成したアイコンを並べる
            for (int i = 0; i < instantateLineCount; i++)
            {
                // currentLineNo is not reset here, so the lines bound are the ones starting at the
                // last scroll position. Each goes into the icon row given by its line number
                // modulo instantateLineCount.
                IconReset(i + currentLineNo);
            }

            // The move to ratio is eased by Update over focusTime rather than applied at once.
            SetRatio(ratio, false);

            Refresh();
        }

        /// <summary>
        /// set anchored position ratio.
        /// </summary>
        public void SetRatio(float ratio, bool instantly = true)
        {
            // Instant mode sets the position and marks easing as finished by setting currentTime
            // to focusTime. Otherwise currentTime restarts at 0 and Update eases toward
            // focusRatio.
            if (instantly)
            {
                if (scrollView.vertical)
                {
                    scrollView.verticalNormalizedPosition = ratio;
                }
                else
                {
                    scrollView.horizontalNormalizedPosition = ratio;
                }

                focusRatio = ratio;
                currentTime = focusTime;
            }
            else
            {
                //  Focus to focusRatio
                focusRatio = ratio;
                currentTime = 0f;
            }
        }

        /// <summary>
        /// Get anchored position ratio.
        /// </summary>
        public float GetRatio()
        {
            return scrollView.vertical ? scrollView.verticalNormalizedPosition : scrollView.horizontalNormalizedPosition;
        }

        /// <summary>
        /// Recycle icons while scrolling and move toward the focus position.
        /// </summary>
        private void Update()
        {
            //  Navigation with scroll
            if (isScroll)
            {
                //  Slide down.
                while (AnchoredPosition - diffPreFramePosition < -diff * 2 /* 2 cells*/)
                {
                    // Uses a while loop so a fast scroll that passes several lines in one frame
                    // recycles each one. For example, with diff 110, diffPreFramePosition -110 and
                    // AnchoredPosition -350: -240 < -220, so line
                    // currentLineNo+instantateLineCount is bound into the row that line
                    // currentLineNo held, currentLineNo advances, and the recycle point becomes
                    // -220.
                    diffPreFramePosition -= diff;
                    IconReset(currentLineNo + instantateLineCount);
                    currentLineNo++;
                }

                //  Slide up
                while (AnchoredPosition - diffPreFramePosition > -diff)
                {
                    // Sliding up mirrors this: once the offset is less than one line below the
                    // recycle point, the line before the window is bound into the row that the
                    // window's last line held. Negative line numbers are skipped inside IconReset.
                    diffPreFramePosition += diff;
                    currentLineNo--;
                    IconReset(currentLineNo);
                }
            }

            //  Focus to the content.
            if (currentTime < focusTime)
            {
                // Each frame moves the scroll by (target - current) * currentTime / focusTime.
                // With focusTime 0.2 and 0.05-second frames, the first step covers 25% of the
                // remaining gap and the next 50%. When currentTime reaches focusTime, the position
                // snaps to focusRatio.
                currentTime += Time.deltaTime;

                if (scrollView != null)
                {
                    if (currentTime < focusTime)
                    {
                        if (scrollView.vertical)
                        {
                            var v = (focusRatio - scrollView.verticalNormalizedPosition) * currentTime / focusTime;
                            scrollView.verticalNormalizedPosition += v;
                        }
                        else
                        {
                            var v = (focusRatio - scrollView.horizontalNormalizedPosition) * currentTime / focusTime;
                            scrollView.horizontalNormalizedPosition += v;
                        }
                    }
                    else
                    {
                        if (scrollView.vertical)
                        {
                            scrollView.verticalNormalizedPosition = focusRatio;
                        }
                        else
                        {
                            scrollView.horizontalNormalizedPosition = focusRatio;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Set icon contents and position.
        /// </summary>
        /// <param name="newIndex"></param>
        private void IconReset(int newIndex)
        {
            // Lines before the first have no data, so negative indices, which the slide-up loop
            // produces near the top, are ignored.
            if (newIndex < 0)
            {
                return;
            }

            {
                //  Minus can be a index of array.(e.d. -1%3==-1)
                int row = (instantateLineCount + newIndex) % instantateLineCount;
                var targetIcons = iconList.Skip(numberInLine * row).Take(numberInLine).ToList();
                var targetItems = dataList.Skip(numberInLine * newIndex).Take(numberInLine).ToList();
                for (int i = 0; i < numberInLine; i++)
                {
                    // A row can hold fewer icons than numberInLine when dataList was short and
                    // Resize built fewer icons than rows times numberInLine.
                    if (i >= targetIcons.Count)
                    {
                        continue;
                    }

                    var icon = targetIcons[i];

                    if (i < targetItems.Count)
                    {
                        var data = targetItems[i];
                        icon.SetData(data);

                        //選択可能なアイコンのみ選択状態を復帰する
                        if (IsSelectable(typeof(ICON)))
                        {
                            // The selection flag is cleared first, so an icon recycled from a
                            // selected item is marked again only if its new data is selected. An
                            // icon whose setter is empty (ItemStepControl, selected while its Step
                            // is above 0) stays selected and is left as it is.
                            AsSelectable(icon).Selected = false;
                            if (AsSelectable(icon).Selected == false)
                            {
                                //選択状態であれば、選択リストのindexを取得する。
                                int selectNum = selectedList.FindIndex((a) => a == data) + 1;

                                //選択状態を復帰する
                                if (selectNum > 0)
                                {
                                    // SelectNumber is the 1-based position of the data in
                                    // selectedList, so the order badge survives recycling.
                                    AsSelectable(icon).Selected = true;
                                    AsSelectable(icon).SelectNumber = selectNum;
                                }
                            }
                        }

                        icon.gameObject.SetActive(true);
                        var rect = icon.GetComponent<RectTransform>();
                        if (scrollView.vertical)
                        {
                            //  set anchored position.
                            var positionX = rect.anchoredPosition.x;
                            var positionY = -padding.top - iconScale.y * (newIndex + 0.5f) - spacing.y * newIndex;
                            rect.anchoredPosition = new Vector2(positionX, positionY);
                        }
                        else
                        {
                            //  set anchored position.
                            var positionX = padding.left + iconScale.x * (newIndex + 0.5f) + spacing.x * newIndex;
                            // A horizontal view works the same way along x, starting from
                            // padding.left, with positive offsets.
                            var positionY = rect.anchoredPosition.y;
                            rect.anchoredPosition = new Vector2(positionX, positionY);
                        }

                        // onIconReset fires only for icons that received data, and only after
                        // their position is set.
                        onIconReset.Invoke(icon);
                    }
                    else
                    {
                        //  Reset icon 
                        icon.SetData(default(DATA));
                    }
                }
            }
        }

        /// <summary>
        /// ソート情報を受け取りソートを行う.
        /// </summary>
        /// <param name="sortRule">ソートルール</param>
        public void SetSort(SortRule<DATA> sortRule)
        {
            // FilterAndSort may drop items, so the list shown afterwards can be shorter. The
            // rebuild runs as a coroutine that this method does not wait for.
            dataList = sortRule.FilterAndSort(dataList);

            StartCoroutine(setSortCoroutine());
        }

        /// <summary>
        /// ソート情報を受け取りソートを行う.(コルーチンのバージョン)
        /// </summary>
        /// <param name="sortRule">ソートルール</param>
        public IEnumerator SetSortCoroutine(SortRule<DATA> sortRule)
        {
            // Same as SetSort, but the caller can wait for the rebuild and the value-changed
            // event.
            dataList = sortRule.FilterAndSort(dataList);

            yield return StartCoroutine(setSortCoroutine());
        }

        private IEnumerator setSortCoroutine()
        {
            // The mode is chosen by isScroll. SetScroll may turn isScroll off, sending later sorts
            // to SetPage.
            if (isScroll)
            {
                yield return SetScroll();
            }
            else
            {
                yield return SetPage();
            }

            // Fires after rebinding, so the RenumberIcon listener added in Init sees the new icon
            // contents.
            FireValueChanged();
        }

        /// <summary>
        /// アイコンをクリックした際に発火するイベント.
        /// </summary>
        /// <param name="icon">命令GUI(押したアイコン)</param>
        private void OnSelect(ICON icon)
        {
            onSelect.Invoke(icon);
        }

        /// <summary>
        /// アイコンをクリックした際に発火するイベント.
        /// </summary>
        /// <param name="icon">命令GUI(押したアイコン)</param>
        private void OnSelectWithButton(ICON icon, Button button)
        {
            // Stored before the event so handlers can tell which of several buttons in the icon
            // was pressed.
            selectedButton = button;
            onSelectWithButton.Invoke(icon);
        }

        /// <summary>
        /// アイコンを長押しした際に発火するイベント.
        /// </summary>
        /// <param name="icon">命令GUI</param>
        private void OnHold(ICON icon)
        {
            onHold.Invoke(icon);
        }

        /// <summary>
        /// 前
        /// </summary>
        private void OnPrev()
        {
            pageControl.pageNumber--;
        }

        /// <summary>
        /// 次
        /// </summary>
        private void OnNext()
        {
            pageControl.pageNumber++;
        }

        /// <summary>
        /// アイコンをダウンキャストして返す.
        /// </summary>
        /// <param name="icon"></param>
        /// <returns></returns>
        private IDataSelector<DATA> AsSelectable(ICON icon)
        {
            // Returns null when the icon does not implement IDataSelector<DATA>, so callers check
            // IsSelectable first.
            return icon as IDataSelector<DATA>;
        }

        /// <summary>
        /// アイコンが選択可能かどうか.
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private bool IsSelectable(Type type)
        {
            // Checks the static type ICON, not each runtime icon, by looking for any closed
            // IDataSelector<> among its interfaces. It uses reflection on every call.
            return type.GetInterfaces().Any(a => a.IsGenericType && a.GetGenericTypeDefinition() == typeof(IDataSelector<>));
        }

        /// <summary>
        /// variable was edited.
        /// </summary>
        protected void FireValueChanged()
        {
            Debug.LogFormat("FireValueChanged: {0} -> {1}/{2}", selectedCount.Value, selectedList.Count, selectedMax);

            // selectedCount is a ReactiveProperty, so its subscribers hear only actual changes of
            // the count, while onValueChanged fires on every call.
            selectedCount.Value = selectedList.Count;

            onValueChanged.Invoke(selectedList);
        }

        /// <summary>
        /// 選択中のリストをクリアする.
        /// </summary>
        public virtual void OnClear()
        {
            if (!IsSelectable(typeof(ICON)))
            {
                return;
            }

            Debug.Log("OnClear: " + selectedList.Count);
            //  Clear All Selections.
            if (iconList == null)
            {
                return;
            }

            // Clears the flag on every built icon, visible or not, and then empties the list in
            // place.
            iconList.ForEach(a => AsSelectable(a).Selected = false);
            selectedList.Clear();

            FireValueChanged();
        }

        /// <summary>
        /// アイコンを再採番する
        /// </summary>
        protected virtual void RenumberIcon()
        {
            if (!IsSelectable(typeof(ICON)))
            {
                return;
            }
            Debug.Log("RenumberIcon: " + selectedList.Count);
            //  すべて一旦非選択状態
            iconList.ForEach(icon => AsSelectable(icon).Selected = false);

            //  選択していたデータを状態保持
            for (int i = 0; i < selectedList.Count; i++)
            {
                // Icons are matched by their current Value. Selected data whose icon was recycled
                // to other data is skipped here, and IconReset restores its number when it scrolls
                // back into view.
                DATA select = selectedList[i];

                //  選択中のデータを元に今のリストからアイコンを取得する
                ICON icon = iconList.Find(a => AsSelectable(a).Value == select);

                if (icon != null)
                {
                    //  見つかった時は選択リスト順を採番して、選択状態に更新する。
                    AsSelectable(icon).SelectNumber = i + 1;
                    // The number i + 1 follows list order, so after a removal the remaining badges
                    // close up to 1, 2, 3 and so on.
                    AsSelectable(icon).Selected = true;
                }
                else
                {
                    //見つからない場合は無視する。キャッシュしても良いけど大抵の場合アイテムリストを取得し直す
                    //必要が有るのでキャッシュしない…　しなくて良い…はず…
                }
            }
        }

        /// <summary>
        /// Toggle or select icon for battle.
        /// </summary>
        /// <param name="icon"></param>
        public void SelectIcon(ICON icon)
        {
            if (!IsSelectable(typeof(ICON)))
            {
                return;
            }

            Debug.LogFormat("SelectIcon: {0}, {1}/{2}", icon, selectedList.Count, selectedMax);

            // Adds only when the icon is unselected and the list is below selectedMax; every other
            // case deselects. With selectedMax 3 and 3 already chosen, tapping a fourth icon
            // leaves it unselected, and Remove finds nothing. A selectedMax of 0 never adds.
            if (!AsSelectable(icon).Selected && selectedList.Count < selectedMax)
            {
                selectedList.Add(AsSelectable(icon).Value);

                AsSelectable(icon).Selected = true;
                // The number is the new list length, matching selection order. After a removal,
                // FireValueChanged triggers RenumberIcon, which renumbers the rest.
                AsSelectable(icon).SelectNumber = selectedList.Count;
            }
            else
            {
                AsSelectable(icon).Selected = false;
                selectedList.Remove(AsSelectable(icon).Value);
            }

            FireValueChanged();
        }

        /// <summary>
        /// Select contents in range.
        /// </summary>
        public void SelectRange(IEnumerable<DATA> data)
        {
            if (!IsSelectable(typeof(ICON)))
            {
                return;
            }

            //  遷移先で反映する
            selectedList.AddRange(data);

            // The items are appended as given. FireValueChanged then updates selectedCount and,
            // through RenumberIcon, marks any built icons that show the added data.
            FireValueChanged();
        }

        /// <summary>
        /// Seconds that the easing in Update takes to reach focusRatio.
        /// </summary>
        public float focusTime = 0.2f;
        private float currentTime;
        private float focusRatio;

        /// <summary>
        /// Number of icons in one line.
        /// </summary>
        private int numberInLine = -1;

        /// <summary>
        /// Number of icon lines kept alive while scrolling. SetScroll recomputes it from pageSize
        /// before use.
        /// </summary>
        private int instantateLineCount = 9;

        /// <summary>
        /// One line's travel along the scroll axis, set in Init and used by Update as its recycle
        /// step.
        /// </summary>
        private float diff;
        /// <summary>
        /// AnchoredPosition at the last recycle step; Update moves it by diff with each line
        /// recycled.
        /// </summary>
        private float diffPreFramePosition;

        /// <summary>
        /// Data line bound to the first row of the recycled window. It can reach -1 near the top.
        /// </summary>
        private int currentLineNo;

        /// <summary>
        /// Set while a grow loop in Resize is creating icons, so a second grow request returns
        /// without creating any.
        /// </summary>
        private bool resize;
    }
} // Tiger

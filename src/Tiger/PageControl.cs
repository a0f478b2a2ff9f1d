/*
 * Keeps a row of Toggle children in step with a reactive page index. On first use the first Toggle
 * child becomes an inactive template and the others are removed; setting pageCount rebuilds one
 * toggle per page from that template. Turning a toggle on sets page, and a change of page turns
 * the matching toggle on.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Tiger
{
    namespace OutGame
    {
        public class PageControl : MonoBehaviour
        {
            Toggle template;
            Toggle[] childlen;
            public IntReactiveProperty page;

            public override string ToString()
            {
                return string.Format("{0}: {1}/{2}", name, page, pageCount);
            }

            /// <summary>
            /// Runs once, guarded by template. It needs at least one Toggle child and an assigned
            /// page property, and it ends by building a single page.
            /// </summary>
            void Init()
            {
                if (template != null)
                {
                    return;
                }
                childlen = GetComponentsInChildren<Toggle>();
                template = childlen[0];
                template.name = "Template";
                template.gameObject.SetActive(false);
                for(int i = 1; i < childlen.Length; ++i)
                {
                    GameObject.Destroy(childlen[i].gameObject);
                }
                
                page.Subscribe(num => {
                    childlen[num].isOn = true;
                });

                pageCount = 1;
            }
            /// <summary>
            /// Out-of-range values wrap: with 5 pages, -1 becomes 4 and 5 becomes 0.
            /// </summary>
            public int pageNumber
            {
                get { return page.Value; }
                set
                {
                    if (value < 0)
                    {
                        value = Mathf.Max(pageCount - 1, 0);
                    }
                    else if(value >= pageCount)
                    {
                        value = 0;
                    }
                    page.Value = value;
                }
            }
            public int pageCount
            {
                get
                {
                    Init();
                    // Counts only active toggles, so the hidden template is excluded.
                    return childlen.Length;
                }
                set
                {
                    Init();
                    // Destroys the active toggles immediately rather than at frame end, so the
                    // lookup at the end finds only the new ones.
                    childlen = GetComponentsInChildren<Toggle>();
                    childlen.ForEach(a => { GameObject.DestroyImmediate(a.gameObject); });
                    for (int i = 0; i < value; ++i)
                    {
                        Toggle obj = GameObject.Instantiate(template, transform);
                        obj.name = string.Format("Page{0}", (i+1).ToString("00"));
                        obj.isOn = i == pageNumber;
                        // Copy of i for the closure, so each toggle sets its own index rather than
                        // the final loop value.
                        int iBuff = i;
                        // Every tenth toggle (Page10, Page20 and so on) is drawn 1.5 times larger.
                        if(0 < i && 9 == (i % 10))
                        {
                            obj.transform.localScale *= 1.5f;
                        }
                        obj.onValueChanged.AsObservable().Where(a => a).Subscribe(_ => {
                            page.Value = iBuff; 
                        });

                        obj.gameObject.SetActive(true);

                    }
                    childlen = GetComponentsInChildren<Toggle>();
                }
            }

            public void Repeat(int value)
            {
                page.Value = page.Value.Repeat(value, pageCount);
            }
            public void OnPrev()
            {
                Repeat(-1);
            }
            public void OnNext()
            {
                Repeat(1);
            }

            public void NotifyToggleOn(int idx)
            {
                Init();
                Debug.LogFormat("NotifyToggleOn: {0}, {1}", idx, childlen.Length);
                if (0 <= idx && idx < childlen.Length)
                {
                    NotifyToggleOn(childlen[idx]);
                }
            }
            public void NotifyToggleOn(Toggle tgl)
            {
                tgl.isOn = true;
            }
        }
    }
}

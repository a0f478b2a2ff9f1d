/*
 * One selectable club mark cell: setting clubmark loads its image, or hides the icon for null.
 * isOn reads and writes the cell's toggle, which the table uses to track selection.
 */
using UnityEngine;
using UnityEngine.UI;
using Message;
using DBaccessor;


namespace Tiger
{
	namespace OutGame
	{
		public class ClubmarkIconControl : MonoBehaviour, IDataHandler<Clubmark>
		{
			public Image markIcon;


			[Header("Select Frame")]
			public Image selectFrame;
			public Text selectText;


			[Header("Set Frame")]
			public Image setFrame;
			public Text setText;

        	[SerializeField]
        	private Toggle _toggle = null;

			private Clubmark _clubmark;
			public Clubmark clubmark
			{
				get
				{
					return _clubmark;
				}
				set
				{
					_clubmark = value;
					if (_clubmark != null)
					{
						ImageCache.SubscribeToImage(this.markIcon, _clubmark.clubmarkImage);
					}
					else
					{
						// Null hides the icon instead of leaving a previous mark visible.
						this.markIcon.enabled = false;
					}
				}
			}

			public void SetData(Clubmark data)
			{
				this.clubmark = data;
			}

			public bool isOn {
				get {
					return this._toggle.isOn;
				}
				set {
                    this._toggle.isOn = value;
                }
			}
		}
	}
}

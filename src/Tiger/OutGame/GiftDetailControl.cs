/*
 * Fills a dialog with one cash shop item's banner, price and a text listing its login bonus
 * entries, then shows the dialog. Each UI reference other than the dialog is skipped when
 * unassigned.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame {
	public class GiftDetailControl : MonoBehaviour {
		[SerializeField]
		DialogControl	_dialog;
		[SerializeField]
		Image	_banner;
		[SerializeField]
		Text	_price;
		[SerializeField]
		Image	_remainIcon;
		[SerializeField]
		Text	_remainNumber;
		[SerializeField]
		Text	_detailText;

		CashShopItem			_item = null;

		public void	Show( CashShopItem item ) {
			_item = item;

			if ( _banner ) {
				ImageCache.SubscribeToImage( _banner, _item.BannerId, false );
			}
			if ( _price ) {
				_price.text = _item.ProductCost;
			}
			if ( _remainIcon ) {
				// The remaining-count icon is always hidden in this view.
				_remainIcon.gameObject.SetActive( false );
			}
			if ( _detailText ) {
				var strBld = new System.Text.StringBuilder();
				strBld.Append( Message.MessageManager.Instance.GetMessage( 15085u ) );
				var loginBonus = item.LoginBonus;
				for ( int i=0; i < loginBonus.Count; i++ ) {
					var element = loginBonus[ i ];
					// Each bonus entry goes on its own line under the header, numbered from 1.
					strBld.AppendLine();
					strBld.Append( Message.MessageManager.Instance.GetMessage( 15086u, i+1, element.name, element.count ) );
				}
				_detailText.text = strBld.ToString();
			}

			_dialog.Show();
		}

		public DialogControl Dialog {
			get { return _dialog; }
		}
	}
}

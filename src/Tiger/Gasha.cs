/*
 * Models a gacha from network data: its end time, display texts, optional rate-page bookmark,
 * pickup cards and the purchase buttons. Each nested Button turns its network cost fields into a
 * cost type and a cost Item.
 */
using UnityEngine;
using System.Linq;

namespace Tiger
{
	namespace OutGame
	{
		public class Gasha
		{
			public class Button
			{
				/// <summary>
				/// Only the first three values are ever set by the Button constructor below.
				/// </summary>
				public enum CostType
				{
					FreeCashPoint,
					PaidCashPoint,
					GashaTicket,
					PaidAppileStorePoint,
				}
				
				public Gasha gasha;
				public Caltenex.WebNetwork.NwoGashabutton data;
				
				public int button_id;
				public int button_num;
				public CostType cost_type;
				public Tiger.OutGame.Item cost_item;
				public uint button_icon_id;
				public Button(Gasha gasha, Caltenex.WebNetwork.NwoGashabutton data) {
					this.gasha = gasha;
					this.data = data;
					this.button_id = data.button_id;
					this.button_num = data.button_num;
					// A cost group of 2 gives FreeCashPoint when cost_id is 0 and PaidCashPoint
					// otherwise, and any other group gives GashaTicket. So group 2 with id 0 is
					// free, group 2 with id 5 is paid and group 3 is a ticket.
					this.cost_type = (CostType)(data.cost_group == 2 ? data.cost_id == 0 ? 0 : 1 : 2);
					this.cost_item = new Item((uint)data.cost_group, data.cost_id, data.cost_num);
					// The cost item shows with the button's icon id as its frame.
					this.cost_item.frame_id = data.button_icon_id;
					this.button_icon_id = data.button_icon_id;
				}
				
				public override string ToString() {
					return string.Format ("Gasha.Button[{0}, x{1}, {2}, {3}]", button_id, button_num, cost_type, cost_item);
				}
			}
			
			public Caltenex.WebNetwork.NwoGasha data;
			
			public uint gasha_id
			{
				get {return data.gasha_id;}
			}
			public System.DateTime EndTime
			{
				get {return Caltenex.WebNetwork.Utility.ToLocalTime (data.end_time);}
			}

			public bool IsInfinity
			{
				// An end time of 0 marks a gacha with no end.
				get {return data.end_time == 0;}
			}

			public string ToInfinityOrEndTime
			{
				get {
					// An endless gacha shows no end text, so callers get string.Empty instead of a
					// date.
					return IsInfinity ? string.Empty : Message.MessageManager.Instance.GetMessage(13053, EndTime.ToShortDateTime());
				}
			}
			
			public Gasha.Button[] button;
			
			public string title;
			public string bundleName;
			public string imageName;
			public string rateUrl;
			public Bookmark rateBookmark;
			public Card[] pickupCard;
			
			public Gasha(Caltenex.WebNetwork.NwoGasha data) {
				this.data = data;
				// Null button data gives an empty array, so button.Length is always safe to read.
				if (data.gasha_button != null) {
					this.button = new Button[data.gasha_button.Length];
					for(int i=0; i<data.gasha_button.Length; i++) {
						this.button[i] = new Button(this, data.gasha_button[i]);
					}
				}
				else {
					button = new Button[0];
				}
				
				title = data.title;
				bundleName = data.bundle;
				imageName = data.image;
				rateUrl = data.provide_url;
				pickupCard = data.pickup_card_list.Select(a => new Card(a)).ToArray();
				// The bookmark exists only when provide_url is non-empty; otherwise rateBookmark
				// is null.
				rateBookmark = !data.provide_url.IsNullOrEmpty() ? new Bookmark(Message.MessageManager.Instance.GetMessage(13052), data.provide_url) : null;
			}
			
			public override string ToString() {
				return string.Format ("Gasha[{0}, {1}, {2}, {3}]", data.gasha_id, data.end_time, EndTime, button.Length);
			}
		}
	}
}

/*
 * Copies a server NwoLoginbonus into plain fields. The more_precious_date entries become the
 * bonusNotice array, and each bonus_schedule entry becomes an Item built from its group, id and
 * num. bonusLength is the number of those items. ToString prints the day over the length, then the
 * notice dates, priority, title, bundle and image, with the bonus id in brackets.
 */
using UnityEngine;
using System.Collections.Generic;
using Caltenex.WebNetwork;
using System.Linq;

namespace Tiger.OutGame
{
	// サーバーから受け取ったログインボーナス情報
	public class LoginBonus
	{
		public uint			bonusID;

		public Item[]		items;
		public int[]		bonusNotice;
		public int			day;
		public int			priority;
		public string		title;
		public string 		bundle;
		public string 		image;

		public LoginBonus( NwoLoginbonus data)
		{
			bonusID = data.bonus_id;
			var dates = new List<int>();
			for(int i=0; i<data.more_precious_date.Count; i++){
				dates.Add(data.more_precious_date[i]);
			}
			this.bonusNotice = dates.ToArray();
			// The group is cast to uint for the Item constructor, so each scheduled day maps to
			// exactly one Item.
			this.items = data.bonus_schedule.Select( (a)=>new Item((uint)a.group, a.id, a.num) ).ToArray();
			this.day = data.day;
			this.priority = data.priority;
			this.title = data.title;
			this.bundle = data.bundle;
			this.image = data.image;
		}

		public int bonusLength{ get{ return items.Length; } }

		public override string ToString(){
			return string.Format("LoginBonus[{7}]: {0}/{1}, {2}, {3}, {4}, {5}/{6}",
				day, bonusLength, bonusNotice.Dump(), priority, title, bundle, image, bonusID );
		}
	}
}

/*
 * Builds a character introduction from the database row for an id, turning its name, cv and detail
 * message ids into text and keeping the row's image resource id.
 */
namespace Tiger.OutGame {
	public class Intro {
		public int intro_id;
		public string name;
		public string cv;
		public string detail;
		public uint image_id;

		public Intro(int id) {
			var e = DBaccessor.DB.Instance.CharacterIntroductionInfo[id];
			this.intro_id = id;
			this.name = MessageBuilder.GetMessage(e.name);
			this.cv = MessageBuilder.GetMessage(e.CV);
			this.detail = MessageBuilder.GetMessage(e.detail);
			this.image_id = e.image;
		}
		public override string ToString() {
			return string.Format("Intro[{0}]: {1}, {2}, {3}, {4}", intro_id, name, cv, detail, image_id);
		}
	}
}

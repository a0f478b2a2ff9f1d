/*
 * Shows a card role's name and outline colour, both looked up by role uid in the CardRoleDef
 * table.
 */
using UnityEngine;
using UnityEngine.UI;

using Message;

namespace Tiger.OutGame
{
    public class CardRoleControl : MonoBehaviour
    {
        [SerializeField]
        private Text _roleNameText = null;

        [SerializeField]
        private CircleOutline _outline = null;

        /// <summary>
        /// Each part is skipped when its field is unassigned, so a prefab can use just the name or
        /// just the outline.
        /// </summary>
        public void Set(uint roleUid)
        {
            if (_roleNameText != null)
            {
                var nameUid = DBaccessor.DB.Instance.CardRoleDef.get_name(roleUid);
                string nameText = MessageManager.Instance.GetMessage(nameUid);
                _roleNameText.text = nameText;
            }

            if (_outline != null)
            {
                var outlineColor = DBaccessor.DB.Instance.CardRoleDef.get_outlineColor(roleUid);

                // The stored string is parsed as an HTML colour such as "#RRGGBB". If parsing
                // fails, the outline keeps its previous colour.
                if (ColorUtility.TryParseHtmlString(outlineColor, out Color color))
                {
                    _outline.EffectColor = color;
                    _outline.enabled = false;
                    _outline.enabled = true; // 再描画させる
                }
            }
        }
    }
}

/*
 * Refresh sets the club footer buttons from the current player's club state. The make, search,
 * invitation and guild chat buttons are interactable only while no club application is pending.
 * The my-club button and the chat opener depend on the player being assigned to a club.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame
{
    public class FooterMenuControl : MonoBehaviour
    {
        public GameObject MyClub;
        public GameObject MakeClub;
        public GameObject SearchClub;
        public GameObject InvitationInfoDialog;
        public GameObject GuildChat;
        public GameObject ChatOpen;
        public GuildControl guildControl;

        public void Refresh()
        {
            var disableApplyingObjects = new System.Collections.Generic.List<GameObject>();
            disableApplyingObjects.Add(MakeClub);
            disableApplyingObjects.Add(SearchClub);
            disableApplyingObjects.Add(InvitationInfoDialog);
            disableApplyingObjects.Add(GuildChat);
            disableApplyingObjects.ForEach
            (
                o => { o.GetComponent<Button>().interactable = PlayerStatus.current.club.clubApplying == null; }
            );
            
            // ChatOpen is shown or hidden rather than made non-interactable, unlike the other
            // entries.
            MyClub.GetComponent<Button>().interactable = PlayerStatus.current.club.isAssigned;
            ChatOpen.SetActive(PlayerStatus.current.club.isAssigned);
        }
    }
}

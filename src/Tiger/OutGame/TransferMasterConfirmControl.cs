/*
 * Fills the transfer confirmation dialog with the chosen member: Init hands the ClubMember to the
 * icon control, and TransferMasterControl calls it right after showing the dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using Message;
using Caltenex.WebNetwork;


namespace Tiger.OutGame
{
    public class TransferMasterConfirmControl : MonoBehaviour
    {
        //====================       serializable field        ====================
        public ClubMemberIconControl clubMemberIconControl;

        //====================       public, static                    ====================
        public void Init(ClubMember clubMember)
        {
            clubMemberIconControl.clubMember = clubMember;
			return;
        }
    }
}

/*
 * Fills and opens the stamina confirmation dialog for a stage. It sets the icons, the cost
 * message, the stamina name, and the player's stamina before and after paying the stage's
 * CostStamina. It also shows a label when the stage does not allow continuing. Each widget left
 * unassigned is skipped, and the dialog is shown last, after every text is set.
 */
namespace Tiger.OutGame
{
    using Message;
    using UnityEngine;
    using UnityEngine.UI;
    using Tiger.Common;

    public class StaminaCostDialog : StageSelectDialogBase 
    {
        [SerializeField]
        Image     _icon              = null;
        [SerializeField]
        Text      _costLabel         = null;
        [SerializeField]
        Image     _miniIcon          = null;
        [SerializeField]
        Text      _staminaNameText   = null;
        [SerializeField]
        Text      _staminaBefore     = null;
        [SerializeField]
        Text      _staminaAfter      = null;
        [SerializeField]
        Text      _noContinueLabel   = null;
        
        
        public void Show(Stage stage)
        {
            if (null != _icon)
            {
                ImageCache.SubscribeToImage(_icon, 136850u, false);
            }
           
            if (null != _costLabel)
            {
                _costLabel.text = MessageManager.Instance.GetMessage(13070u, stage.CostStamina);
            }

            if (null != _miniIcon)
            {
                ImageCache.SubscribeToImage(_miniIcon, 136850u, false);
            }

            if (null != _staminaNameText)
            {
                _staminaNameText.text = MessageManager.Instance.GetMessage(12863u);      // 体力
            }

            if (null != _staminaBefore)
            {
                _staminaBefore.text = PlayerStatus.current.stamina.Value.ToString();            
            }

            if (null != _staminaAfter)
            {
                // The result is not clamped: 10 stamina against a cost of 15 shows -5.
                _staminaAfter.text = (PlayerStatus.current.stamina.Value - stage.CostStamina).ToString();
            }

            if (null != _noContinueLabel)
            {
                // The label appears only when EnableContinue is false.
                _noContinueLabel.gameObject.SetActive(!stage.EnableContinue);
            }

            if (null != _dialog)
            {
                _dialog.Show();
            }
        }
    }
}

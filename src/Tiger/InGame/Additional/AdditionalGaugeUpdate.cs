/*
 * Advances two battle gauges by the elapsed frame time. Each Update turns the float seconds into a
 * TBFixedDecimal. It always advances the active-skill controller if one was given. The extra gauge
 * only advances when it exists and the tutorial option does not block charging it.
 * SetEnable(false) stops both gauges until it is turned back on.
 */
using brivovio;
using Tiger.InGame;
using Tiger.InGame.Tutorial;

namespace Tiger.InGame.Additional
{
public class AdditionalGaugeUpdate : IAdditionalGaugeUpdate
{
    private ActiveSkillController _skill;
    private ActionGaugeController _extra;
    private bool _isEnableUpdate = true;

    public AdditionalGaugeUpdate( ActiveSkillController activeSkillController, ActionGaugeController extraController )
    {
        _skill = activeSkillController;
        _extra = extraController;
    }

    public bool IsEnable()
    {
        return _isEnableUpdate;
    }

    public void SetEnable( bool isEnable )
    {
        _isEnableUpdate = isEnable;
    }

    public void Update( float elapsedSecond )
    {
        if ( false == IsEnable() )
            return;

        TBFixedDecimal second = new TBFixedDecimal(elapsedSecond);

        if ( null != _skill )
            _skill.ClockForward(second);

        if ( true == CanControlExtra() )
            _extra.ClockForward(second);
    }

    /// <summary>
    /// With no tutorial service, charging is allowed, so the extra gauge is blocked only by an
    /// active tutorial that sets IsDisableChargeExtraGauge.
    /// </summary>
    private bool CanControlExtra()
    {
        if (null == _extra)
            return false;

        TutorialService tutorial = BattleManager.Instance.ToolBox.TutorialOption;
        if (null == tutorial)
            return true;

        return false == tutorial.IsDisableChargeExtraGauge;
    }
}
}

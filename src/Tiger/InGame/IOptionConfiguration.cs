/*
 * Decides, for each kind of battle, which option buttons appear, which auto and double-speed
 * settings the battle starts with, and what is saved at the end. The factory picks a configuration
 * from the battle mode and the tutorial flag. ApplyOnStart pushes the starting values into
 * BattleManager, then rebuilds the option controls with BattleManager's own methods as callbacks.
 * MightApplySave reads BattleManager's state back into local save data where a configuration keeps
 * it.
 */
using Tiger.Common;
using Tiger.InGame.UI;

namespace Tiger.InGame {
/// <summary>
/// バトル開始時のオート設定や倍速設定をカプセル化したインターフェイス
/// </summary>
public interface IOptionConfiguration {
    /// <summary>
    /// Each implementation sets the manager's state first and the UI second, so the controls are
    /// activated with the values already in force.
    /// </summary>
    void ApplyOnStart(IOptionControls controls);
    void MightApplySave();
}

/// <summary>
/// 各バトルでのバトル設定を作成するクラス
/// </summary>
public class OptionConfigurationFactory {
    private BattleManager _manager;
    private LocalSaveData _saveData;

    public OptionConfigurationFactory(BattleManager manager, LocalSaveData saveData) {
        this._manager = manager;
        this._saveData = saveData;
    }

    /// <summary>
    /// The tutorial flag overrides any mode. Multi gets its own configuration, while Single, PvP,
    /// Raid and any other value all get the single-battle one.
    /// </summary>
    public IOptionConfiguration Create(GameStatus.BattleMode battleMode, bool isTutorial) {
        if (isTutorial) {
            return new TutorialOptionConfiguration(this._manager, this._saveData);
        }

        switch (battleMode) {
        case GameStatus.BattleMode.Single:
            return new SingleOptionConfiguration(this._manager, this._saveData);
        case GameStatus.BattleMode.Multi:
            return new MultiOptionConfiguration(this._manager, this._saveData);
        case GameStatus.BattleMode.PvP:
            return new SingleOptionConfiguration(this._manager, this._saveData);
        case GameStatus.BattleMode.Raid:
            return new SingleOptionConfiguration(this._manager, this._saveData);
        default:
            break;
        }

        return new SingleOptionConfiguration(this._manager, this._saveData);
    }
}

public class MultiOptionConfiguration : IOptionConfiguration {
    private BattleManager _manager;
    private LocalSaveData _saveData;

    public MultiOptionConfiguration(BattleManager manager, LocalSaveData saveData) {
        this._manager = manager;
        this._saveData = saveData;
    }

    public void ApplyOnStart(IOptionControls controls) {
        bool isAuto = false;
        bool is2x = false;

        // The double-speed value comes from the multi settings in Data, not from the save data,
        // although it is read only when save data exists.
        if (null != this._saveData) {
            is2x = Data.Instance.MultiSettings.IsFastGameSpeed;
        }

        // バトルの状態に設定する
        if (null != this._manager) {
            // Auto is always off at the start of a multi battle.
            this._manager.Auto(isAuto);
            this._manager.SwitchGameSpeed(is2x);

            // UIコントローラを制御する
            if (null != controls) {
                // いったんすべてを非アクティブにする
                controls.DeactivateAll();

                // Multi shows only the auto toggle, marked as multi, and the stamp palette; there
                // is no speed or pause control.
                controls.ActivateAuto(this._manager.Auto, isAuto, isMulti: true);
                controls.ActivateStampParette();
            }
        }
    }

    public void MightApplySave() {
        // マルチバトルでは保存系を不使用とする
    }
}

/// <summary>
/// 通常バトルでのバトル設定を行うクラス
/// </summary>
public class SingleOptionConfiguration : IOptionConfiguration {
    private BattleManager _manager;
    private LocalSaveData _saveData;

    public SingleOptionConfiguration(BattleManager manager, LocalSaveData saveData) {
        this._manager = manager;
        this._saveData = saveData;
    }

    public void ApplyOnStart(IOptionControls controls) {
        bool isAuto = false;
        bool is2x = false;

        if (null != this._saveData) {
            // Both values stay false when there is no save data.
            isAuto = this._saveData.battle_auto_enabled;
            is2x = this._saveData.battle_double_speed;
        }

        // バトルの状態に設定する
        if (null != this._manager) {
            this._manager.Auto(isAuto);
            this._manager.SwitchGameSpeed(is2x);

            // UIコントローラを制御する
            if (null != controls) {
                // いったんすべてを非アクティブにする
                controls.DeactivateAll();

                controls.ActivateAuto(this._manager.Auto, isAuto, isMulti: false);
                controls.ActivateGameSpeed(this._manager.SwitchGameSpeed, is2x);
                // The pause control starts in its not-paused state.
                controls.ActivatePause(this._manager.Pause, false);
            }
        }
    }

    public void MightApplySave() {
        if (null == _saveData) return;

        bool isAuto = false;
        bool is2x = false;

        // バトルの状態から設定を読む
        if (null != this._manager) {
            // With no manager, the saved values are overwritten with false.
            isAuto = this._manager.IsAuto;
            is2x = this._manager.IsFast;
        }

        this._saveData.battle_auto_enabled  = isAuto;
        this._saveData.battle_double_speed  = is2x;

        // 更新情報をデバイスへ保存
        LocalSaveData.Save();
    }
}

public class TutorialOptionConfiguration : IOptionConfiguration {
    private BattleManager _manager;
    private LocalSaveData _saveData;

    public TutorialOptionConfiguration(BattleManager manager, LocalSaveData saveData) {
        this._manager = manager;
        this._saveData = saveData;
    }

    public void ApplyOnStart(IOptionControls controls) {
        // チュートリアル時はオート戦闘の機能を封じている
        bool isAuto = false;
        // Both values start false whatever the save data holds, and no pause control is shown.
        bool is2x = false;

        // バトルの状態に設定する
        if (null != this._manager) {
            this._manager.Auto(isAuto);
            this._manager.SwitchGameSpeed(is2x);

            // UIコントローラを制御する
            if (null != controls) {
                // いったんすべてを非アクティブにする
                controls.DeactivateAll();

                controls.ActivateAuto(this._manager.Auto, isAuto, isMulti: false);
                controls.ActivateGameSpeed(this._manager.SwitchGameSpeed, is2x);
            }
        }

    }

    /// <summary>
    /// This writes the tutorial's final auto and speed state into the same save fields that the
    /// single battle reads at its start.
    /// </summary>
    public void MightApplySave() {
        if (null == _saveData) return;

        bool isAuto = false;
        bool is2x = false;

        // バトルの状態から設定を読む
        if (null != this._manager) {
            isAuto = this._manager.IsAuto;
            is2x = this._manager.IsFast;
        }

        this._saveData.battle_auto_enabled = isAuto;
        this._saveData.battle_double_speed = is2x;

        // 更新情報をデバイスへ保存
        LocalSaveData.Save();
    }	
}
}

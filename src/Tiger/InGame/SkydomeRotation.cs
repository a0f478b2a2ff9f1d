using Tiger.Common;
using UnityEngine;

namespace Tiger.InGame {
/// <summary>
/// 天球の回転挙動
/// </summary>
public class SkydomeRotation : MonoBehaviour
{
    [SerializeField]
    private float _speed = -3f;

    private bool isRivalTeam;

    // Update is called once per frame
    private void Update() {
        // Degrees per second around the up axis, scaled by timeScale.
        gameObject.transform.Rotate(Vector3.up, Time.deltaTime * _speed);
    }

    public void SetTeamId(TeamID teamId) {
        // 相手陣営で向きが違ったら
        if (isRivalTeam != (TeamID.Rival == teamId)) {
            isRivalTeam = !isRivalTeam; // 陣営情報を切り替える
            _speed *= -1;               // 速度値を符号反転させる
        }
    }
}
}

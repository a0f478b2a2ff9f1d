using Tiger.Common;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 虹エフェクト制御
/// </summary>
public class Kira : MonoBehaviour
{
	/// <summary>
	/// 虹Image
	/// </summary>
	Material material;

	/// <summary>
	/// Start
	/// </summary>
	void Start () 
	{
		Image image = GetComponent<Image>();
		material = image.material;

		// The gyroscope is used only out of game on supported devices; OnDestroy checks the same
		// test, so both must match.
		if(IsUseGyroscope())
		{// ジャイロセンサーを使用する場合
			Input.gyro.enabled = true;
		}
	}

	/// <summary>
	/// OnDestroy
	/// </summary>
	void OnDestroy()
	{
		if (IsUseGyroscope())
		{// ジャイロセンサーを使用する場合
			Input.gyro.enabled = false;
		}
	}

	/// <summary>
	/// Update
	/// </summary>
	void Update () 
	{
		if (material == null)
			return;

		float delta = 0;

		if (IsUseGyroscope())
		{// ジャイロセンサーを使用する場合
			// Tilt gives a value from -3 to 3; without a gyroscope, time gives -2 to 2 and
			// completes a cycle in about 3.14 s.
			delta = Mathf.Sin(Mathf.Abs(Input.gyro.attitude.x) + Mathf.Abs(Input.gyro.attitude.y)) * 3;
		}
		else
		{
			delta = Mathf.Sin(Time.time * 2) * 2;
		}

		material.SetFloat("_KiraRotation", delta);
	}

	#region 設定

	/// <summary>
	/// ジャイロセンサー使用状態を返す
	/// </summary>
	/// <returns></returns>
	bool IsUseGyroscope()
	{
		return (SystemInfo.supportsGyroscope && !GameStatus.IsInGame);
	}

	#endregion 設定
}

/*
 * Shifts or scales a Transform by an amount that depends on the screen's aspect ratio. Start turns
 * the screen's width-to-height ratio into a 0–1 fraction between two reference ratios. LateUpdate
 * then interpolates between reflectionMin and reflectionMax by that fraction and writes the result
 * into the chosen axes of the target. In Once mode the component disables itself after that first
 * write.
 */
using UnityEngine;

public class AspectRatioOffset : MonoBehaviour
{
	public enum UpdateMode
	{
		Once,
		EveryTime,
	}

	public enum ReflectionMode
	{
		Position,
		Scale,
	}

	public enum CalculationFormula
	{
		Set,
		Add,
		multiply,
	}

	public UpdateMode updateMode;

	public ReflectionMode reflectionMode;

	public CalculationFormula reflectionFormula;

	public Vector2 ratioMin = new Vector2(6, 4);

	public Vector2 ratioMax = new Vector2(18, 9);

	public Vector3 reflectionMin;

	public Vector3 reflectionMax;

	public bool reflectionX = true;

	public bool reflectionY = true;

	public bool reflectionZ = true;

	public Transform reflectionTarget;

	/// <summary>
	/// Set only in Start, so every later LateUpdate reuses the ratio measured at that moment.
	/// </summary>
	private float ratio;

	void Start()
	{
		ratio = GetRatio();
	}

	void LateUpdate()
	{
		Reflection();

		if (updateMode != UpdateMode.EveryTime)
		{
			enabled = false;
		}
	}

	void Reflection()
	{
		Transform target = GetTarget();

		switch (reflectionMode)
		{
			case ReflectionMode.Position:
				target.position = DoCalculationFormula(target.position);
				break;
			case ReflectionMode.Scale:
				target.localScale = DoCalculationFormula(target.localScale);
				break;
			default:
				break;
		}
	}

	private Vector3 DoCalculationFormula(Vector3 target)
	{
		Vector3 inputValue = target;
		Vector3 reflection = GetReflection();

		switch (reflectionFormula)
		{
			case CalculationFormula.Set:
				inputValue = reflection;
				break;
			case CalculationFormula.Add:
				inputValue += reflection;
				break;
			case CalculationFormula.multiply:
				inputValue.x *= reflection.x;
				inputValue.y *= reflection.y;
				inputValue.z *= reflection.z;
				break;
		}

		// Axes whose flag is false keep the target's original component, so only the flagged axes
		// change.
		if (reflectionX)
		{
			target.x = inputValue.x;
		}
		if (reflectionY)
		{
			target.y = inputValue.y;
		}
		if (reflectionZ)
		{
			target.z = inputValue.z;
		}

		return target;
	}

	private Transform GetTarget()
	{
		return reflectionTarget != null ? reflectionTarget : transform;
	}

	private Vector3 GetReflection()
	{
		return reflectionMin + (reflectionMax - reflectionMin) * ratio;
	}

	private float GetRatio()
	{
		float min = ratioMin.x / ratioMin.y;
		float max = ratioMax.x / ratioMax.y;

		float current = (float)Screen.width / (float)Screen.height;

		// Example with the defaults: min = 6/4 = 1.5 and max = 18/9 = 2. A 1920x1080 screen gives
		// 1.778, so (1.778 - 1.5) / 0.5 ≈ 0.56. Ratios outside the range clamp to 0 or 1.
		return Mathf.Clamp01((current - min) / (max - min));
	}
}

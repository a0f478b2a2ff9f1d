// Stand-in for the uGUI CircleOutline effect: keeps its colour; draws nothing.
using UnityEngine;

public class CircleOutline : MonoBehaviour
{
	[SerializeField]
	Color effectColor = Color.black;

	public Color EffectColor
	{
		get { return effectColor; }
		set { effectColor = value; }
	}
}

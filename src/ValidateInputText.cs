/*
 * Attaches a validator that removes surrogate characters from an InputField's input.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// インプットフィールドのバリデーターの重複を防ぐためのスクリプト
/// </summary>
[AddComponentMenu("UI/Tiger/ValidateInputText")]
public class ValidateInputText : MonoBehaviour {
	private InputField		input;
	void Start() {
		input		= GetComponent<InputField>();
		if(input != null) {
			input.onValidateInput += Validation;
		}
	}
	public static char Validation( string text, int charIndex, char addedChar) {
		// Unity's InputField drops a character when the validator returns '\0', so each half of a
		// surrogate pair, such as an emoji, is rejected.
		if (char.IsSurrogate(addedChar)) {
			addedChar = '\0';
		}
		return addedChar;
	}
}

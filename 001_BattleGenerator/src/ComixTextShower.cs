/*
 * Reveals a localized string one character at a time in this object's Text, adding one character
 * every _iterationDelay seconds of unscaled time, so Time.timeScale does not affect it.
 * Re-enabling the object restarts the reveal from the first character.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Audio;
using UnityEngine.EventSystems;

/// <summary>
/// Скрипт, вызывающий побуквенный вывод текста в игровых кат-сценах.
/// </summary>
public class ComixTextShower : MonoBehaviour
{
	[SerializeField]	
	private string _textKey = string.Empty;
	[SerializeField]
	private float _iterationDelay = 0.1f;

	private string _allText = string.Empty; //Сразу весь текст.	
	private float _nextIterationTime;
	private Text _textField;
	private int _textIndex;
	
	private void OnEnable()
	{
		_allText = XLocalization.Get(_textKey);
		_textField = GetComponent<Text>();
		_textIndex = 0;
		_nextIterationTime = Time.unscaledTime + _iterationDelay;
	}

	private void OnDisable()
	{
		
	}

	private void Update()
	{
		if (Time.unscaledTime < _nextIterationTime || _textField == null || _textIndex >= _allText.Length)
		{
			return;
		}
		_nextIterationTime = Time.unscaledTime + _iterationDelay;
		//Идёт вывод текста.
		_textIndex = _textIndex+1;
		// With a delay of 0.1, a 30-character text is fully shown after about 3 seconds.
		_textField.text = _allText.Substring(0, _textIndex);
	}
}

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Скрипт, который отвечает за включение всех игровых элементов в начале обучения.
/// </summary>
public class TutorialInitializer : MonoBehaviour
{
	public Button AttackButton;
	public GameObject MoveJoystick;
	public GameObject HeroHpBar;
	public GameObject EnemyHpBar;
	public GameObject ScoreBar;
}

/*
 * Skip button for comic cutscenes that raises OnSecondClick after two counted presses. A press is
 * ignored until 0.5 s after the shared static start time, which OnEnable sets one second late and
 * OnDisable sets at once. The first counted press speeds up a sibling Animator. A press made after
 * that Animator's animation has finished counts twice.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class BtnForComixSkiping : MonoBehaviour, IPointerUpHandler
{
	private static float _stratTime = -1;

	public UnityEvent OnSecondClick;

	private int _pressCount = 0;
	private float _timeForClearPressCount;

	void OnEnable()
    {                
        _pressCount = 0;
		Invoke("InitStart", 1f);
    }

	void OnDisable()
	{
		InitStart();
	}

	void InitStart()
	{
		_stratTime = Time.unscaledTime;
	}
	
	void Awake()
    {
        
    }
    // Use this for initialization
    void Start () 
	{
		_pressCount = 0;
    }
    
    // Update is called once per frame
    void Update () 
	{		
		if(_timeForClearPressCount >= 0 && _timeForClearPressCount < Time.unscaledTime)
		{
			_pressCount = 0;
			_timeForClearPressCount = -1f;
		}
	}
	
	public void OnPointerUp(PointerEventData eventData)
	{		
		if(_stratTime < 0)
		{
			return;
		}

		// Moves the reset about 10^12 seconds ahead, so after any press the Update check no longer
		// clears the count.
		_timeForClearPressCount = Time.unscaledTime + Mathf.Pow(10f, 12f);
		
		if(Time.unscaledTime < _stratTime + 0.5f)
		{
			return;
		}

		
		if(transform.parent.GetComponentInChildren<Animator>())
		{
			if(transform.parent.GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
			{
				_pressCount = _pressCount + 1;
			}
		}	
		
		_pressCount = _pressCount + 1;

		if(_pressCount < 2 && transform.parent.GetComponentInChildren<Animator>())
		{
			transform.parent.GetComponentInChildren<Animator>().SetFloat("speed", 10);
		}

		// The event also needs more than 3 seconds of unscaled time since the game started.
		if (_pressCount >= 2 && Time.unscaledTime > 3f)
		{
			OnSecondClick.Invoke();	
		}
		
	}
}

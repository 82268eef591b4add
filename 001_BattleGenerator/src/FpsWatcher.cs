/*
 * Measures frame rate through static accessors that read from the most recently started instance.
 * After a one-second warm-up, it counts frames in total and in windows of just over a second, and
 * keeps the lowest and highest window counts as the minimum and maximum FPS. LogFps prints these
 * two next to the overall average.
 */
using UnityEngine;

public class FpsWatcher : MonoBehaviour
{
    static FpsWatcher _instance;

    float _timeCreated;
    int _totalFrames;

	float _delayBeforeStart = 1f;
	int _secondAvgFrames = 0;
	float _secondAvgLastTime;

	/// <summary>
	/// -1 marks that no window has closed yet, so the first window's count always becomes the
	/// minimum.
	/// </summary>
	int _secondMinFps = -1;
	int _secondMaxFps = -1;

	public static void LogFps()
	{
		Debug.LogFormat("[FPS] Avg: {0}, Min: {1}, Max: {2}",
			AverageFps, SecondMinFps, SecondMaxFps);
	}

	public static float AverageFps {
		// Frames counted since the warm-up ended, divided by the seconds since then; for example,
		// 600 frames over 10 seconds gives 60.
		get {return _instance._totalFrames / (Time.time - _instance._timeCreated); }
	}

	public static int SecondMinFps
	{
		get { return _instance._secondMinFps; }
	}

	public static int SecondMaxFps
	{
		get { return _instance._secondMaxFps; }
	}

	public static bool Availible {
		get { return _instance != null; }
	}

	void Start()
    {
	    if (_instance != null)
	    {
		    Debug.LogWarning("Two or more FpsWatcher's on the scene");
	    }

	    _instance = this;
    }

	void Update()
	{
		if (_delayBeforeStart > 0)
		{
			_delayBeforeStart -= Time.deltaTime;

			if (_delayBeforeStart > 0)
				return;

			_timeCreated = Time.time;
			_secondAvgLastTime = Time.time;
		}

		_secondAvgFrames++;
		_totalFrames++;

		// A window closes on the first frame that comes more than 1 second after it opened, so the
		// stored value is a raw frame count and is not scaled to exactly one second.
		if (Time.time - _secondAvgLastTime > 1)
		{
			if (_secondMinFps == -1 || _secondAvgFrames < _secondMinFps)
			{
				_secondMinFps = _secondAvgFrames;
			}

			if (_secondAvgFrames > _secondMaxFps)
			{
				_secondMaxFps = _secondAvgFrames;
			}

			_secondAvgLastTime = Time.time;
			_secondAvgFrames = 0;
		}
	}
}

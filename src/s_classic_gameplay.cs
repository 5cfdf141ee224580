using UnityEngine;
using System.Collections;

/// <summary>
/// The gameplay screen's controller (p_gameplay_classic, p_gameplay_fun, p_gameplay_dual): the level
/// timer, reset, rescue rewards and game over that the other screens call. The bubble board itself
/// is not written yet.
/// </summary>
public class s_classic_gameplay : MonoBehaviour
{
	public static s_classic_gameplay sInstance;
	public static bool isHelpRunning;
	public Transform Loading;
	public Transform timer_box;
	public bool rescueOnScreen;
	public bool allowTouch;
	public bool bubbleTapped;
	// The two players' photos of a multiplayer match, kept for the result screen.
	public static Texture2D Player_1, Player_2;
	public static bool isPlayer_1_Avaiable, isPlayer_2_Avaiable;
	public int time_value;

	void Awake()
	{
		sInstance = this;
	}

	/// <summary>
	/// Called by Levelmanager once the level lists are read: the timer starts from the level's time.
	/// </summary>
	public void onLevelStart()
	{
		time_value = Levelmanager.LevelList[0].time;
		Loading.gameObject.SetActive(false);
		allowTouch = true;
		bubbleTapped = false;
		StartTimer();
	}

	public void StartTimer()
	{
		CancelInvoke("onSecond");
		InvokeRepeating("onSecond", 1f, 1f);
	}

	public void stopTimerCall()
	{
		CancelInvoke("onSecond");
	}

	void onSecond()
	{
		time_value--;
		if (time_value <= 0)
		{
			onTimeOut();
		}
	}

	/// <summary>
	/// The time is up: the time's-up banner plays, and once it has closed itself the rescue is offered.
	/// </summary>
	void onTimeOut()
	{
		stopTimerCall();
		StartCoroutine(showRescueAfter(PopupManager.sInstance.SpawnObjectFromResource("prefabs", "p_timeOut")));
	}

	IEnumerator showRescueAfter(GameObject banner)
	{
		PopupManager.sInstance.pushScreen(banner);
		while (banner != null)
		{
			yield return null;
		}
		PopupManager.sInstance.pushScreen(PopupManager.sInstance.SpawnObjectFromResource("prefabs", "p_rescuescreen"));
	}

	/// <summary>
	/// Replays the level in Constants.CURRENT_LEVEL on this screen.
	/// </summary>
	public void callReset()
	{
		stopTimerCall();
		Levelmanager.startLevel();
	}

	public void CallMyGameOver()
	{
		stopTimerCall();
		GameObject gameover = PopupManager.sInstance.SpawnObjectFromResource("prefabs", "p_gameover");
		PopupManager.sInstance.pushScreen(gameover);
		gameover.GetComponent<s_gameover>().set_data("", Mathf.Max(time_value, 0));
	}

	/// <summary>
	/// The rescue popup is open: the level waits for its answer.
	/// </summary>
	public void start_move_skull()
	{
		stopTimerCall();
		rescueOnScreen = true;
	}

	/// <summary>
	/// Rescue reward: the timer gets the given seconds and runs again.
	/// </summary>
	public void timerblastaniamation(int seconds)
	{
		time_value += seconds;
		Time.timeScale = 1;
		StartTimer();
	}

	/// <summary>
	/// Rescue reward against the spider: it is blasted and the timer runs again.
	/// </summary>
	public void spiderblastaniamation(Transform go)
	{
		Destroy(go.gameObject);
		StartTimer();
	}
}

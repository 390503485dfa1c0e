/*
 * Logs queued achievement texts one at a time through Utils.Log, each kept as the queue head for
 * SHOW_TIME unpaused seconds; Pause halts this until Resume.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Pop-ups of unlocked achievements, shown one after another while not paused.
/// </summary>
public class AchievementNotifier : MonoBehaviour
{
	private const float SHOW_TIME = 3.0f;

	private Queue<string> pending;
	private bool paused;
	private bool showing;
	private float timer;

	void Awake()
	{
		pending = new Queue<string>();
		paused = false;
		showing = false;
	}

	void Update()
	{
		if (paused)
		{
			return;
		}

		if (showing)
		{
			timer += Time.deltaTime;
			if (timer < SHOW_TIME)
			{
				return;
			}
			// Dropping the finished head here lets the check below log the next text in this same
			// frame.
			pending.Dequeue();
			showing = false;
		}

		if (pending.Count > 0)
		{
			showing = true;
			timer = 0;
			Utils.Log("{0}", pending.Peek());
		}
	}

	public void AddAchievement(string text)
	{
		pending.Enqueue(text);
	}

	public void Pause()
	{
		paused = true;
	}

	public void Resume()
	{
		paused = false;
	}
}

/*
 * Shows achievement banners and user-notification banners one at a time from a queue. Display adds
 * an item to the queue. While the splash screen is open, showing waits for the splash-closed
 * event; otherwise the first queued item starts the cycle. ShowHide slides the banner to its
 * resting position and fills it from the head of the queue. When the slide-in finishes, a
 * coroutine waits displayForSeconds and then slides the banner out. When the slide-out finishes,
 * the head item is removed and the next item is shown, or the object is deactivated if the queue
 * is empty. OnRelease cuts the wait short and starts the hide at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TFAchievementDisplay : UtilsMonoSceneSingleton<TFAchievementDisplay>
{
	/// <summary>
	/// One queued banner: a non-null user marks it as a user notification, and id picks the
	/// achievement icon.
	/// </summary>
	class DisplayData
	{
		public string title;
		public string desc;
		public User user1;
		public User user2;
		public NotificationDisplayedDelegate notificationDisplayedDelegate;
		public object userData;
		public int id;
	}

	public delegate void NotificationDisplayedDelegate(object userData);

	public float displayForSeconds = 5.0f;

	public CCText title;
	public CCText description;
	public CCText userDesc;
	public TDQStretch user1;
	public TDQStretch user2;
	public TDQStretch achievement1;
	public TDQStretch achievement2;
	public TDBitmap[] achievementIcons;

	public GameObject visibleForAchievements;
	public GameObject visibleForChallenges;

	/// <summary>
	/// The head of the list is the banner on screen. It stays in the list until its slide-out
	/// completes.
	/// </summary>
	List<DisplayData> display = new List<DisplayData>();

	Coroutine displayCoroutine = null;
	bool addedSplashClosedCallback = false;

	private Vector3 visiblePos;
	private AbstractGoTween tween;

	public override void Init()
	{
		// Stores the resting position. The hidden position is this position plus 250 on local y.
		visiblePos = transform.localPosition;
		StopCoroutine("HideInABit");
	}

	/// <summary>
	/// Showing reads display[0], so the queue must hold at least one item. The collider is enabled
	/// only while the banner is shown. Any running tween is destroyed first, so two slides never
	/// move the banner at the same time.
	/// </summary>
	public void ShowHide(bool show, bool instant)
	{		
		collider.enabled = show;

		Vector3 target = visiblePos;
		if (!show)
		{
			target.y += 250;
		}

		if (tween != null)
		{
			tween.destroy();
			tween = null;
		}

		if (instant)
		{
			transform.localPosition = target;
			// An instant move registers no completion callback, so nothing is dequeued and no hide
			// timer starts.
			gameObject.SetActive(show);
		}
		else
		{
			if (show)
			{
				gameObject.SetActive(true);
				tween = Go.to(transform, 0.5f, new GoTweenConfig().localPosition(target, false).setEaseType(GoEaseType.QuartInOut).onComplete(TweenCompleteShow)); 
			}
			else
			{
				tween = Go.to(transform, 0.5f, new GoTweenConfig().localPosition(target, false).setEaseType(GoEaseType.QuartInOut).onComplete(TweenCompleteHide)); 
			}
		}


		if (show)
		{
			// Reads the head of the queue without removing it; TweenCompleteHide removes it later.
			DisplayData d = display[0];
			title.Text = d.title;
			bool isUserNotification = false;
			// Any user makes this a user notification. It uses userDesc instead of description,
			// and the achievement icons are hidden.
			if (d.user1!= null || d.user2 != null)
			{
				isUserNotification = true;
				userDesc.Text = d.desc;
				if (d.user1 != null) 
				{
					user1.Bitmap = d.user1.GetPicture();
				}
				if (d.user2 != null)
				{
					user2.Bitmap = d.user2.GetPicture();
				}
			}
			else
			{
				description.Text = d.desc;
				user1.Bitmap = null;
				user2.Bitmap = null;
			}
			
			user1.gameObject.SetActive(user1.Bitmap!=null && isUserNotification);
			user2.gameObject.SetActive(user2.Bitmap!=null && isUserNotification);

			// Indexes achievementIcons by id, so id must be within the array. User notifications
			// keep the default id of 0.
			if(achievementIcons[d.id] != null)
			{
				if (achievement1)
				{
					achievement1.Bitmap = achievementIcons[d.id];
				}
				if (achievement2)
				{
					achievement2.Bitmap = achievementIcons[d.id];
				}
			}
			if (achievement1)
			{
				achievement1.gameObject.SetActive(achievement1.Bitmap!=null && !isUserNotification);
			}
			if (achievement2)
			{
				achievement2.gameObject.SetActive(achievement2.Bitmap!=null && !isUserNotification);
			}
			
			userDesc.gameObject.SetActive(isUserNotification);
			description.gameObject.SetActive(!isUserNotification);
			
			if (visibleForAchievements)
			{
				visibleForAchievements.SetActive(!isUserNotification);	
			}
			if (visibleForChallenges)
			{
				visibleForChallenges.SetActive(isUserNotification);	
			}


			// The callback fires when the slide-in starts, not when it finishes.
			if (d.notificationDisplayedDelegate != null)
			{
				d.notificationDisplayedDelegate(d.userData);
			}
													

			//play sound
			TFSoundMgr.Instance.PlaySound("AchievmentBanner", 
										  transform, 
										  true, 
										  1.0f,
										  1.0f);
		}
	}

	/// <summary>
	/// Ends one banner's cycle: dequeue it, then either slide in the next banner or switch off the
	/// object.
	/// </summary>
	void TweenCompleteHide(AbstractGoTween tween)
	{
		display.RemoveAt(0);
		if (display.Count > 0)
		{
			ShowHide(true, false);
		}
		else
		{
			gameObject.SetActive(false);
		}
	}


	void TweenCompleteShow(AbstractGoTween tween)
	{
		StartCoroutine("HideInABit");
	}
		
	/// <summary>
	/// The coroutine is started by name so that StopCoroutine("HideInABit") can cancel it.
	/// </summary>
	IEnumerator HideInABit()
	{
		yield return new WaitForSeconds(displayForSeconds);
		ShowHide(false, false);
	}

	public void DisplayUserNotification(string title, string desc,
	                                    User user1, User user2, 
	                                    NotificationDisplayedDelegate callback = null, object userData = null)
	{
		DisplayData d = new DisplayData();
		d.title = title;
		d.desc = desc;
		d.user1 = user1;
		d.user2 = user2;
		d.notificationDisplayedDelegate = callback;
		d.userData = userData;
		Display(d);
	}

	/// <summary>
	/// Text keys are built from the id; for example, id 3 reads AchievementName3 and
	/// AchievementAchievedDesc3.
	/// </summary>
	public void DisplayAward(int id)
	{
		DisplayData d = new DisplayData();
		d.title = Language.Get("AchievementName"+id);
		d.desc = Language.Get("AchievementAchievedDesc"+id);
		d.id = id;
		Display( d);
	}

	/// <summary>
	/// Unsubscribes itself, then starts showing whatever was queued while the splash was open.
	/// </summary>
	void OnSplashClosed()
	{
		FirstScene.onSplashClosed -= OnSplashClosed;

		if (display.Count > 0)
		{
			// The instant hide places the banner at its hidden position, so the slide-in starts
			// from there.
			ShowHide(false, true);
			ShowHide(true, false);
		}
	}

	/// <summary>
	/// Only the item that makes the queue length 1 starts the cycle. Later items wait until
	/// TweenCompleteHide reaches them.
	/// </summary>
	void Display(DisplayData data)
	{
		display.Add(data);
		if (!FirstScene.IsSplashClosed())
		{
			if (!addedSplashClosedCallback)
			{
				addedSplashClosedCallback = true;
				FirstScene.onSplashClosed += OnSplashClosed;
			}
			return;
		}

		if (display.Count == 1)
		{
			ShowHide(false, true);
			ShowHide(true, false);
		}			
	}

	/// <summary>
	/// Cancels the pending timer and slides out immediately; the queue then advances as it does
	/// after a normal hide.
	/// </summary>
	void OnRelease(UIUser user)
	{
		StopCoroutine("HideInABit");
		ShowHide(false, false);
	}


}

using UnityEngine;

/// <summary>
/// A scrolling row of numPages pages, numbered from minPage, shown through the page objects that
/// are its children and reused as it scrolls. As laid out in the scene, the first child is where
/// the page at curPage sits and the second is one page step on; page p is placed at (p - curPage)
/// steps. A page object gets OnSetUpPage(SetupPage) whenever it is given a page to show (again
/// after ResetPages, once the next scroll position is set) and is hidden while it has none.
/// Dragging moves the pages with the finger; dropping settles on the nearest page that
/// shouldSkipPage does not skip.
/// </summary>
public class TFPages : MonoBehaviour
{
	public class SetupPage
	{
		public int page;
		public TFPages pages;
		public Object userData;
	}

	public delegate void ScrollPosChanged(TFPages pages, float page);
	public delegate void ShouldSkipPage(TFPages pages, int page);

	public int numPages;
	public int numPagesVisibleAtOnce = 1;
	public int minPage;
	public Object userData;

	public ScrollPosChanged setScrollPosEvent;
	/// <summary>
	/// Asked about a page before the pages settle on it; it sets shouldSkip to pass the page by.
	/// </summary>
	public ShouldSkipPage shouldSkipPage;
	public bool shouldSkip;

	const float scrollSpeed = 10.0f;

	private Transform[] slots;
	private int[] slotPages;
	private Vector3 origin;
	private Vector3 step;
	private float scrollPos;
	private float target;
	private bool scrolling;
	private float dragStartPage;
	private Vector3 dragStartPoint;

	public float curPage { get { return scrollPos; } }

	void Awake()
	{
		slots = new Transform[transform.childCount];
		slotPages = new int[slots.Length];
		for (int i = 0; i < slots.Length; ++i)
		{
			slots[i] = transform.GetChild(i);
		}
		if (slots.Length > 0)
		{
			origin = slots[0].localPosition;
			step = slots.Length > 1 ? slots[1].localPosition - origin : Vector3.zero;
		}
		ResetPages();
	}

	void Start()
	{
		Layout();
	}

	void Update()
	{
		if (scrolling)
		{
			float pos = Mathf.Lerp(scrollPos, target, Mathf.Min(1.0f, Time.deltaTime * scrollSpeed));
			scrolling = Mathf.Abs(target - pos) > 0.01f;
			Place(scrolling ? pos : target);
		}
	}

	/// <summary>
	/// Every page object is set up afresh at the next scroll position.
	/// </summary>
	public void ResetPages()
	{
		for (int i = 0; i < slotPages.Length; ++i)
		{
			slotPages[i] = int.MinValue;
		}
	}

	/// <summary>
	/// The pages shown now get OnSetUpPage again.
	/// </summary>
	public void ResendOnSetUpPage()
	{
		for (int i = 0; i < slots.Length; ++i)
		{
			if (slotPages[i] != int.MinValue)
			{
				SetUp(i);
			}
		}
	}

	public void SetScrollPos(float page)
	{
		scrolling = false;
		Place(page);
	}

	/// <summary>
	/// Scrolls smoothly over the next frames until page is centred.
	/// </summary>
	public void ScrollTo(int page)
	{
		target = page;
		scrolling = true;
	}

	public void OnDrag(UIUser user)
	{
		user.Dragging = true;
		scrolling = false;
		dragStartPage = scrollPos;
		dragStartPoint = transform.InverseTransformPoint(user.HoverDetails.hit.point);
	}

	public void OnDragUpdate(UIUser user)
	{
		if (step.sqrMagnitude > 0.0f)
		{
			Vector3 moved = transform.InverseTransformPoint(user.HoverDetails.hit.point) - dragStartPoint;
			Place(dragStartPage - Vector3.Dot(moved, step) / step.sqrMagnitude);
		}
	}

	/// <summary>
	/// Settles on the nearest page not skipped, on the side the drag went when two are as near.
	/// </summary>
	public void OnDrop(UIUser user)
	{
		int dir = scrollPos < dragStartPage ? -1 : 1;
		int nearest = Mathf.Clamp(Mathf.RoundToInt(scrollPos), minPage, minPage + numPages - 1);
		for (int i = 0; i < numPages * 2; ++i)
		{
			int page = nearest + ((i & 1) == 1 ? (i + 1) / 2 : -i / 2) * dir;
			if (page >= minPage && page < minPage + numPages && !Skip(page))
			{
				ScrollTo(page);
				return;
			}
		}
		ScrollTo(nearest);
	}

	bool Skip(int page)
	{
		shouldSkip = false;
		if (shouldSkipPage != null)
		{
			shouldSkipPage(this, page);
		}
		return shouldSkip;
	}

	void Place(float page)
	{
		scrollPos = page;
		if (setScrollPosEvent != null)
		{
			setScrollPosEvent(this, page);
		}
		Layout();
	}

	/// <summary>
	/// Each page object takes the page that falls to it in the run of pages around curPage.
	/// </summary>
	void Layout()
	{
		int count = slots.Length;
		int first = Mathf.FloorToInt(scrollPos) - (count - numPagesVisibleAtOnce) / 2;
		for (int page = first; page < first + count; ++page)
		{
			int i = ((page % count) + count) % count;
			bool shown = page >= minPage && page < minPage + numPages;
			slots[i].gameObject.SetActive(shown);
			if (!shown)
			{
				slotPages[i] = int.MinValue;
				continue;
			}
			slots[i].localPosition = origin + step * (page - scrollPos);
			if (slotPages[i] != page)
			{
				slotPages[i] = page;
				SetUp(i);
			}
		}
	}

	void SetUp(int slot)
	{
		SetupPage setup = new SetupPage();
		setup.page = slotPages[slot];
		setup.pages = this;
		setup.userData = userData;
		slots[slot].gameObject.SendMessage("OnSetUpPage", setup, SendMessageOptions.DontRequireReceiver);
	}
}

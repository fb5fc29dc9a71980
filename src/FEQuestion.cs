using UnityEngine;

/// <summary>
/// The modal question: a text, up to three buttons and a character, shown on a pop-up. The answer
/// is the button's number (1 = first) and goes to the callback with the userData; a button with
/// no text is not shown.
/// </summary>
public class FEQuestion : UtilsMonoSceneSingleton<FEQuestion>
{
	public enum Characters
	{
		None,
		Coach,
		Bouncer,
		Sponser,
		Mechanic,
	}

	public delegate void QuestionCallBack(int answer, object userData);

	// The pop-up's contents, the text, the three buttons and their labels, and one object for
	// each character after None.
	public GameObject visibility;
	public CCText questionText;
	public GameObject[] buttons;
	public CCText[] buttonTexts;
	public GameObject[] characters;
	public float popupHeight = 768.0f;

	QuestionCallBack callBack;
	object userData;
	bool closeOnAnswer;
	bool open = false;
	int answer = 0;

	public override void Init()
	{
		visibility.SetActive(false);
	}

	public void Ask(string text, string button1, QuestionCallBack callBack, object userData)
	{
		Ask(text, button1, null, null, callBack, userData, true, Characters.None, false);
	}

	public void Ask(string text, string button1, string button2, QuestionCallBack callBack, object userData = null, bool closeOnAnswer = true, Characters character = Characters.None)
	{
		Ask(text, button1, button2, null, callBack, userData, closeOnAnswer, character, false);
	}

	/// <summary>
	/// Asked while already open, the open question takes the new text, buttons and callback in
	/// place. Without closeOnAnswer the callback is called at once and the caller closes it.
	/// </summary>
	public void Ask(string text, string button1, string button2, string button3, QuestionCallBack callBack, object userData, bool closeOnAnswer, Characters character, bool coins2, object extra = null)
	{
		this.callBack = callBack;
		this.userData = userData;
		this.closeOnAnswer = closeOnAnswer;
		answer = 0;
		questionText.Text = text;
		string[] texts = { button1, button2, button3 };
		for (int i = 0; i < buttons.Length; ++i)
		{
			buttons[i].SetActive(!string.IsNullOrEmpty(texts[i]));
			buttonTexts[i].Text = texts[i];
		}
		for (int i = 0; i < characters.Length; ++i)
		{
			characters[i].SetActive(i + 1 == (int)character);
		}
		if (!open)
		{
			open = true;
			visibility.SetActive(true);
			FEPopUp.Instance.Show(popupHeight, visibility);
		}
	}

	public void Answer(int answer)
	{
		if (!open)
		{
			return;
		}
		this.answer = answer;
		if (closeOnAnswer)
		{
			Close(callBack, userData);
		}
		else if (callBack != null)
		{
			callBack(answer, userData);
		}
	}

	/// <summary>
	/// The callback gets the last answer (0 if none) once the pop-up has gone.
	/// </summary>
	public void Close(QuestionCallBack callBack, object userData)
	{
		open = false;
		this.callBack = callBack;
		FEPopUp.Instance.Hide(Closed, userData);
	}

	void Closed(object userData)
	{
		visibility.SetActive(false);
		if (callBack != null)
		{
			callBack(answer, userData);
		}
	}

	public bool IsOpen()
	{
		return open;
	}

	public bool IsVisible()
	{
		return visibility.activeSelf;
	}

	/// <summary>
	/// On each button object: releasing it answers with the button's number.
	/// </summary>
	public class Button : MonoBehaviour
	{
		void OnRelease(UIUser user)
		{
			Instance.Answer(System.Array.IndexOf(Instance.buttons, gameObject) + 1);
		}
	}
}

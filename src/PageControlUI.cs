/*
 * Page counter with prev and next buttons. SetPage wraps or clamps the page against totalPage
 * depending on wrapAround, refreshes the 1-based label and invokes applyChanged with the 0-based
 * page. SetTotalPage hides the control and blocks input on both buttons when there is one page or
 * fewer.
 */
using I2.Loc;
using MB_Scripts;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

public class PageControlUI : MonoBehaviour
{
	public LocalizedString localizedPage;

	[SerializeField]
	private ButtonKeyObject prevButton;

	[SerializeField]
	private ButtonKeyObject nextButton;

	[SerializeField]
	private TextMeshProUGUI displayText;

	[SerializeField]
	public int totalPage;

	[SerializeField]
	private CanvasGroup canvasGroup;

	private int _page;

	public UnityEvent<int> applyChanged = new UnityEvent<int>();

	public bool wrapAround;

	public int page => _page;

	private void Start()
	{
		UpdateDisplay();
	}

	private void OnEnable()
	{
		if (prevButton)
		{
			prevButton.OnKeyPressed.AddListener(Prev);
		}
		if (nextButton)
		{
			nextButton.OnKeyPressed.AddListener(Next);
		}
	}

	private void OnDisable()
	{
		if (prevButton)
		{
			prevButton.OnKeyPressed.RemoveListener(Prev);
		}
		if (nextButton)
		{
			nextButton.OnKeyPressed.RemoveListener(Next);
		}
	}

	/// <summary>
	/// Re-applies the current page, which invokes applyChanged again without moving.
	/// </summary>
	public void ForceApplyChanged()
	{
		SetPage(_page);
	}

	public void Next()
	{
		SetPage(_page + 1);
	}

	public void Prev()
	{
		SetPage(_page - 1);
	}

	public void SetTotalPage(int value)
	{
		totalPage = value;
		if (canvasGroup == null)
		{
			// The CanvasGroup is added on demand so that alpha can hide the control.
			canvasGroup = base.gameObject.AddComponent<CanvasGroup>();
		}
		canvasGroup.alpha = ((value > 1) ? 1 : 0);
		prevButton.SetReceiveInput(value > 1);
		nextButton.SetReceiveInput(value > 1);
		// The current page is normalized again against the new total.
		SetPage(_page);
	}

	public void SetPage(int value)
	{
		_page = (wrapAround ? MathUtil.Wrap(value, totalPage) : MathUtil.Clamp(value, totalPage));
		UpdateDisplay();
		applyChanged?.Invoke(_page);
	}

	public void UpdateDisplay()
	{
		// The label is 1-based: page 0 of 5 shows the localized word followed by 1/5.
		displayText.SetText($"{localizedPage} {_page + 1}/{totalPage}");
	}
}

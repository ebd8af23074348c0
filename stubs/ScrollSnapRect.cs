// Stands in for ScrollSnapRect (a paging scroller beside a ScrollRect): shows its starting page, moves a page on NextScreen, marks the current page's point.
using System;
using UnityEngine;
using UnityEngine.UI;

public class ScrollSnapRect : MonoBehaviour
{
	public int startingPage = 0;
	public bool canScroll = true;
	public RectTransform[] points;
	public RectTransform pointOfSelection;
	public bool _dragging = false;

	private int _pageCount;
	private int _currentPage;
	private float _movingTime;

	void Awake()
	{
		if (GetComponent<ScrollRect>() == null)
			gameObject.AddComponent<ScrollRect>();
	}

	public void Init(int pageCount)
	{
		_pageCount = pageCount;
		_currentPage = Math.Max(0, Math.Min(startingPage, pageCount - 1));
		MarkCurrentPoint();
	}

	public void NextScreen()
	{
		if (_currentPage >= _pageCount - 1) return;
		_currentPage++;
		_movingTime = 0.5f;
		MarkCurrentPoint();
	}

	public bool IsNotMoving()
	{
		return _movingTime <= 0f;
	}

	void Update()
	{
		_movingTime -= Time.unscaledDeltaTime;
	}

	void MarkCurrentPoint()
	{
		if (points != null && _currentPage < points.Length)
			pointOfSelection.anchoredPosition = points[_currentPage].anchoredPosition;
	}
}

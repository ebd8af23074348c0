using UnityEngine;
using System.Collections.Generic;

public class PagePointsCreator : MonoBehaviour 
{
	public ScrollSnapRect scrollSnapRef;
	public RectTransform pointSample;
	public RectTransform pointWhite;

	private List<RectTransform> points = new List<RectTransform>();

	public void Fill(int pCount)
	{
		RectTransform t;
		int indent = 0;
		if(MainFile.Instance.part == 2)
		{
			indent = 5;
		}
		float delta = (pointSample.rect.width + indent)*(pCount-1)/2;
		float x = pointSample.anchoredPosition.x;
		for(int i=0; i< pCount; i++)
		{
			t = Instantiate(pointSample.gameObject, pointSample.parent).GetComponent<RectTransform>();
			t.anchoredPosition = new Vector2(x - delta, pointSample.anchoredPosition.y);
			points.Add(t);
			x += pointSample.rect.width + indent;
		}
		RectTransform _pointWhite = Instantiate(pointWhite.gameObject, pointSample.parent).GetComponent<RectTransform>();
		scrollSnapRef.points = points.ToArray();
		scrollSnapRef.pointOfSelection = _pointWhite;
		Destroy(pointWhite.gameObject);
		Destroy(pointSample.gameObject);
	}
}

/*
 * Builds a centred row of page-indicator dots plus one selection marker by cloning two template
 * RectTransforms, then hands them to scrollSnapRef.points and scrollSnapRef.pointOfSelection.
 */
using UnityEngine;
using System.Collections.Generic;

public class PagePointsCreator : MonoBehaviour 
{
	public ScrollSnapRect scrollSnapRef;
	public RectTransform pointSample;
	public RectTransform pointWhite;

	/// <summary>
	/// Clones in creation order, left to right, which becomes the order of scrollSnapRef.points.
	/// </summary>
	private List<RectTransform> points = new List<RectTransform>();

	public void Fill(int pCount)
	{
		RectTransform point;
		int indent = 0;
		if(MainFile.Instance.part == 2)
		{
			indent = 5;
		}
		// Example: width 20, part 2 (indent 5), 3 pages: (25*2)/2 = 25, so the dots land at sample
		// x-25, x and x+25.
		float halfRowWidth = (pointSample.rect.width + indent)*(pCount-1)/2;
		float x = pointSample.anchoredPosition.x;
		for(int i=0; i< pCount; i++)
		{
			point = Instantiate(pointSample.gameObject, pointSample.parent).GetComponent<RectTransform>();
			point.anchoredPosition = new Vector2(x - halfRowWidth, pointSample.anchoredPosition.y);
			points.Add(point);
			x += pointSample.rect.width + indent;
		}
		RectTransform selectionPoint = Instantiate(pointWhite.gameObject, pointSample.parent).GetComponent<RectTransform>();
		scrollSnapRef.points = points.ToArray();
		scrollSnapRef.pointOfSelection = selectionPoint;
		// Both templates are destroyed here, so Fill can run only once per component.
		Destroy(pointWhite.gameObject);
		Destroy(pointSample.gameObject);
	}
}

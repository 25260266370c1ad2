/*
 * Shows tap hints for the left and right sides with a separator between them. Hiding the separator
 * fades it out at fadeOutSpeed per second and then reveals the swipe hint, and hiding the swipe
 * hint deactivates the whole overlay.
 */
using UnityEngine;
using UnityEngine.UI;

public class FtueOverlay : MonoBehaviour
{

	public Image separator;
	public Image leftTap;
	public Image leftArrow;
	public Image rightTap;
	public Image rightArrow;
	public Image rightSwipe;

	bool fadingOutSeparator;
	/// <summary>
	/// This is the alpha lost per second; at 8, a fully opaque separator is gone after about 0.125
	/// s.
	/// </summary>
	public float fadeOutSpeed = 8f;


	public void ShowAll()
	{
		gameObject.SetActive(true);

		fadingOutSeparator = false;
		separator.color = Color.white;

		leftTap.gameObject.SetActive(true);
		leftArrow.gameObject.SetActive(true);

		rightTap.gameObject.SetActive(true);
		rightArrow.gameObject.SetActive(true);

		rightSwipe.gameObject.SetActive(false);
	}

	public void ShowSwipe()
	{
		rightSwipe.gameObject.SetActive(true);
	}

	public void HideAll()
	{
		HideSeparator();
		HideLeft();
		HideRight();
		// HideSwipe deactivates the object, so Update stops and the separator fade requested above
		// does not continue while the overlay is inactive.
		HideSwipe();
	}

	public void HideSeparator()
	{
		fadingOutSeparator = true;
	}

	public void HideLeft()
	{
		leftTap.gameObject.SetActive(false);
		leftArrow.gameObject.SetActive(false);
	}

	public void HideRight()
	{
		rightTap.gameObject.SetActive(false);
		rightArrow.gameObject.SetActive(false);
	}

	public void HideSwipe()
	{
		rightSwipe.gameObject.SetActive(false);
		DisableFtueOverlay();
	}


	/// <summary>
	/// Visibility is read from the tap images only; the arrows are toggled alongside them.
	/// </summary>
	public bool IsShowingLeft()
	{
		return leftTap.gameObject.activeSelf;
	}

	public bool IsShowingRight()
	{
		return rightTap.gameObject.activeSelf;
	}


	public void DisableFtueOverlay()
	{
		gameObject.SetActive(false);
	}

	void Update()
	{
		if (fadingOutSeparator)
		{
			Color c = separator.color;
			c.a -= Time.deltaTime * fadeOutSpeed;
			separator.color = c;

			if (c.a <= 0f)
			{
				fadingOutSeparator = false;
				ShowSwipe();
			}
		}
	}

}

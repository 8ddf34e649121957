using UnityEngine;

/// <summary>
/// Fades a culled renderer in and out through the alpha of its material's colour, added by the
/// culling components to each renderer they cull. It works before its own Start.
/// </summary>
public class DORDAVIA_FadeManager : MonoBehaviour
{
	// Alpha per second.
	public float fadingInSpeed = 2f;
	public float fadingOutSpeed = 5f;
	public bool isVisible = true;
	bool fadingIn;
	bool fadingOut;

	public void SetVisible()
	{
		GetComponent<Renderer>().enabled = true;
		isVisible = true;
		fadingIn = true;
		fadingOut = false;
	}

	// The renderer is turned off, and isVisible cleared, once the alpha reaches 0.
	public void SetInvisible()
	{
		fadingOut = true;
		fadingIn = false;
	}

	public void SetVisibleImmediately()
	{
		fadingIn = fadingOut = false;
		SetAlpha(1f);
		GetComponent<Renderer>().enabled = true;
		isVisible = true;
	}

	public void SetInvisibleImmediately()
	{
		fadingIn = fadingOut = false;
		SetAlpha(0f);
		GetComponent<Renderer>().enabled = false;
		isVisible = false;
	}

	void Update()
	{
		float alpha = GetComponent<Renderer>().material.color.a;

		if(fadingIn)
		{
			alpha = Mathf.Clamp(alpha + fadingInSpeed * Time.deltaTime, 0f, 1f);
			SetAlpha(alpha);
			fadingIn = alpha < 1f;
		}
		else if(fadingOut)
		{
			alpha = Mathf.Clamp(alpha - fadingOutSpeed * Time.deltaTime, 0f, 1f);
			SetAlpha(alpha);

			if(alpha <= 0f)
			{
				SetInvisibleImmediately();
			}
		}
	}

	void SetAlpha(float alpha)
	{
		Material material = GetComponent<Renderer>().material;
		Color color = material.color;
		color.a = alpha;
		material.color = color;
	}
}

using UnityEngine;

/// <summary>
/// The message popup (prefabs/p_commonPopUp) that PopupManager shows: a title, a text and an ok
/// button that closes it.
/// </summary>
public class s_commonPopUp : MonoBehaviour
{
	public TextMesh txt_title;
	public TextMesh txt_message;
	Ray ray;
	RaycastHit hit;

	/// <summary>
	/// Fills the texts; a closeAfter above 0 closes the popup by itself after that many seconds.
	/// </summary>
	public void Show(string message, string title, float closeAfter)
	{
		txt_message.text = message;
		txt_title.text = title;
		if (closeAfter > 0)
		{
			Invoke("close", closeAfter);
		}
	}

	void OnEnable()
	{
		Gesture.onShortTapE += shortTapEvent;
	}

	void OnDisable()
	{
		Gesture.onShortTapE -= shortTapEvent;
	}

	void shortTapEvent(Vector2 pos)
	{
		ray = PopupManager.sInstance.UICamera.ScreenPointToRay(pos);
		if (Physics.Raycast(ray, out hit, 20) && hit.transform.name == "btn_msgOk" && hit.transform.parent == transform)
		{
			PopupManager.sInstance.AddButtonTapEffect(hit.transform.gameObject, 0.3f);
			close();
		}
	}

	void close()
	{
		CancelInvoke("close");
		if (PopupManager.sInstance.getTopScreen() == gameObject)
		{
			Destroy(PopupManager.sInstance.popScreen());
		}
		else
		{
			Destroy(gameObject);
		}
	}
}

/*
 * A shop entry button that opens the shop on its item; the item ID is the GameObject's name, read
 * in Start. While the pointer is not over it, the hover object each frame follows whether this
 * button is the EventSystem's selected object, so selection without a pointer highlights it as
 * well.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class ELVONEXShopButton : MonoBehaviour, IPointerExitHandler, IPointerEnterHandler
{
	private bool IsHover;
	[HideInInspector]
    public string TargetItemID;

	private Button MyButton;

	public GameObject OnHoverObject;
	
	void Awake()
	{
		MyButton = GetComponent<Button>();
	}
	
	// Use this for initialization
	void Start () 
	{
		// Renaming the object changes which item the button opens.
		TargetItemID = gameObject.name;
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Skipped while the pointer hovers, so the pointer handlers keep control of the hover
		// object.
		if(MyButton && OnHoverObject && !IsHover)
		{
			GameObject CurrentSelectedGO = EventSystem.current.currentSelectedGameObject;
			OnHoverObject.SetActive((CurrentSelectedGO == gameObject));
		}
	}

	public void OnClick()
	{
		if(ELVONEXShopUI.Get())
		{
			ELVONEXShopUI.Get().ShowShop(TargetItemID);
		}
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		if(OnHoverObject)
		{
			IsHover = true;
			OnHoverObject.SetActive(true);
		}
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		if(OnHoverObject)
		{
			IsHover = false;
			OnHoverObject.SetActive(false);
		}
	}
}

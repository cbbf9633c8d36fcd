/*
 * Manages one setup-phase slot on a tile: it holds a chosen prefab and a quantity from 0 to 999,
 * and shows this with sprites, a squad flag or a building banner, and pulsing colours. Start snaps
 * the slot to the tile grid, finds its "Name" and "Count" text meshes and registers it with its
 * tile, while OnEnable and OnDisable keep it in the world controller's list of slots.
 * AssignNewPrefab creates the flag or banner the first time one is needed and shows the one that
 * matches the prefab's kind. Update works out isFree from the quantity each frame, clears an empty
 * slot and sets the tint for hover, selection and dimming. SpawnObject turns a filled slot into a
 * real squad or building, and SetupForAI fills a slot for an AI through the main setup phase
 * controller.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

public class ELVONEXSetupSlotController : ELVONEXStaticObjectController
{
	/// <summary>
	/// Kept between 0 and 999 by SetQuantity; Update treats 0 as an empty slot and clears
	/// AssignedPrefab in that case.
	/// </summary>
	private int Quantity;
	private GameObject AssignedPrefab;

	[HideInInspector]
	public ELVONEXFlagController SquadFlagController;

	private ELVONEXBannerController BannerController;

	[HideInInspector]
	public bool isFree = true;
	/// <summary>
	/// Phase of the pulse animation. It grows by 0.8 per unscaled second and drops back by 1 once
	/// it passes 1, so one pulse lasts about 1.25 seconds. It resets to 0 while the slot's sprite
	/// renderer is disabled.
	/// </summary>
	private float BlinkingDelta;

	/// <summary>
	/// Only the RGB parts of these colours are used for the slot sprite; Update computes the alpha
	/// each frame.
	/// </summary>
	public Color DefaultColor = new Color(1.0f, 0.75f, 0.2f, 1.0f);
	public Color HoverColor = new Color(0.8f, 1.0f, 1.0f, 1.0f);
	public Color SelectedColor = new Color(0.0f, 1.0f, 0.0f, 1.0f);

	private Sprite DefaultSprite;
	[HideInInspector]
	public Sprite NewSprite;
	public SpriteRenderer MyspriteRenderer;
	public GameObject VisualObject;
	public SpriteRenderer ItemPlaceholder;
	/// <summary>
	/// Taken in Awake, before Update tints the placeholder. It is the base colour for selection,
	/// hover and the dimmed idle state.
	/// </summary>
	private Color DefaultItemPlaceholderColor;

	[HideInInspector]
	public bool isHover;
	[HideInInspector]
	public bool isSelected;
	[HideInInspector]
	public ELVONEXSetupPhaseButtonsController ConnectedSetupPhaseButtonsController;

	/// <summary>
	/// With ConnectedSetupPhaseButtonsController also set, the linked button is interactable only
	/// once this other slot holds a quantity. An assigned but inactive AndIsObjectActiveForAbove
	/// overrides that and makes the button interactable again.
	/// </summary>
	public ELVONEXSetupSlotController ActiveIfThisIsSetted;
	public GameObject AndIsObjectActiveForAbove;

	/// <summary>
	/// Found in Start by their initial texts "Name" and "Count", so SetName and SetQuantity need
	/// Start to have run first.
	/// </summary>
	private TextMesh SetupName;
	private TextMesh SetupCount;
	
	/// <summary>
	/// Candidate items for an AI fill. SetupForAI reorders this list in place and rewrites
	/// MaxQuantity of the entry it used.
	/// </summary>
	public List<AISetup> AISetups = new List<AISetup>();

	[System.Serializable]
	public class AISetup
	{
		public string ItemID;
		public int MinQuantity;
        public int MaxQuantity;
	}

	void Awake()
	{
		MyspriteRenderer = GetComponent<SpriteRenderer>();
		// ItemPlaceholder has to be assigned in the inspector before Awake reads its colour.
		DefaultItemPlaceholderColor = ItemPlaceholder.color;
    }

	void Start()
	{
        base.Start();
		transform.position = ELVONEXWorldController.Get().SnapToEveryTile(gameObject.transform.position);
		// Child text meshes are matched by their text, so the match only works while the
		// placeholder texts are still unchanged.
		TextMesh[] allTests = GetComponentsInChildren<TextMesh>();
		foreach (TextMesh t in allTests) 
		{
            if (t.text.Equals("Name"))
                 SetupName = t;
            else if(t.text.Equals("Count"))
                 SetupCount = t;
		}

		// Keeps the starting sprite so Update can restore it whenever the slot becomes free.
		SpriteRenderer sprRenderer = MyspriteRenderer;

		if(sprRenderer)
			DefaultSprite = sprRenderer.sprite;

		// OnDestroy calls OnSetupSlotExit to undo this registration.
		MyTile.OnSetupSlotEnter(this);
	}

	/// <summary>
	/// Acts only when an AI controller, a linked buttons controller and at least one AISetup are
	/// present. It walks the shuffled entries and stops at the first one that SetupSelectedSlot
	/// accepts, which is one that returns a non-negative quantity.
	/// </summary>
	public void SetupForAI(CYEAIArmyController ai_controller)
	{
		if(ai_controller && ConnectedSetupPhaseButtonsController && AISetups.Count > 0)
		{			
            // Each entry gets one random key, so the order is shuffled and the AI does not
            // always take the first entry.
            AISetups = AISetups.OrderBy(setupData => Random.value).ToList();
            
			foreach( AISetup setupData in AISetups)
			{
                Debug.Log("SetupForAI: "+ setupData);
                
                ELVONEXShopItem item = ELVONEXShopController.Get().GetShopItemByNameID(setupData.ItemID);
                if(item && item.ObjectPrefab && setupData.MaxQuantity > 0)
                {
                    // Unity's integer Random.Range excludes the maximum, so Min 2 and Max 5 yield
                    // 2, 3 or 4. When Min equals Max, that value is returned.
                    int count = Random.Range(setupData.MinQuantity, setupData.MaxQuantity);
                    // SetupSelectedSlot works on CurrentSelectedSlot, so this slot's buttons
                    // controller is made current only for the call and cleared right after.
                    ELVONEXMainSetupPhaseController.Get().CurrentSelectedSlot = ConnectedSetupPhaseButtonsController;
                    Debug.Log("SetupForAI ConnectedSetupPhaseButtonsController: " + ConnectedSetupPhaseButtonsController);
                    int final_quantity = ELVONEXMainSetupPhaseController.Get().SetupSelectedSlot(item.ObjectPrefab, count, true);
                    ELVONEXMainSetupPhaseController.Get().CurrentSelectedSlot = null;

                    // A negative result lets the loop try the next entry. An accepted result
                    // replaces MaxQuantity; for example, a result of 3 makes later draws for this
                    // entry fall below 3.
                    if (final_quantity >= 0)
                    {
                        Debug.Log("SetupForAI: "+ item.NameID +" "+ count +" -> " + Quantity);
                        setupData.MaxQuantity = final_quantity;
                        break;
                    }
                }
			}
		}
	}

	/// <summary>
	/// Pulls a flag from the pool, parents it at the slot's position, activates it and sends it the
	/// tile's player. It returns null when there is no pool manager or the pull yields nothing.
	/// </summary>
	public ELVONEXFlagController SpawnSquadFlag()
	{
		ELVONEXFlagController flagController = null;
		GameObject flag_obj = null;
		if(ELVONEXPoolManager.Get())
			flag_obj = ELVONEXPoolManager.Get().Pull(ELVONEXPoolManager.ObjectType.SQUAD_FLAG,ELVONEX_PLAYER.MAX);

		if(flag_obj)
		{
			flag_obj.transform.parent = transform;
			flag_obj.transform.position = gameObject.transform.position;

            base.Start();

			flag_obj.gameObject.SetActive(true);
			flagController = flag_obj.GetComponent<ELVONEXFlagController>();
            // Calling Start directly runs the flag's setup now, before SetPlayer is broadcast
            // below, instead of at Unity's next Start pass.
            flagController.Start();

            // DontRequireReceiver stops Unity from logging an error for children that have no
            // SetPlayer method.
            flag_obj.BroadcastMessage("SetPlayer",MyTile.Player,SendMessageOptions.DontRequireReceiver);
		}

        return flagController;
	}

	/// <summary>
	/// Creates the configured banner at the slot, matching the slot's scale, and sends it the
	/// tile's player. It returns null when the instantiated object is not a GameObject.
	/// </summary>
	public ELVONEXBannerController SpawnBuildingBanner()
	{
		GameObject banner_obj = Instantiate(ELVONEXMainConfig.Get().GameplaySettings.BuildingBannerPrefab, gameObject.transform.position, gameObject.transform.rotation) as GameObject;

		if(banner_obj)
		{
			banner_obj.transform.parent = transform;
			banner_obj.transform.position = gameObject.transform.position;
            banner_obj.transform.localScale = gameObject.transform.localScale;

            base.Start();

            banner_obj.gameObject.SetActive(true);

			ELVONEXBannerController bannerController = banner_obj.GetComponent<ELVONEXBannerController>();

            banner_obj.BroadcastMessage("SetPlayer", MyTile.Player, SendMessageOptions.DontRequireReceiver);

            return bannerController;
		}

        return null;
	}

	/// <summary>
	/// Spawns the slot's current prefab at the slot's position with its quantity, and passes the
	/// slot so its flag position can be reused.
	/// </summary>
	public static void SpawnObject(ELVONEXSetupSlotController setupSlot, ELVONEX_PLAYER player)
	{
		SpawnObject(setupSlot.GetAssignedPrefab(), setupSlot.transform.position, setupSlot.GetQuantity(), player, setupSlot);
	}

	/// <summary>
	/// The parent container is chosen by component: buildings go under the buildings container and
	/// squads under the squads container. Any other prefab stays at the scene root. The rotation
	/// comes from the prefab, not from the slot.
	/// </summary>
	public static void SpawnObject(GameObject assignedPrefab, Vector3 position, int quantity, ELVONEX_PLAYER player, ELVONEXSetupSlotController setupSlot = null)
	{
		GameObject new_object_container = null;

		if(assignedPrefab.GetComponent<ELVONEXBuildingController>())
		{
			new_object_container = ELVONEXWorldController.Get().BuildingsContainerObject;
		}
		else if(assignedPrefab.GetComponent<ELVONEXSquadController>())
		{
			new_object_container = ELVONEXWorldController.Get().SquadsContainerObject;
		}

		GameObject new_object = Instantiate(assignedPrefab, position, assignedPrefab.transform.rotation) as GameObject;

        ELVONEXSquadController squad = new_object.GetComponent<ELVONEXSquadController>();
		if(squad)
		{
            squad.SetPlayer(player);
			// The quantity becomes the number of persons in the squad.
			squad.IniPersonsByCount(quantity);

            // When a setup flag exists, the new squad's flag starts where the setup flag stood,
            // fully opaque, with its graphics and text refreshed at once.
            if (squad.SquadFlag && setupSlot && setupSlot.SquadFlagController)
            {
                squad.SquadFlag.transform.position = setupSlot.SquadFlagController.transform.position;

                squad.FlagLifeTime = 1.0f;
                squad.SquadFlag.SetOpacity(1.0f, true);
                squad.UpdateFlagGraphics();
                squad.UpdateFlagText(true);
            }
        }
		
		if(new_object_container)
		{
			// SetParent keeps the world position by default, so the spawn position set above is
			// preserved.
			new_object.transform.SetParent(new_object_container.transform);
		}

		Debug.Log("Spawned Setup "+ assignedPrefab.name +" on "+ position);
	}

	/// <summary>
	/// The flag symbol is changed, and its scale animation played, only when the sprite differs, so
	/// repeated calls with the same sprite do not restart the animation. The banner symbol is set
	/// every time.
	/// </summary>
	public void UpdateFlagSymbol(Sprite newSymbol)
	{
		if(SquadFlagController && SquadFlagController.SymbolObject)
		{
			SpriteRenderer sprNew = SquadFlagController.SymbolObject.GetComponent<SpriteRenderer>();
			if(sprNew)
			{
				if(sprNew.sprite != newSymbol)
				{
                    sprNew.sprite = newSymbol;
                    SquadFlagController.DoSymbolScaleAnim();
				}
			}
		}

        if (BannerController && BannerController.SymbolObject)
        {
            SpriteRenderer spr = BannerController.SymbolObject.GetComponent<SpriteRenderer>();
            spr.sprite = newSymbol;
             
        }
	}

	void OnEnable()
	{
		ELVONEXWorldController.Get().AllSetupSlots.Add(this);
	}

	void OnDisable()
	{
		// Checks that the world controller still exists before removing this slot from its list.
		if(ELVONEXWorldController.Get())
			ELVONEXWorldController.Get().AllSetupSlots.Remove(this);
	}

	void Update()
	{
		// Nothing runs outside the setup phase, when there is no main setup phase controller.
		if(!ELVONEXMainSetupPhaseController.Get()) return;

		float forced_alpha = 1.0f;
		
        isFree = Quantity <= 0;

		if(ActiveIfThisIsSetted != null && ConnectedSetupPhaseButtonsController != null)
		{
			// The button is made non-interactable while the slot it depends on is still free, and
			// then this slot is drawn at half alpha.
			bool shouldBeActive = true;
			Button button = ConnectedSetupPhaseButtonsController.GetComponent<Button>();
			if(button && ActiveIfThisIsSetted.isFree)
			{
				shouldBeActive = false;
			}

			if(AndIsObjectActiveForAbove != null && !AndIsObjectActiveForAbove.GetActive())
			{
				shouldBeActive = true;
			}

			if(button.interactable != shouldBeActive)
				button.interactable = shouldBeActive;

			if(!shouldBeActive)
				forced_alpha = 0.5f;
		}

		SpriteRenderer sprRenderer = MyspriteRenderer;

        // An empty slot gets its default sprite back, forgets its prefab, hides the flag, banner
        // and placeholder, and destroys VisualObject.
        if (isFree)
        {
            sprRenderer.sprite = DefaultSprite;
			
			AssignedPrefab = null;
			
			if(SquadFlagController && SquadFlagController.gameObject.GetActive())
			{
				SquadFlagController.gameObject.SetActive(false);
			}
			if(BannerController && BannerController.gameObject.GetActive())
			{
				BannerController.gameObject.SetActive(false);
			}
			
			if(ItemPlaceholder.gameObject.GetActive())
			{
				ItemPlaceholder.gameObject.SetActive(false);
			}
			
			if(VisualObject)
			{
				Destroy(VisualObject);
			}
		}
        else
        {
            // A filled slot shows the chosen sprite both on itself and on the placeholder.
            sprRenderer.sprite = NewSprite;
			
			
			if(!ItemPlaceholder.gameObject.GetActive())
			{
				ItemPlaceholder.gameObject.SetActive(true);
			}

			ItemPlaceholder.sprite = NewSprite;
		}
		
        if (BlinkingDelta > 1.0f)
        {
            BlinkingDelta -= 1.0f;
        }
		
		if(MyspriteRenderer && !MyspriteRenderer.enabled)
			BlinkingDelta = 0.0f;

        // A free slot gets 1 and a filled slot 0.5, multiplied by forced_alpha; for example, a
        // filled slot whose button is disabled gets 0.5 × 0.5 = 0.25.
        float alphaTemp = ((isFree) ? 1.0f : 0.5f) * forced_alpha;
        bool isAnyOtherSelected = (ELVONEXMainSetupPhaseController.Get().CurrentSelectedSlot != null && !isSelected);

        Color placeholderColor = DefaultItemPlaceholderColor;
		if (isSelected)
        {
            sprRenderer.color = new Color(SelectedColor.r, SelectedColor.g, SelectedColor.b, alphaTemp);
			placeholderColor = SelectedColor;

		}
        else if (isHover)
        {
            sprRenderer.color = new Color(HoverColor.r, HoverColor.g, HoverColor.b, alphaTemp);
			placeholderColor = HoverColor;
			
		}
        else
        {
            placeholderColor = new Color(DefaultItemPlaceholderColor.r*0.75f, DefaultItemPlaceholderColor.g*0.75f, DefaultItemPlaceholderColor.b*0.75f, DefaultItemPlaceholderColor.a);
            // When another slot is selected, an idle slot is brightened toward opaque: a filled
            // slot's alpha of 0.5 becomes 0.5 + 0.25 = 0.75. Its placeholder colour is the default
            // colour at 75% brightness.
            sprRenderer.color = new Color(DefaultColor.r, DefaultColor.g, DefaultColor.b, (isAnyOtherSelected) ? (0.5f + 0.5f*alphaTemp): alphaTemp);
		}

		if(ItemPlaceholder)
		{
			// Turns the phase into a 0–1 wave: phase 0 gives 0.5, 0.25 gives 0 (white), and 0.75
			// gives 1 (the full placeholder colour).
			float lerpvalue = Mathf.Sin((BlinkingDelta * 2.0f - 1.0f) * Mathf.PI) * 0.5f + 0.5f;
			ItemPlaceholder.color = Color.Lerp(new Color(1.0f,1.0f,1.0f, 1.0f), placeholderColor, lerpvalue);
		}

		if(VisualObject)
		{
			SpriteRenderer[] allSRS = VisualObject.GetComponentsInChildren<SpriteRenderer>();

			float lerpvalue = Mathf.Sin((BlinkingDelta * 2.0f - 1.0f) * Mathf.PI) * 0.5f + 0.5f;

			foreach(SpriteRenderer spr in allSRS)
			{
				// Sprites with "shadow" in their name keep their own colour.
				if(spr.name.ToLower().Contains("shadow"))
					continue;

				spr.color = Color.Lerp(new Color(1.0f,1.0f,1.0f, 1.0f), placeholderColor, lerpvalue);
			}
		}	
			
		// Unscaled time keeps the pulse running even when Time.timeScale is 0.
		BlinkingDelta += Time.unscaledDeltaTime*0.8f;
        
        
        // The slot sprite is visible only while its tile belongs to the player currently doing
        // setup.
        if(MyTile.Player != ELVONEXMainSetupPhaseController.Get().CurrentPlayer)
        {
            if(sprRenderer.enabled) sprRenderer.enabled = false;
        }
        else
        {
            if(!sprRenderer.enabled) sprRenderer.enabled =true;
        }
	}

	public void AssignNewPrefab(GameObject new_prefab)
	{	
		// Creates a flag for a squad prefab or a banner for a building prefab, only when the slot
		// has none yet. A prefab that is neither leaves both hidden below.
		if(!AssignedPrefab || AssignedPrefab != new_prefab)
		{
			AssignedPrefab = new_prefab;

			if(!SquadFlagController && new_prefab.GetComponent<ELVONEXSquadController>())
			{
				SquadFlagController = SpawnSquadFlag();
				SquadFlagController.ForceToBeVeryOver();

			}
			else if(!BannerController && new_prefab.GetComponent<ELVONEXBuildingController>())
			{
				BannerController = SpawnBuildingBanner();
                BannerController.ForceToBeVeryOver();
            }
		}
		
		if(AssignedPrefab)
		{
			// Both markers are hidden first, and only the one matching the prefab's kind is shown
			// again. It is moved to the default flag offset and given that prefab's symbol.
			if(SquadFlagController && SquadFlagController.gameObject.GetActive())
			{
				SquadFlagController.gameObject.SetActive(false);
			}
			if(BannerController && BannerController.gameObject.GetActive())
			{
				BannerController.gameObject.SetActive(false);
			}
			
			if(SquadFlagController && AssignedPrefab.GetComponent<ELVONEXSquadController>())
			{
				if(!SquadFlagController.gameObject.GetActive())
				{
					SquadFlagController.gameObject.SetActive(true);
				}
				
				SquadFlagController.BroadcastMessage("SetPlayer",MyTile.Player,SendMessageOptions.DontRequireReceiver);

                SquadFlagController.transform.position = transform.position + ELVONEXMainConfig.Get().GraphicsSettings.GetDefaultFlagOffset();

                UpdateFlagSymbol(AssignedPrefab.GetComponent<ELVONEXSquadController>().SquadSymbol);
			}
			else if(BannerController && AssignedPrefab.GetComponent<ELVONEXBuildingController>())
			{
				if(!BannerController.gameObject.GetActive())
				{
					BannerController.gameObject.SetActive(true);
				}
				
				BannerController.BroadcastMessage("SetPlayer",MyTile.Player,SendMessageOptions.DontRequireReceiver);

                BannerController.transform.position = transform.position + ELVONEXMainConfig.Get().GraphicsSettings.GetDefaultFlagOffset();

                UpdateFlagSymbol(AssignedPrefab.GetComponent<ELVONEXBuildingController>().Symbol);
			}

		}
	}

	public GameObject GetAssignedPrefab()
	{
		return AssignedPrefab;
	}

	public void SetName(string new_name)
	{
		SetupName.text = new_name; 
	}

	public void SetQuantity(int new_count)
	{
		// Clamps the value, so 1200 becomes 999 and -3 becomes 0. It writes the result to the
		// count text and to every text mesh on the flag. A value of 0 makes the next Update clear
		// the slot.
		Quantity = Mathf.Clamp(new_count, 0, 999);
		SetupCount.text = Quantity.ToString();

		if(SquadFlagController)
		{
			TextMesh[] allTests = SquadFlagController.GetTextMeshes();
			if(allTests != null)
			{
				foreach (TextMesh t in allTests) 
				{
						t.text = Quantity.ToString();
				}
			}
		}
	}
    
    public int GetQuantity()
	{
		return Quantity;
	}

	public void SetNewSprite(Sprite new_sprite)
	{
		// The sprite takes effect in the next Update, and only if the slot holds a quantity.
		NewSprite = new_sprite;
	}

	void OnDestroy()
	{
		// Removes the flag and banner this slot created, then leaves the tile it registered with
		// in Start.
		if(SquadFlagController)
		{
			Destroy(SquadFlagController.gameObject);
		}		
		if(BannerController)
		{
			Destroy(BannerController.gameObject);
			BannerController = null;
		}

		if(MyTile)
		{
			MyTile.OnSetupSlotExit(this);
		}
	}
}

/*
 * Defines serializable item records for inspector lists, plus the item behaviour that keeps a
 * placed item registered with the world controller's AllItems list and with the tile under it.
 * Registration happens in Awake for the first activation and in OnEnable for later ones, and
 * OnDisable undoes it. Update re-registers on the tile whenever the transform moves, eases
 * StartPos toward DestPos, counts unscaled time and refreshes optional debug text. On destruction
 * an effect may be spawned, tinted with the pair colour when a portal controller is attached.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ELVONEXItemInfoData
{
    public GameObject ItemPrefab;
    public string NameID;
    public ELVONEXMyItemState State;
    [HideInInspector]
    public bool IsItemFromSave = false;
}

[System.Serializable]
public class ELVONEXAvailableItemInfoData
{
    public GameObject ItemPrefab;
    [HideInInspector]
    public int BeginQuantity;
    /// <summary>
    /// Defaults to 99 unless set in the inspector.
    /// </summary>
    public int MaxQuantity = 99;
}

[System.Serializable]
public class ELVONEXFreeItemInfoData
{
    public GameObject ItemPrefab;
    public int QuantityToAdd;
}

public class ELVONEXItem : MonoBehaviour {

    ///////////////////////////////////////////////////////////
    // VARIABLES
    ///////////////////////////////////////////////////////////
       
    public  string NameID = string.Empty;
    public  Sprite ItemSprite;
    public Sprite ItemBigSprite;
    public int MaxQuantityToUsePerBattle = 3;

    [HideInInspector]
    public Vector3 StartPos = Vector3.zero;
    [HideInInspector]
    public Vector3 DestPos = Vector3.zero;

    private bool WasAwake = false;
    private bool CanAddOnEnable = false;
    /// <summary>
    /// Starts at a value the transform is not expected to hold, so the first Update runs the tile
    /// exit/enter refresh.
    /// </summary>
    private Vector3 LastPosition = new Vector3(-666,-666,-666);
    public  GameObject  SpawnEffectPrefab;  
    public  GameObject  DestroyEffectPrefab;
    /// <summary>
    /// Cleared on quit and level load so that teardown destroys spawn no effect.
    /// </summary>
    private bool CanSpawnDestroyEffect = true;
    private ELVONEXTileController MyTile;

    [HideInInspector]
    public float UnscaledTimeSinceSpawn = 0;

    [HideInInspector]
    public ELVONEX_PLAYER OwnerPlayer;
    public int NetID;

    private TextMesh DebugTextMesh;
    private TextMesh DebugTextMeshShadow;

    [HideInInspector]
    public ELVONEXBoozeItemController HelperBooze;
    [HideInInspector]
    public ELVONEXLandmineItemController HelperLandmine;
    [HideInInspector]
    public ELVONEXDummyItemController HelperDummy;
    [HideInInspector]
    public ELVONEXSmokescreenItemController HelperSmokescreen;
    [HideInInspector]
    public ELVONEXPortalItemController HelperPortal;
    [HideInInspector]
    public ELVONEXTentItemController HelperTent;

    [HideInInspector]
    public CYEAIItemHelper AIHelper;
    [HideInInspector]
    public System.Type MyItemType;

    ///////////////////////////////////////////////////////////
    // UNITY
    ///////////////////////////////////////////////////////////

    void Awake()
    {
        // Both positions start snapped to the tile grid, so no easing happens until DestPos is
        // changed.
        StartPos = DestPos = ELVONEXWorldController.Get().SnapToEveryTile(gameObject.transform.position);
         
        if (!WasAwake && !CanAddOnEnable)
        {
            ELVONEXWorldController.Get().AllItems.Add(this);
            OnTileEnter();
        }

        WasAwake = true;

        if(ELVONEXMainConfig.Get().DebugSettings.ShowItemDebugText && ELVONEXNetArmyController.Get())
        {
            GameObject textGo = new GameObject("DebugText");
            textGo.transform.parent = transform;
            textGo.transform.localPosition = new Vector3(-0.5f, -0.15f, 0);
            textGo.transform.localScale = Vector3.one*0.1f;
            DebugTextMesh = textGo.AddComponent<TextMesh>();
            DebugTextMesh.fontStyle = FontStyle.Bold;
            DebugTextMesh.text = "DebugText";

            // Instantiate copies the TextMesh set up above but not the parent, so the clone is
            // re-parented and given the same scale.
            GameObject textShadowGo = Instantiate(textGo);
            textShadowGo.transform.parent = transform;
            // The small down-right offset and sortingOrder -1 make the black copy read as a drop
            // shadow behind the text.
            textShadowGo.transform.localPosition = textGo.transform.localPosition+new Vector3(0.015f,-0.015f,0);
            textShadowGo.transform.localScale = textGo.transform.localScale;

            DebugTextMeshShadow = textShadowGo.GetComponent<TextMesh>();
            DebugTextMeshShadow.color = Color.black;
            MeshRenderer shadowRenderer = DebugTextMeshShadow.GetComponent<MeshRenderer>();
            shadowRenderer.sortingOrder = -1;
        }

        // Each assignment is tested as a condition, and later matches overwrite MyItemType; with
        // several controllers on one object, the last match in the order Booze, Landmine, Dummy,
        // Smokescreen, Portal, Tent decides the type.
        if(HelperBooze = GetComponent<ELVONEXBoozeItemController>())
        {
            MyItemType = typeof(ELVONEXBoozeItemController);
        }
        if(HelperLandmine = GetComponent<ELVONEXLandmineItemController>())
        {
            MyItemType = typeof(ELVONEXLandmineItemController);
        }
        if(HelperDummy = GetComponent<ELVONEXDummyItemController>())
        {
            MyItemType = typeof(ELVONEXDummyItemController);
        }
        if(HelperSmokescreen = GetComponent<ELVONEXSmokescreenItemController>())
        {
            MyItemType = typeof(ELVONEXSmokescreenItemController);
        }
        if(HelperPortal = GetComponent<ELVONEXPortalItemController>())
        {
            MyItemType = typeof(ELVONEXPortalItemController);
        }
        if(HelperTent = GetComponent<ELVONEXTentItemController>())
        {
            MyItemType = typeof(ELVONEXTentItemController);
        }
        
        AIHelper = GetComponent<CYEAIItemHelper>();
    }
    void OnEnable()
    {
        // Only true after the first OnEnable, which keeps the first activation from adding the
        // item a second time after Awake.
        if (CanAddOnEnable)
        {
            ELVONEXWorldController.Get().AllItems.Add(this);
            OnTileEnter();
        }
        CanAddOnEnable = true;

        if (SpawnEffectPrefab)
        {
            GameObject spawnEffect = Instantiate(SpawnEffectPrefab, transform.position, Quaternion.identity) as GameObject;
        }
    }
    void OnDisable()
    {
        // Skipped when no world controller is returned, so the list and tile are left alone in
        // that case.
        if (ELVONEXWorldController.Get())
        {
            ELVONEXWorldController.Get().AllItems.Remove(this);
            OnTileExit();
        }
    }
    void OnTileEnter()
    {
        MyTile = ELVONEXWorldController.Get().GetTileControllerAt(transform.position);
        if (MyTile)
        {
            MyTile.OnItemEnter(this);
        }
        else
        {
            // MyTile is left null here, so the next OnTileExit does nothing.
            Debug.LogError("No tile under item ! " + transform.position);
        }
    }
    void OnTileExit()
    {
        if(MyTile)
        {
            MyTile.OnItemExit(this);
        }
    }
    void OnApplicationQuit()
    {
        CanSpawnDestroyEffect = false;
    }
    void OnLevelWasLoaded(int level)
    {
        CanSpawnDestroyEffect = false;
    }
    void OnDestroy()
    {
        // An effect needs all of these: the item has woken, no quit or level load has happened, a
        // world controller exists with TimeSinceAwake above 3, and a prefab is set.
        if (WasAwake &&  CanSpawnDestroyEffect && 
            ELVONEXWorldController.Get() && ELVONEXWorldController.Get().TimeSinceAwake > 3 &&
            DestroyEffectPrefab)
        {
            GameObject destroyEffect = Instantiate(DestroyEffectPrefab, transform.position, Quaternion.identity) as GameObject;
            // Parenting to the world controller keeps the effect alive after this object is gone.
            destroyEffect.transform.parent = ELVONEXWorldController.Get().transform;

            //Optional Generic Mutiple Color 
            if(HelperPortal)
            {
                Transform visualParts = transform.FindChild("VisualParts");
                if(visualParts != null)
                    destroyEffect.transform.position = visualParts.position;
                
                if(HelperPortal.CurrentPairColorID >=0 && HelperPortal.CurrentPairColorID < HelperPortal.PairColors.Count)
                {
                    SpriteRenderer effectRenderer = destroyEffect.GetComponent<SpriteRenderer>();
                    if(effectRenderer)
                    {
                        // Moves the colour 95% of the way to the pair's light colour, and the next
                        // line scales alpha by 0.95, so an alpha of 1 becomes 0.95.
                        Color color = Color.Lerp(effectRenderer.color,HelperPortal.PairColors[HelperPortal.CurrentPairColorID].LightColor,0.95f);
                        color.a = effectRenderer.color.a*0.95f;
                        effectRenderer.color = color;
                    }
                    
                }

            }
        }
    }

    void Update()
    {
        // Unity compares vectors approximately, so only a real move triggers the tile refresh:
        // leave the old tile, find the new one and store the position.
        if (LastPosition != transform.position)
        {
            OnTileExit();
            OnTileEnter();
            LastPosition = transform.position;
        }

        if(StartPos != DestPos)
        {
            // Closes a fixed share of the remaining gap each frame; at 60 frames per second t is
            // about 0.083, so roughly 8% per frame, and approximate equality ends the loop once
            // the positions are close.
            StartPos = Vector3.Lerp(StartPos, DestPos, Time.deltaTime*5);
        }

        // Unscaled so the count keeps rising while Time.timeScale is 0.
        UnscaledTimeSinceSpawn += Time.unscaledDeltaTime;

        if(DebugTextMesh)
        {
            string DebugText = string.Empty;
            // Shows "I: <NetID>" and adds a second line "S: <squad NetID>" for a dummy item that
            // has a squad.
            DebugText+="I: " + NetID;

            ELVONEXDummyItemController ItemDummy = GetComponent<ELVONEXDummyItemController>();
            if(ItemDummy && ItemDummy.MySquad)
            {
                DebugText+="\nS: " + ItemDummy.MySquad.NetID;
            }

            DebugTextMesh.text = DebugText;
            DebugTextMeshShadow.text = DebugText;
        }

    }
}

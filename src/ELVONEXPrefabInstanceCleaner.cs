/*
 * Holds inspector settings for comparing an instance with its Prefab: switches for checking and
 * clearing, and Difference entries that each pair an instance RectTransform with its prefab
 * counterpart and a path.
 */
using UnityEngine;
using System.Collections.Generic ;

public class ELVONEXPrefabInstanceCleaner : MonoBehaviour {

    [System.Serializable]
    public class Difference
    {
        public RectTransform InstanceElement = null ;
        [HideInInspector]
        public RectTransform PrefabElement = null ;
        public string PathToElement = string.Empty ;
    }
    
    public bool Check = true ;
	public bool DoClear = false ;
	public bool DoClearAndRemoveThis = false; 
	public bool RemoveThis = false; 
	public GameObject Prefab = null ;

    public List<Difference> ModifiedElements = new List<Difference>() ;
    

    public void CheckInstance()
    {

    }

    public void ClearInstance()
    {

        
    }
}

/*
 * On Awake, moves a set of game objects under a target parent, then optionally destroys its own
 * game object. The parent is either assigned directly or found from TargetParentPath, where each
 * slash-separated segment names an object to find by name, optionally followed by (!Comp1,Comp2)
 * listing components it must have. With AllMyChildren, the direct children of this object are
 * added to the list before moving.
 */
using UnityEngine;
using System.Collections.Generic;

public class ELVONEXChangeObjectsParent : MonoBehaviour
{
    public bool KillMeOnSuccess = false;

    public GameObject TargetParentObject;
    public bool AllMyChildren = true;
    [Header("TargetParentPath Syntax: ObjectName(!ComponentName,..)/..")]
    public string TargetParentPath = string.Empty;
    public List<GameObject> ObjectsToMoveList = new List<GameObject>();


	void Awake () 
	{
        // The path is only parsed when no parent was assigned; an assigned parent wins.
        if ((TargetParentObject == null) && (TargetParentPath.Length > 0))
        {
            string[] parentsStr = TargetParentPath.Split('/');
            GameObject finalParent = null;

            // Each segment is looked up globally with GameObject.Find, not under the previous one,
            // so the last non-empty segment decides the parent; earlier ones only have to exist
            // and carry their components.
            foreach (string parentStr in parentsStr)
            {
                if (parentStr.Length < 0)
                {
                    Debug.LogError("parentStr.Length < 0");
                    return;
                }

                /// Check For Syntax:
                string realParentNameStr = parentStr;
                List<string> requiredComponentNames = new List<string>();
                if (parentStr.Contains("(!"))
                {
                    // Example: "Canvas(!Image, Mask)" becomes "Canvas§Image, Mask,", giving the
                    // name Canvas and, after trimming spaces, the components Image and Mask.
                    string tempParentStr = realParentNameStr.Replace("(!", "§");
                    tempParentStr = tempParentStr.Replace(")", ",");
                    string[] splitTempParentStr = tempParentStr.Split('§');

                    realParentNameStr = splitTempParentStr[0];
                    if (splitTempParentStr.Length > 1)
                    {
                        for (int i = 1; i < splitTempParentStr.Length; ++i)
                        {
                            string[] reqCompStrTemp = splitTempParentStr[i].Split(',');
                            foreach (string reqCompStr in reqCompStrTemp)
                            {
                                if (reqCompStr.Length > 0)
                                {
                                    string reatReqCompNameStr = (reqCompStr.TrimStart(' ')).TrimEnd(' ');
                                    if (reatReqCompNameStr.Length > 0)
                                        requiredComponentNames.Add(reatReqCompNameStr);
                                }
                            }
                        }
                    }
                }

                /// Searching:
                if (realParentNameStr.Length > 0)
                {
                    // Any missing object or component logs an error and ends Awake, so nothing is
                    // moved and this object is not destroyed.
                    finalParent = GameObject.Find(realParentNameStr);
                    if (finalParent == null)
                    {
                        Debug.LogError("!newParent: " + realParentNameStr);
                        return;
                    }
                    /// Check For Components.
                    if (requiredComponentNames.Count > 0)
                    {
                        foreach (string reqComp in requiredComponentNames)
                        {
                            if (finalParent.GetComponent(reqComp) == null)
                            {
                                Debug.LogError("No requiredComponentName: " + reqComp);
                                return;
                            }
                        }
                    }
                }
            }

            if (finalParent != null)
            {
                TargetParentObject = finalParent;
            }
        }
        
        if (TargetParentObject == null)
        {
            Debug.LogError("No TargetParentObject!");
            return;
        }

        if (AllMyChildren)
        {
            // The search includes inactive objects, but only transforms whose parent is this one
            // are kept, that is direct children; objects already in the list are not added twice.
            Transform[] tempObjs = GetComponentsInChildren<Transform>(true);
            foreach (Transform tempO in tempObjs)
            {
                if (tempO.parent == transform)
                {
                    if (!ObjectsToMoveList.Contains(tempO.gameObject))
                        ObjectsToMoveList.Add(tempO.gameObject);
                }
            }
        }

        foreach (GameObject tempGO in ObjectsToMoveList)
        {
            if (tempGO)
            {
                // SetParent with false keeps local position, rotation and scale, so the object is
                // placed in the new parent's space; null entries and objects already under the
                // target are skipped.
                if (tempGO.transform.parent != TargetParentObject.transform)
                {
                    tempGO.transform.SetParent(TargetParentObject.transform, false);
                }
            }
        }

        // Destroys this game object after the moves; children that were moved out survive it.
        if (KillMeOnSuccess)
        {
            Destroy(this.gameObject);
        }
	}
}

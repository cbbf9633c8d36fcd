/*
 * Holds the list of discovered hints and merges another list into it by identifier, so two saved
 * copies of the almanach can be combined.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class ELVONEXAlmanachState 
{
    public List<ELVONEXAlmanachHintState> DiscoveredHints = new List<ELVONEXAlmanachHintState>();

	public ELVONEXAlmanachState()
	{
	
	}
    /// <summary>
    /// Always returns true, and a null input list changes nothing. Matching is by NameID with a
    /// linear scan, so one merge costs incoming hints times DiscoveredHints comparisons.
    /// </summary>
    public bool Merge(List<ELVONEXAlmanachHintState> hints)
    {
        bool isValid = true;
        if (hints != null)
        {
            foreach (ELVONEXAlmanachHintState otherHint in hints)
            {
                bool found = false;
                if (DiscoveredHints == null)
                    DiscoveredHints = new List<ELVONEXAlmanachHintState>();
                foreach (ELVONEXAlmanachHintState myHint in DiscoveredHints)
                {
                    if (otherHint.NameID == myHint.NameID)
                    {
                        // A hint stays fresh only if both copies call it fresh; e.g. true and
                        // false gives false.
                        myHint.IsFresh = myHint.IsFresh && otherHint.IsFresh;
                        found = true; 
                        break;
                    }
                }
                if (found == false)
                {
                    // Unmatched hints are copied into a new object, not shared with the incoming
                    // list.
                    ELVONEXAlmanachHintState newState = new ELVONEXAlmanachHintState();
                    newState.IsFresh = otherHint.IsFresh;
                    newState.NameID = otherHint.NameID;
                    DiscoveredHints.Add(newState);
                }
            }
        }
        return isValid;
    }
}

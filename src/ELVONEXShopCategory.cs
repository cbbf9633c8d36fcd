/*
 * Holds a shop category's ID, text and icons. Start replaces Name and Description with localised
 * text built from '+'-separated keys; because the fields are overwritten, a second Start would
 * look up text that is already translated.
 */
using UnityEngine;
using I2.Loc;

public class ELVONEXShopCategory : MonoBehaviour
{
    public string NameID;
    public string Name;
    public string Description;

	public Sprite IconSmall;
	public Sprite IconBig;
	public Sprite ChoiceBoxCategoryButtonIcon;
	
	[HideInInspector]
	public bool IsSomeFreshDelivery;

	public void Start()
	{
		Name = GetCompiledName();
		Description = GetCompiledDescription();

	}

	public virtual string GetCompiledName()
	{
		return GetCompiledString(Name);
	}

	public virtual string GetCompiledDescription()
	{
		return GetCompiledString(Description);
	}

	/// <summary>
	/// Each '+'-separated part is looked up through I2 Localization, and the raw part is kept
	/// whenever the lookup gives an empty string. For example, "KeyA+ / +KeyB" becomes the
	/// translations of KeyA and KeyB joined by " / " when " / " itself has no entry. Null or empty
	/// input gives an empty string.
	/// </summary>
	public virtual string GetCompiledString(string source_string)
	{
		if(source_string == null || source_string == string.Empty)
			return string.Empty;

        string result = string.Empty;
		string[] splittedByPlus = source_string.Split(new char[] {'+'});
		foreach(string st in splittedByPlus)
		{
			string localisedString = st;
			localisedString = ScriptLocalization.Get(localisedString, false);

            if (localisedString != string.Empty)
            {
                result += localisedString;
            }
            else
            {
                result += st;
            }
		}

		return result;
	}
}

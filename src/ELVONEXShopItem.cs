/*
 * Holds a shop entry's display and pricing data, and on Start replaces Name and Description with
 * text assembled from '+'-separated localization keys.
 */
using System.Collections.Generic;
using UnityEngine;

public class ELVONEXShopItem : MonoBehaviour
{
	[HideInInspector]public ELVONEXShopItemState ShopItemState;
	public string NameID;
	public GameObject ObjectPrefab;
	public string Name;
	public string Description;

	public int Price;
	public List<int> PricesPerQuantity = new List<int>();

	public Sprite IconSmall;
	public Sprite IconBig;
	public Sprite IconBigGeneria;
	public Vector2 ShopIconOffset;

	public void Start()
	{
		// Start overwrites the serialized key strings with their compiled text.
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

	public virtual string GetCompiledString(string source_string)
	{
		if (source_string == null || source_string == string.Empty)
		{
			return string.Empty;
		}

		string _compiled_string = string.Empty;
		
		// Splitting on '+' means "Rare+Sword" yields two pieces, each looked up separately and
		// then joined with no separator.
		var _string_pieces = source_string.Split(new char[]{'+'});
		foreach (var _string_piece in _string_pieces)
		{
			string _localized_string = _string_piece;
			_localized_string = I2.Loc.ScriptLocalization.Get(_localized_string, false);
			// When the lookup returns an empty string, the raw piece is appended instead.
			if (_localized_string != string.Empty)
			{
				_compiled_string += _localized_string;
			}
			else
			{
				_compiled_string += _string_piece;
			}
		}

		return _compiled_string;
	}
}

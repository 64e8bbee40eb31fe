/*
 * Holds one restorable product entry (carrier, image, link, display name and SKU) and builds it
 * from a string-keyed dictionary, one key per field.
 */
using System;
using System.Text;
using System.Collections.Generic;
using UnityEngine;

public class RestoreItem 
{
	public Int32 _carrierId;
	public String _imageUrl;
	public String _linkUrl;
	public String _linkText;
	public String _name;
	public String _sku;

	public RestoreItem () 		{	}

	public int CarrierId { get { return _carrierId; } set { _carrierId = value; } }
	public string ImageUrl { get { return _imageUrl; } set { _imageUrl = value; } }
	public string LinkUrl { get { return _linkUrl; } set { _linkUrl = value; } }
	public string LinkText { get { return _linkText; } set { _linkText = value; } }
	public string Name { get { return _name; } set { _name = value; } }
	public string Sku { get { return _sku; } set { _sku = value; } }

    public static RestoreItem FromDictionary(Dictionary<string, object> source) 
    {
    	RestoreItem item = new RestoreItem ();
		// The carrier id is read as a long and narrowed with a cast to Int32, so a value outside
		// the int range does not keep its number.
		item.CarrierId = (Int32) DictionaryUtils.GetLong (source, "carrier_id");
		item.ImageUrl = DictionaryUtils.GetString(source, "image_url");
		item.LinkUrl = DictionaryUtils.GetString(source, "link_url");
		item.LinkText = DictionaryUtils.GetString(source, "link_text");
		item.Name = DictionaryUtils.GetString(source, "name");
		item.Sku = DictionaryUtils.GetString(source, "sku");

        return item;
    }
}

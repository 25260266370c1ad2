/*
 * Describes one catalog item and converts it to and from JSON with SimpleJSON. ToJSON writes every
 * field and turns the booleans and the price into strings, which FromJSONNode reads back with
 * AsBool and AsFloat. ToString returns the JSON form, and FromJSON returns null when parsing
 * yields no node. GetLocalizedPrice asks the Economy catalog for the store-locale price of sku and
 * otherwise falls back to the local price.
 */
using UnityEngine;


public class ItemData {
	public string id;
	public string name;
	public string description;
	public bool notGacha;
	public bool notSelectable;
	public bool notGrayscale;
	public string pillar;
	public string skinPrefab;
	public string prefab;
	public string tileset;
	public float price;
	public string sku;
	public bool disabled;
	public bool owned;

    public static string ToJSON(ItemData item) {

        //{'id':'000','sku':'123','name':'PowerUp'}
        SimpleJSON.JSONClass obj = new SimpleJSON.JSONClass();
        obj["id"] = item.id;
        obj["name"] = item.name;
        obj["description"] = item.description;
        // Booleans go out as text, which FromJSONNode turns back into bools with AsBool.
        obj["notGacha"] = item.notGacha.ToString();
        obj["notSelectable"] = item.notSelectable.ToString();
        obj["notGrayscale"] = item.notGrayscale.ToString();
        obj["pillar"] = item.pillar;
        obj["skinPrefab"] = item.skinPrefab;
        obj["prefab"] = item.prefab;
        obj["tileset"] = item.tileset;
        obj["price"] = item.price.ToString();
        obj["sku"] = item.sku;
        obj["disabled"] = item.disabled.ToString();
        obj["owned"] = item.owned.ToString();

        string data = obj.ToString();

        return data;
    }

	public static ItemData FromJSONNode(SimpleJSON.JSONNode node){

		return new ItemData(){
			id = node["id"],
			name = node["name"],
			description = node["description"],
			notGacha = node["notGacha"].AsBool,
			notSelectable = node["notSelectable"].AsBool,
			notGrayscale = node["notGrayscale"].AsBool,
			pillar = node["pillar"],
			skinPrefab = node["skinPrefab"],
			prefab = node["prefab"],
			tileset = node["tileset"],
			price = node["price"].AsFloat,
			sku = node["sku"],
			disabled = node["disabled"].AsBool,
			owned = node["owned"].AsBool
		};

	}

	public string GetLocalizedPrice() {

		// The catalog is consulted only once OurMECO reports it is synchronized and the item has a
		// sku.
		if(OurMECO.isSynchronized && sku != null){
			Economy.Item mecoItem = Economy.EconomyManager.GetInstance().GetCatalog().ItemByCode(this.sku);
			if(mecoItem != null && mecoItem.LocalizedPrice != null){
				Debug.Log ("GetLocalizedPrice returning GetPriceInStoreLocale: "+Economy.EconomyManager.GetInstance().GetPriceInStoreLocale(mecoItem.LocalizedPrice) + " for SKU: "+this.sku);
				return Economy.EconomyManager.GetInstance().GetPriceInStoreLocale(mecoItem.LocalizedPrice);
			}
		}
		Debug.LogWarning("GetLocalizedPrice falling through to client default for SKU: "+this.sku);
		// With a price of 2.5 this returns "$2.5", with no currency or decimal formatting.
		return "$"+this.price;
    }

	public static ItemData FromJSON(string data) {
		SimpleJSON.JSONNode node = SimpleJSON.JSON.Parse(data);
		if(node != null) {
			return FromJSONNode(node);
		}
		return null;
    }

	public override string ToString () {
		return ItemData.ToJSON(this);
	}
}

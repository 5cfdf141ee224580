/*
 * Shows a localized in-app price once, during Awake. It looks up inapp_key in
 * XMLParser.InappPrices and writes the price into a text component; if the key, the dictionary or
 * the price is missing or empty, the text stays unchanged.
 */
using UnityEngine;

public class inappPriceLocalization : MonoBehaviour 
{
	
	public string inapp_key = string.Empty;
	
	string inapp_price = string.Empty;
	
	// Use this for initialization
	void Awake () 
	{
	
		if(inapp_key != string.Empty)
		{
			if((XMLParser.InappPrices!=null)&&(XMLParser.InappPrices.Count>0))
			{
				if((XMLParser.InappPrices.ContainsKey(inapp_key))
				  &&(XMLParser.InappPrices[inapp_key]!=null)&&(XMLParser.InappPrices[inapp_key]!=string.Empty))
				{
					inapp_price = XMLParser.InappPrices[inapp_key];
					// A TextMesh takes priority. The EasyFontTextMesh is only written when no
					// TextMesh is attached.
					if(this.GetComponent<TextMesh>()!=null)
					{
						this.GetComponent<TextMesh>().text = inapp_price;
					}
					else if(this.GetComponent<EasyFontTextMesh>()!=null)
					{
						this.GetComponent<EasyFontTextMesh>().Text = inapp_price;
					}
				}
			}	
		} 
	}
}

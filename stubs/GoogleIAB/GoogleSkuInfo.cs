// Stands in for the Google Play in-app billing plugin's product record (GoogleSkuInfo).
public class GoogleSkuInfo
{
	public string productId;
	public string price;
}

// Stands in for the Google Play in-app billing plugin's purchase record (GooglePurchase).
public class GooglePurchase
{
	public string productId;
}

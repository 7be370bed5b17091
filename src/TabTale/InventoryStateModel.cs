namespace TabTale
{
	/// <summary>
	/// What the player owns, as the billing service reports it.
	/// </summary>
	public class InventoryStateModel
	{
		public bool HasItem(string itemId)
		{
			return Unibiller.GetPurchaseCount(itemId) > 0;
		}
	}
}

namespace Lorvolin
{
	/// <summary>
	/// 必要なアイテムと個数
	/// </summary>
	public class RequiredItemData
	{
		public ItemData ItemData { get; set; }
		public int RequiredQuantity { get; set; }

		/// <summary> 必要な個数を所持しているか </summary>
		public bool HasRequiredQuantity => ItemData.OwnData.Quantity >= RequiredQuantity;
	}
}

/*
 * Pairs an item with a gained count, as listed in expedition results.
 */
namespace Lorvolin
{
	/// <summary>
	/// 手に入れたアイテムと個数
	/// </summary>
	public class GottenItemData
	{
		public ItemData ItemData { get; set; }
		public int Quantity { get; set; }
	}
}

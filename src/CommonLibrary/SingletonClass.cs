/*
 * Lazy singleton base: the first read of Instance creates T with its parameterless constructor,
 * and every later read returns that object.
 */
namespace CommonLibrary
{
	/// <summary>
	/// 初めて使われたときに作られる一つだけのインスタンスを持つクラスの基底クラス
	/// </summary>
	public class SingletonClass<T> where T : class, new()
	{
		private static T instance;

		/// <summary>
		/// インスタンス
		/// </summary>
		public static T Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new T();
				}
				return instance;
			}
		}
	}
}

/*
 * Singleton holding one callback, which ItemListManager sets to rebuild its list.
 */
using System;
using UnityEngine;
using UniRx;
using CommonLibrary;
using Lorvolin.Master;

namespace Lorvolin
{
	public class ItemMenuModel : SingletonMonoBehaviour<ItemMenuModel>
	{
		public Action OnShopOrExchangeClosed = null;
    }
}

/*
 * Menu manager with an empty Start, so it adds no behavior of its own beyond MenuManagerBase.
 */
using UnityEngine;
using CommonLibrary;
using UniRx;
using UnityEngine.SceneManagement;
using Lorvolin.Master;
using Unity.Linq;
using UnityEngine.UI;
using DG.Tweening;

namespace Lorvolin
{
	public class ItemInfoManager : MenuManagerBase
	{
		#region public methods

		#endregion //public methods



		#region private methods

		private void Start()
		{
		}

		#endregion //private methods
	}
}

// Stand-in for UniRx (uGUI observables: Button, Toggle, Slider): a small working replacement.
using System;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UniRx
{
	/// <summary>
	/// uGUI events as observables; each subscription adds a listener and Dispose removes it.
	/// </summary>
	public static class UnityUIComponentExtensions
	{
		/// <summary>
		/// The button's onClick.
		/// </summary>
		public static IObservable<Unit> OnClickAsObservable(this Button button)
		{
			return new AnonymousObservable<Unit>(o =>
			{
				UnityAction handler = () => o.OnNext(Unit.Default);
				button.onClick.AddListener(handler);
				return Disposable.Create(() => button.onClick.RemoveListener(handler));
			});
		}

		/// <summary>
		/// The toggle's isOn now, then its onValueChanged.
		/// </summary>
		public static IObservable<bool> OnValueChangedAsObservable(this Toggle toggle)
		{
			return new AnonymousObservable<bool>(o =>
			{
				o.OnNext(toggle.isOn);
				UnityAction<bool> handler = o.OnNext;
				toggle.onValueChanged.AddListener(handler);
				return Disposable.Create(() => toggle.onValueChanged.RemoveListener(handler));
			});
		}

		/// <summary>
		/// The slider's value now, then its onValueChanged.
		/// </summary>
		public static IObservable<float> OnValueChangedAsObservable(this Slider slider)
		{
			return new AnonymousObservable<float>(o =>
			{
				o.OnNext(slider.value);
				UnityAction<float> handler = o.OnNext;
				slider.onValueChanged.AddListener(handler);
				return Disposable.Create(() => slider.onValueChanged.RemoveListener(handler));
			});
		}
	}
}

/*
 * Puts a string into the Text on the same GameObject, adding a Text first if none is there.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 日本語の文章を表示するテキスト部品。同じGameObjectのTextに文字列を入れる
/// </summary>
[RequireComponent(typeof(Text))]
public class HyphenationJpn : MonoBehaviour
{
	/// <summary>
	/// 表示する文字列をセットする
	/// </summary>
	public void SetText(string str)
	{
		var text = GetComponent<Text>();
		if (text == null)
		{
			text = gameObject.AddComponent<Text>();
		}
		text.text = str;
	}
}

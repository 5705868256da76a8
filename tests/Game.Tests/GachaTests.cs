using System.Linq;
using CommonLibrary;
using Host;
using Lorvolin;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
	public class GachaTests : GameTestBase
	{
		readonly ITestOutputHelper output;
		public GachaTests(ITestOutputHelper o) { output = o; }

		void OpenGacha()
		{
			GameHost.Start();
			RunUntil(() => ActiveScene() == "Title");
			GameManager.Instance.PlayerInfo.IsTutorialEnd = true;
			Run(0.5f);
			Click("proceedButton");
			RunUntil(() => Show().Contains("charaUIController1/nameText"));
			Click("BattleUIManager/gachaButton");
			RunUntil(() => Show().Contains("GachaManager/gachaButton"));
			Run(0.5f);
		}

		[Fact]
		public void Explore()
		{
			OpenGacha();
			GameManager.Instance.PlayerInfo.IncreaseCrystal(100);
			Click("GachaManager/gachaButton");
			Run(0.1f);
			Click("yesButton");
			Run(3f);
			Click("GachaManager/gachaButton");
			Run(0.1f);
			Click("yesButton");
			Run(3f);
			output.WriteLine(Show());
			Click("GachaManager/selectGachaButton");
			Run(0.5f);
			output.WriteLine(Show());
			Click("closeButton");
			Run(1.5f);
			GameManager.Instance.AddItemOwnData(8, 1);
			Click("GachaManager/selectGachaButton");
			Run(0.5f);
			output.WriteLine(Show());
			var icon = GameObject.FindObjectsOfType<CharacterIconController>().First();
			output.WriteLine(GameHost.PathOf(icon.gameObject));
			Click(GameHost.PathOf(icon.gameObject)+"/button");
			Run(0.6f);
			output.WriteLine(Show());
			Click("okButton");
			Run(3f);
			output.WriteLine(Show());
			Click("GachaManager/gettableCharaListButton");
			Run(1f);
			output.WriteLine(Show());
			output.WriteLine(string.Join("\n", Debug.Errors));
		}
	}
}

using System.IO;
using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
	public MenuTests() : base(true) { }

	[Fact]
	public void StartOpensCreatePanelShowsVersionAndAppliesRemoteSettings()
	{
		StartMenu();
		WaitFor(() => ServerData.Instance.m_serverDataRetrieved);
		string screen = Show();
		Assert.Contains("V" + ConstantObj.Instance.m_currentContentVersion, screen);
		Assert.Equal(3, PurchaseController.Instance.m_freeTrialUseObjectsAmount);
	}
}

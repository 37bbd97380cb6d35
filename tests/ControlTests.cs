/*
 * Drives the keyboard through Host command lines and checks what is shown and which scene is
 * active: Space and O open the panels, Escape hides both and then brings them back, Control with
 * the arrows switches scenes and Control with Q quits.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class ControlTests : Station
{
    [Fact]
    public void SpaceOAndEscapeOpenAndCloseThePanels()
    {
        Start();
        // Typing precedes Space showing LPanel, so Hour must not hold the 1.
        Run("wait 0.5", "type LPanel/Hour 1", "press Space", "wait 0.1");
        Assert.StartsWith("LPanel", Show("LPanel"));
        Assert.Equal("Not shown: RPanel\n", Show("RPanel"));
        Assert.NotEqual("1", Field("Hour"));

        Run("press O", "wait 0.1");
        Assert.StartsWith("RPanel", Show("RPanel"));
        Run("press Escape", "wait 0.1");
        Assert.Equal("Not shown: LPanel\nNot shown: RPanel\n", Show("LPanel") + Show("RPanel"));
        Run("press Escape", "wait 0.1");
        Assert.StartsWith("LPanelRPanel", Show("LPanel").Split('\n')[0] + Show("RPanel"));
    }

    [Fact]
    public void CtrlArrowsSwitchScenesAndCtrlQQuits()
    {
        Start();
        Run("wait 0.5", "down LeftControl", "press RightArrow", "up LeftControl", "wait 0.5");
        Assert.Equal("Inventory", SceneManager.GetActiveScene().name);
        // Find searches only loaded scenes and kept objects, so a missing TV means SampleScene was
        // unloaded.
        Assert.Null(Host.Find("TV"));
        Assert.NotNull(Host.Find("Library"));

        Run("down LeftControl", "press LeftArrow", "up LeftControl", "wait 0.5");
        Assert.Equal("SampleScene", SceneManager.GetActiveScene().name);
        Assert.NotNull(Host.Find("TV"));
        Assert.Null(Host.Find("Library"));

        Run("down LeftControl", "press Q", "up LeftControl", "wait 5");
        Assert.True(Engine.Quitting);
    }
}

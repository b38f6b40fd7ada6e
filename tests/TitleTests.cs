using UnityEngine;
using Xunit;

public class TitleTests : GameTest
{
    static GameObject Camera { get { return GameObject.FindWithTag("MainCamera"); } }

    [Fact]
    public void ConfirmingTheFirstStageClosesTheCutoutAndLoadsOpenning()
    {
        Load("Title", TitleScene.Build);
        var cutout = GameObject.Find("Cutout").GetComponent<FadeImage>();
        Engine.Frames(40);
        Assert.Equal(0, cutout.Range);

        Tap("Jump");
        Engine.Frames(60);
        Assert.Equal(8, Camera.transform.position.x, 3);

        Tap("Jump");
        Engine.Frames(60);
        Assert.Equal(1, cutout.Range);
        Assert.Equal("Openning", Scene);
        Assert.Equal(1, Heard("stageselect"));
    }
}

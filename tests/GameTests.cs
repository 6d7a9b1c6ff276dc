/*
 * Drives the Game scene through the Play helpers: each test sets StageNum in PlayerPrefs, starts
 * the scene, scripts input as Run commands ("mouse", "click", "rclick", "wheel", "key", "button",
 * "wait" frames) and then asserts on panel scales, count labels, named blocks, the camera and
 * PlayerPrefs. Building steps need the scene to be past its opening camera flight, so
 * EnterBuildRoom must come before Place or LaunchJetCraft. LaunchJetCraft and PlaceCraft split
 * launching from placing so a test can look at the state in between.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The Game scene as the start program builds it: entering a stage, building, flying and the
/// panels.
/// </summary>
public class GameTests : Play
{
    /// <summary>
    /// Waiting for the guide block is not enough by itself: the first test finds the camera at (0,
    /// 0, -50) with a field of view of 12 only after 150 more frames, so building starts from that
    /// settled view.
    /// </summary>
    static void EnterBuildRoom(int stage)
    {
        PlayerPrefs.SetInt("StageNum", stage);
        Host.Start("Game");
        WaitFor(() => Obj("GuideBlockHolder").activeSelf);
        Run("wait 150");
    }

    /// <summary>
    /// The type index matches the labels the tests check: 0 lowers BodyCount, 1 lowers JetCount and
    /// 2 lowers FloatCount. Eight frames let the placed block appear before the next assert.
    /// </summary>
    static void Place(int type, int x, int y)
    {
        Run("button ChangeBlockType " + type, "mouse " + x + " " + y, "click", "wait 8");
    }

    /// <summary>
    /// Only x is read; in these tests a shown panel reads 1 and a hidden one reads 0.
    /// </summary>
    static float Scale(string name) { return Obj(name).transform.localScale.x; }

    static Constitution Grid => Find<Constitution>();

    /// <summary>
    /// The core with a jet under it, turned up by the wheel, launched and placed on the start point.
    /// </summary>
    static void LaunchJetCraft(bool closeHint = true)
    {
        // The jet goes at mouse (0, -1), under the core. One wheel step of 0.1 with 20 frames
        // turns the guide 90 degrees, as the building test checks, and OK ends building.
        Run("button ChangeBlockType 1", "mouse 0 -1", "wheel 0.1", "wait 20", "click", "wait 8");
        Run("button OnPressOkButton", "wait 45");
        if (closeHint)
        {
            // Passing false leaves the hint open so the caller can check the state between launch
            // and placement.
            PlaceCraft();
        }
    }

    static void PlaceCraft()
    {
        // The craft then appears at (100, -10), where the click lands.
        Run("button OnPressHintPanelCloseButton", "wait 15", "mouse 100 -10", "click");
    }

    [Fact]
    public void EnteringAStageReadsItsFileAndFliesFromGoalToStart()
    {
        PlayerPrefs.SetInt("StageNum", 1);
        Host.Start("Game");
        // Stage 1 starts with 3 bodies, 2 jets and 1 float.
        Assert.Equal(new[] { "3", "2", "1" }, new[] { Text("BodyCount"), Text("JetCount"), Text("FloatCount") });
        Assert.Equal("HOLE 01", Text("StageLabel"));
        Assert.Equal("Hole 1: reach the goal.", Text("MessageLabel"));
        Assert.StartsWith("Hint:", Text("HintLabel"));
        Assert.NotNull(Obj("StreamArea(Clone)"));
        Assert.NotNull(Obj("StageFrame_01(Clone)"));
        Assert.Equal(30f, Camera.main.fieldOfView);

        // During the opening flight the camera starts high and drops, and the guide block stays
        // hidden.
        Run("wait 30");
        float high = Camera.main.transform.position.y;
        Run("wait 30");
        Assert.True(high > 0f && Camera.main.transform.position.y < high);
        Assert.False(Obj("GuideBlockHolder").activeSelf);

        WaitFor(() => Obj("GuideBlockHolder").activeSelf);
        Run("wait 150");
        Assert.Equal(12f, Camera.main.fieldOfView);
        Assert.True(Vector3.Distance(new Vector3(0f, 0f, -50f), Camera.main.transform.position) < 0.01f);
        Assert.Equal(1f, Scale("MessagePanel"));
        Assert.Equal(0f, Scale("PartsPanel"));
        // Closing the message swaps it out for the parts and button panels.
        Run("button OnPressMessagePanelCloseButton", "wait 20");
        Assert.Equal(0f, Scale("MessagePanel"));
        Assert.Equal(1f, Scale("PartsPanel"));
        Assert.Equal(1f, Scale("ButtonPanel"));
    }

    [Fact]
    public void BuildingPlacesTurnsDeletesAndResets()
    {
        EnterBuildRoom(2);
        Assert.Equal(1f, Scale("PartsPanel"));
        var material = Find<GameController>().guideBlockMaterial;
        // The block names and grid checks in these tests fit cell = mouse offset + 5 on each axis:
        // mouse (1, 0) is cell (6, 5) and block_65, and the core at (0, 0) holds cell (5, 5).
        Run("mouse 3 3", "wait 1");
        Assert.Equal(new Vector3(3f, 3f, 0f), Obj("GuideBlockHolder").transform.position);
        Assert.Equal(Find<GameController>().unsettableColor, material.color);
        Run("mouse 1 0", "wait 1");
        Assert.Equal(Find<GameController>().settableColor, material.color);

        Place(0, 1, 0);
        Assert.Equal("2", Text("BodyCount"));
        Assert.NotNull(Obj("block_65"));
        Assert.NotNull(Obj("SetEffect(Clone)"));

        // From 0 degrees, one step of 0.1 gives 90. The fire guide shows only while the spot is
        // settable.
        Run("button ChangeBlockType 1", "mouse 1 -1", "wheel 0.1", "wait 20");
        Assert.Equal(90f, Obj("GuideBlockHolder").transform.eulerAngles.z, 2);
        Assert.Equal(Find<GameController>().settableColor, material.color);
        Assert.True(Obj("GuideFire").activeSelf);
        Run("click", "wait 8");
        Assert.Equal("1", Text("JetCount"));
        Assert.Equal(90f, Obj("block_64").transform.eulerAngles.z, 2);
        Run("mouse 2 -1", "wait 1");
        Assert.Equal(Find<GameController>().unsettableColor, material.color);
        Assert.False(Obj("GuideFire").activeSelf);

        // Two steps of -0.1 from 90 give 90 - 90 - 90 = -90, which reads back as 270.
        Run("wheel -0.1", "wait 20", "wheel -0.1", "wait 20");
        Assert.Equal(270f, Obj("GuideBlockHolder").transform.eulerAngles.z, 2);
        Place(2, -1, 0);
        Assert.Equal("0", Text("FloatCount"));

        // Deleting block_65 also removes the jet block_64 that was placed under it. Both counts
        // come back, to 3 bodies and 2 jets.
        Run("mouse 1 0", "rclick", "wait 1");
        Assert.Equal("3", Text("BodyCount"));
        Assert.Equal("2", Text("JetCount"));

        Run("key Return");
        Assert.Contains("3,3,3,3,2,0,3,3,3,3,", Log);

        // Reset refills the float count, removes block_45 and keeps the core. Cell (6, 5) is free
        // again, and (3, 5), two cells from the core, is still refused.
        Run("button OnPressResetButton", "wait 30");
        Assert.Equal("1", Text("FloatCount"));
        Assert.Null(Obj("block_45"));
        Assert.NotNull(Obj("CoreBlock"));
        Assert.True(Grid.CheckSettable(6, 5));
        Assert.False(Grid.CheckSettable(3, 5));
    }

    [Fact]
    public void GridRulesForSettingParentsDeletionAndReset()
    {
        EnterBuildRoom(2);
        // -1 and 10 are both refused. (5, 5) is taken by the core, and (0, 0) touches nothing. The
        // four-argument form depends on its extra pair: cell (5, 4) is accepted with (0, 1) and
        // refused with (1, 0).
        Assert.False(Grid.CheckSettable(-1, 5));
        Assert.False(Grid.CheckSettable(10, 5));
        Assert.False(Grid.CheckSettable(5, 5));
        Assert.True(Grid.CheckSettable(4, 5));
        Assert.False(Grid.CheckSettable(0, 0));
        Assert.True(Grid.CheckSettable(5, 4, 0, 1));
        Assert.False(Grid.CheckSettable(5, 4, 1, 0));

        Place(0, 1, 0);
        Place(0, 2, 0);
        Place(0, -1, 0);
        // Each new block's joint points at the block it was set against: the jet block_74 at
        // block_75, block_75 at block_65, and block_45 at the core.
        Run("button ChangeBlockType 1", "mouse 2 -1", "wheel 0.1", "wait 20", "click", "wait 8");
        Assert.Equal("0", Text("BodyCount"));
        Assert.Equal("block_65", Obj("block_75").GetComponent<ConfigurableJoint>().connectedBody.name);
        Assert.Equal("block_75", Obj("block_74").GetComponent<ConfigurableJoint>().connectedBody.name);
        Assert.Equal("CoreBlock", Obj("block_45").GetComponent<ConfigurableJoint>().connectedBody.name);

        // Deleting block_65 also takes block_75 and the jet block_74 hanging from it, so two
        // bodies and the jet come back. block_45 stays, which keeps (4, 5) taken.
        Run("mouse 1 0", "rclick", "wait 1");
        Assert.Equal("2", Text("BodyCount"));
        Assert.Equal("2", Text("JetCount"));
        Assert.True(Grid.CheckSettable(6, 5) && Grid.CheckSettable(7, 5, -1, 0) == false);
        Assert.False(Grid.CheckSettable(4, 5));

        // A right-click on the core removes nothing; the cell stays taken and the count is
        // unchanged.
        Run("mouse 0 0", "rclick", "wait 1");
        Assert.False(Grid.CheckSettable(5, 5));
        Assert.Equal("2", Text("BodyCount"));

        Place(0, 1, 0);
        Assert.Equal("1", Text("BodyCount"));
        Run("button OnPressResetButton", "wait 1");
        Assert.Equal("3", Text("BodyCount"));
        Assert.Equal("2", Text("JetCount"));
    }

    [Fact]
    public void ABlockIsPlacedOnlyWhileItsCountLasts()
    {
        EnterBuildRoom(2);
        // Stage 2 has one float. Once it is used, the second attempt places nothing and cell (4,
        // 5) stays free.
        Place(2, 1, 0);
        Assert.Equal("0", Text("FloatCount"));
        Place(2, -1, 0);
        Assert.Equal("0", Text("FloatCount"));
        Assert.True(Grid.CheckSettable(4, 5));
    }

    [Fact]
    public void LaunchedCraftFliesIntoTheGoalAndClearsTheStage()
    {
        EnterBuildRoom(1);
        LaunchJetCraft(false);
        // Before the hint closes, the launched craft has no start point shown. After placement the
        // craft is active at the click.
        Assert.Equal(1f, Scale("HintPanel"));
        Assert.False(Obj("GeneratePoint(Clone)").activeSelf);
        PlaceCraft();
        Assert.Equal(0f, Scale("HintPanel"));
        var craft = Obj("BlockHolder(Clone)");
        Assert.True(craft.activeSelf);
        Assert.Equal(new Vector3(100f, -10f, 0f), craft.transform.position);
        Assert.False(Obj("GeneratePoint(Clone)").activeSelf);
        Run("wait 30");
        // Thirty frames later the second child's first child is active and the first child has
        // risen above the start height.
        Assert.True(craft.transform.GetChild(1).GetChild(0).gameObject.activeInHierarchy);
        Assert.True(craft.transform.GetChild(0).position.y > -10f);

        // The flight may take up to 600 frames. Clearing stage 1 from a count of 0 stores 1.
        WaitFor(() => Obj("ClearPanel").activeSelf, 600);
        Assert.Equal(1, PlayerPrefs.GetInt("ClearStageCount"));
        Run("wait 20");
        Assert.Equal(1f, Scale("ClearPanel"));
        Assert.NotNull(Obj("GoalEffect(Clone)"));
    }

    [Fact]
    public void ClearIsIgnoredWhileBuildingAndNeverLowersTheCount()
    {
        EnterBuildRoom(1);
        var gc = Find<GameController>();
        // Clear called while building shows no panel and stores nothing.
        gc.Clear();
        Assert.False(Obj("ClearPanel").activeSelf);
        Assert.Equal(0, PlayerPrefs.GetInt("ClearStageCount"));

        // With 5 already stored, clearing stage 1 leaves 5.
        PlayerPrefs.SetInt("ClearStageCount", 5);
        Run("button OnPressOkButton", "wait 40");
        gc.Clear();
        Assert.True(Obj("ClearPanel").activeSelf);
        Assert.Equal(5, PlayerPrefs.GetInt("ClearStageCount"));
    }

    [Fact]
    public void AfterAClearRetryNextAndQuitLoadTheirScenes()
    {
        EnterBuildRoom(1);
        LaunchJetCraft();
        WaitFor(() => Obj("ClearPanel").activeSelf, 600);
        // Retry reloads the same hole, so the opening flight must pass again before building.
        Run("button OnPressRetryButton", "wait 40");
        Assert.Equal("HOLE 01", Text("StageLabel"));

        WaitFor(() => Obj("GuideBlockHolder").activeSelf);
        Run("wait 150");
        LaunchJetCraft();
        WaitFor(() => Obj("ClearPanel").activeSelf, 600);
        // Next stores StageNum 2 and opens hole 2.
        Run("button OnPressNextButton", "wait 40");
        Assert.Equal("HOLE 02", Text("StageLabel"));
        Assert.Equal(2, PlayerPrefs.GetInt("StageNum"));

        Run("button OnPressQuitButton", "wait 40");
        Assert.Equal("Menu", Engine.sceneName);
    }

    [Fact]
    public void RestartPlacesTheCraftAgainAndReturnGoesBackToBuilding()
    {
        EnterBuildRoom(2);
        Run("button ChangeBlockType 1", "mouse 0 -1", "wheel 0.1", "wait 20", "click", "wait 8");
        Run("button OnPressOkButton", "wait 40", "mouse 100 -10", "click", "wait 30");
        var first = Obj("BlockHolder(Clone)");
        Assert.True(first.transform.GetChild(0).position.y > -10f);

        // Starting from 12, the values fit 100 degrees per wheel unit, clamped to 5..60. 0.05
        // gives 17, +1 stops at 60 and -1 stops at 5.
        Run("wheel 0.05", "wait 1");
        Assert.Equal(17f, Camera.main.fieldOfView, 2);
        Run("wheel 1", "wait 1");
        Assert.Equal(60f, Camera.main.fieldOfView);
        Run("wheel -1", "wait 1");
        Assert.Equal(5f, Camera.main.fieldOfView);

        // Restart destroys the flying craft and makes a new copy. The copy stays inactive with the
        // start point shown until a click places it, and the view returns to 12.
        Run("button OnPressRestartButton", "wait 40");
        Assert.True(first == null);
        var again = Obj("BlockHolder(Clone)");
        Assert.False(again.activeSelf);
        Assert.True(Obj("GeneratePoint(Clone)").activeSelf);
        Assert.Equal(12f, Camera.main.fieldOfView);
        Run("wait 60", "mouse 100 -10", "click");
        Assert.True(again.activeSelf);

        // Return destroys the flying copy and brings back the build craft and guide.
        Run("button OnPressReturnButton", "wait 60");
        Assert.True(again == null);
        Assert.True(Obj("BlockHolder").activeSelf && Obj("GuideBlockHolder").activeSelf);
        Assert.Equal(1f, Scale("PartsPanel"));
        // The guide kept the 90 degrees of the jet placed before launch, so one more step reads
        // 180.
        Run("wait 150", "wheel 0.1", "wait 20");
        Assert.Equal(12f, Camera.main.fieldOfView);
        Assert.Equal(180f, Obj("GuideBlockHolder").transform.eulerAngles.z, 2);
    }

    [Fact]
    public void FlyoverReplaysOnDButNeverWhileOneRuns()
    {
        EnterBuildRoom(2);
        // D replays the opening flight: wide view, parts panel hidden.
        Run("key D", "wait 40");
        Assert.Equal(30f, Camera.main.fieldOfView);
        Assert.Equal(0f, Scale("PartsPanel"));
        Run("wait 30");
        float y = Obj("ViewTarget").transform.position.y;
        // A second D and SetCameraView during the flight do not restart it; the view target keeps
        // descending until the view ends at 12.
        Run("key D", "button SetCameraView", "wait 40");
        Assert.True(Obj("ViewTarget").transform.position.y < y);
        WaitFor(() => Camera.main.fieldOfView == 12f, 300);
    }

    [Fact]
    public void HelpPanelOpensPagesStopAtBothEndsAndCloses()
    {
        EnterBuildRoom(2);
        Run("button OnPressHelpButton", "wait 20");
        Assert.Equal(1f, Scale("HelpPanel"));
        Assert.Equal(0f, Scale("PartsPanel"));
        Assert.Equal("1 / 3", Text("HelpPageLabel"));
        // Previous on page 1 stays on page 1. Three Next presses stop at 3 / 3, and three Previous
        // presses stop at 1 / 3.
        Run("button ToPreviousPage", "button ToNextPage", "button ToNextPage", "button ToNextPage");
        Assert.Equal("3 / 3", Text("HelpPageLabel"));
        Assert.Equal("Floats rise in the water.", Text("HelpPage"));
        Run("button ToPreviousPage", "button ToPreviousPage", "button ToPreviousPage");
        Assert.Equal("1 / 3", Text("HelpPageLabel"));
        Run("button OnPressHelpCloseButton", "wait 20");
        Assert.Equal(0f, Scale("HelpPanel"));
        Assert.Equal(1f, Scale("PartsPanel"));
        // Escape in the build room asks the application to quit.
        Run("key Escape");
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void SceneHelpersFadeFollowFlashAndRemoveThemselves()
    {
        PlayerPrefs.SetInt("StageNum", 2);
        Host.Start("Game");
        var fade = Obj("FadeImage").GetComponent<UnityEngine.UI.Image>();
        // The fade starts opaque and within 20 frames is clear and disabled.
        Assert.Equal(1f, fade.color.a);
        Run("wait 20");
        Assert.Equal(0f, fade.color.a);
        Assert.False(fade.enabled);
        Assert.Equal(1f, Scale("StagePanel"));
        // Only the body button differs from a y scale of 1 here, while the jet button reads 1.
        Assert.NotEqual(1f, Obj("BodyButton").transform.localScale.y);
        Assert.Equal(1f, Obj("JetButton").transform.localScale.y);

        Vector3 goal = Obj("Goal(Clone)").transform.position;
        // The goal label sits at the goal's screen point, and the stream mesh's 32 vertices move
        // every frame.
        Assert.Equal(Camera.main.WorldToScreenPoint(goal), Obj("GoalLabel").transform.position);
        var mesh = Obj("StreamArea(Clone)").GetComponent<MeshFilter>().mesh;
        Vector3 streak = mesh.vertices[0];
        Run("wait 1");
        Assert.Equal(32, mesh.vertices.Length);
        Assert.NotEqual(streak, mesh.vertices[0]);

        WaitFor(() => Obj("GuideBlockHolder").activeSelf);
        Assert.Null(Obj("ReadyPopup"));
        Run("wait 150", "mouse 2 1", "wait 1");
        // The cursor sits at the sub camera's world point under the mouse, with z set to 0.
        Vector3 screen = Input.mousePosition;
        var cursor = Find<FollowMouse>();
        Vector3 under = cursor.subCamera.ScreenToWorldPoint(new Vector3(screen.x, screen.y, 0f));
        Assert.Equal(new Vector3(under.x, under.y, 0f), cursor.transform.position);
        Assert.True(Vector3.Distance(new Vector3(0f, 0f, -50f), Camera.main.transform.position) < 0.01f);

        // A new block starts below full size while its count label grows past 1. Thirty frames
        // later the block is at 1 and the set effect is gone.
        Place(0, 1, 0);
        Assert.True(Scale("block_65") < 1f);
        Assert.True(Obj("BodyCount").transform.localScale.x > 1f);
        Run("wait 30");
        Assert.Equal(1f, Scale("block_65"));
        Assert.Null(Obj("SetEffect(Clone)"));

        var flash = Obj("BodyCount").GetComponent<ImegeFlash>();
        // A second Flash in the same frame leaves the scale set by hand; one frame later a call
        // brings it back to 1.
        flash.Flash();
        flash.transform.localScale = new Vector3(2f, 2f, 2f);
        flash.Flash();
        Assert.Equal(2f, flash.transform.localScale.x);
        Run("wait 1");
        flash.Flash();
        Assert.Equal(1f, flash.transform.localScale.x);

        // A deleted block is gone within 30 frames.
        Run("mouse 1 0", "rclick", "wait 30");
        Assert.Null(Obj("block_65"));
    }
}

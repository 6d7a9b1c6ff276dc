/*
 * Drives the Menu scene frame by frame through Host commands and checks the title animation, the
 * repeating ball drops, the camera moves and the crate-based stage select. Play's constructor sets
 * 60 frames a second, clears PlayerPrefs and seeds Random, so "wait N" counts are seconds times 60
 * and each test starts from the same state. OpenSelect must run before ClickCrate, because the
 * crates are only live once the select screen has opened.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The title and stage select, through the Menu scene as the start program builds it.
/// </summary>
public class MenuTests : Play
{
    /// <summary>
    /// Obj returns null for a missing name, so this throws rather than reading zero when the object
    /// does not exist.
    /// </summary>
    static float ScaleX(string name) { return Obj(name).transform.localScale.x; }

    [Fact]
    public void TitleFadesInTheLogoDropsBallsAndTakesClicksOnceReady()
    {
        Host.Start("Menu");
        // 45 frames is 0.75 s; the logo pieces appear from the ends inward (0 and 4, then 1 and 3,
        // then 2), and a scale of zero marks a piece not yet shown.
        Run("wait 45");
        Assert.True(ScaleX("TitleLogo_0") > 0f && ScaleX("TitleLogo_4") > 0f);
        Assert.Equal(0f, ScaleX("TitleLogo_1"));
        Assert.Equal(0f, ScaleX("TitleLogo_2"));
        Run("wait 12");
        Assert.True(ScaleX("TitleLogo_1") > 0f && ScaleX("TitleLogo_3") > 0f);
        Assert.Equal(0f, ScaleX("TitleLogo_2"));
        WaitFor(() => Obj("TitleLogoBall").activeSelf);
        Assert.True(ScaleX("TitleLogo_2") > 0f);
        Run("wait 2");
        // Two frames after the ball appears it is scaled above 5, and ten frames later it is
        // smaller, so it shrinks into place.
        float big = ScaleX("TitleLogoBall");
        Run("wait 10");
        Assert.True(big > 5f && ScaleX("TitleLogoBall") < big);

        WaitFor(() => Obj("Ball_0(Clone)") != null);
        Assert.NotEqual(new Vector3(0f, 0f, -20f), Camera.main.transform.position);
        // This first click comes before the title is ready. After it the balls are falling and the
        // camera is back at (0, 0, -20) with the logo and ClickLabel still shown.
        Run("wait 10", "click", "wait 120");
        Assert.True(Obj("Ball_0(Clone)").GetComponent<Rigidbody>().velocity.y < -1f);
        Assert.True(Obj("Ball_1(Clone)").transform.position.y < 0f);
        Assert.Equal(new Vector3(0f, 0f, -20f), Camera.main.transform.position);
        Assert.True(Obj("ClickLabel").activeSelf);
        Assert.True(Obj("TitleLogo").activeSelf);

        // The second click opens stage select and hides the logo; Escape afterwards only sets
        // Application.quitRequested.
        Run("click", "wait 120");
        Assert.False(Obj("TitleLogo").activeSelf);
        Run("key Escape");
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void TitleBallsDropAgainEvery20SecondsUntilStageSelect()
    {
        Host.Start("Menu");
        WaitFor(() => Obj("Ball_0(Clone)") != null);
        for (int drop = 0; drop < 2; drop++)
        {
            // The ball is held across the wait, so == reports it as null once it is destroyed;
            // Assert.Null would not see that.
            GameObject ball = Obj("Ball_0(Clone)");
            // 1195 + 5 frames is 1200, exactly 20 s at 60 frames a second, so the drop is pinned
            // to within five frames.
            Run("wait 1195");
            Assert.True(ball != null);
            Run("wait 5");
            Assert.True(ball == null);
            Assert.Equal(2, Engine.sceneObjects.Count(go => go.name.StartsWith("Ball_")));
            Assert.True(Obj("Ball_1(Clone)").transform.position.y > 5f);
        }
        // 1300 frames passes the next 1200-frame mark, so a drop would have happened by then if
        // stage select did not stop it.
        Run("click", "wait 1300");
        Assert.Null(Obj("Ball_0(Clone)"));
        Assert.Null(Obj("Ball_1(Clone)"));
    }

    /// <summary>
    /// Leaves the select screen settled: one click, an explosion within 2 frames, then 100 frames
    /// for the camera to reach (0, -40, -20).
    /// </summary>
    static void OpenSelect()
    {
        Host.Start("Menu");
        WaitFor(() => Obj("ClickLabel").activeSelf);
        Run("click", "wait 2");
        Assert.NotNull(Obj("Explosion(Clone)"));
        Assert.NotEqual(new Vector3(0f, 0f, -20f), Camera.main.transform.position);
        Run("wait 100");
    }

    static void ClickCrate(int crate)
    {
        Vector3 p = Scenes.CratePosition(crate);
        // Moving the pointer and clicking in one Run makes the click land on the crate; crate
        // numbers match the two-digit WoodCrate names.
        Run("mouse " + p.x + " " + p.y, "click");
    }

    [Fact]
    public void FirstClickOpensTheOutCourse()
    {
        OpenSelect();
        Assert.Equal("OUT COURSE [BEGINNER]", Text("StageSelectLabel"));
        Assert.True(Obj("WoodCrate_01").activeInHierarchy && Obj("WoodCrate_10").activeInHierarchy);
        Assert.False(Obj("WoodCrate_12").activeInHierarchy);
        // One push of initAccel (3) for one physics step as the crate first wakes, not two.
        Assert.Equal(3f / 60f, Obj("WoodCrate_03").GetComponent<Rigidbody>().velocity.magnitude, 4);
        Assert.False(Obj("Water").GetComponent<BoxCollider>().enabled);
        Assert.Null(Obj("ClickLabel"));
        Assert.Equal(new Vector3(0f, -40f, -20f), Camera.main.transform.position);
    }

    [Fact]
    public void ClickingACrateBlowsTheOthersAwayAndLoadsItsStage()
    {
        OpenSelect();
        ClickCrate(1);
        Run("wait 1");
        Assert.False(Obj("WoodCrate_01").activeSelf);
        Assert.True(Obj("WoodCrate_02").GetComponent<Rigidbody>().velocity.x > 5f);
        // PlayerPrefs was cleared at setup, so 1 here can only come from this click.
        Assert.Equal(1, PlayerPrefs.GetInt("StageNum"));
        Run("wait 60");
        Assert.Equal("Game", Engine.sceneName);
        Assert.Equal("HOLE 01", Text("StageLabel"));
    }

    [Fact]
    public void Crates10And11SwitchCourseAndInCourseCratesSkipThem()
    {
        OpenSelect();
        ClickCrate(10);
        Run("wait 100");
        Assert.Equal("IN COURSE [EXPERT]", Text("StageSelectLabel"));
        Assert.True(Obj("WoodCrate_12").activeInHierarchy);
        Assert.False(Obj("WoodCrate_01").activeInHierarchy);
        // Crate 10 switches course without choosing a stage, so StageNum still reads the default
        // 0.
        Assert.Equal(0, PlayerPrefs.GetInt("StageNum"));
        ClickCrate(11);
        Run("wait 100");
        Assert.Equal("OUT COURSE [BEGINNER]", Text("StageSelectLabel"));
        ClickCrate(10);
        Run("wait 100");
        ClickCrate(12);
        // This is read with no wait, so the choice is stored during the click itself. In the IN
        // course, crate 12 skips the two course crates 10 and 11: 12 - 2 gives stage 10.
        Assert.Equal(10, PlayerPrefs.GetInt("StageNum"));
    }
}

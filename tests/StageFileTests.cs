/*
 * Checks that the stage editor writes a stage file only when saving is switched on, that the Game
 * scene builds a stage from that file, and that a file made for another stage builds nothing. It
 * also reads a text map under a comma-decimal culture and resizes an Array2D. Every file lives in
 * Play's temporary copy of Resources, so deleting and overwriting them leaves src untouched.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The stage editor's files, StageManager's reading of them, and the text map reader.
/// </summary>
public class StageFileTests : Play
{
    [Fact]
    public void EditorSavesOnF11OnlyWhenSwitchedOnAndTheGameLoadsTheFile()
    {
        string file = Path.Combine(dir, "Resources", "Stage", "stage_005.bytes");
        // Deleting stage 5 first lets File.Exists show that F11 wrote it.
        File.Delete(file);
        // A known gravity value lets the next check see whether the editor scene changed it.
        Physics.gravity = new Vector3(0f, -9.81f, 0f);
        Host.Start("StageEditor");
        Run("wait 2", "set StageDataWriter.stageNum 5", "set StageDataWriter.bodyCount 7", "key F11");
        // The goal's follow label leaves the engine's gravity alone.
        Assert.Equal(-9.81f, Physics.gravity.y);
        Assert.False(File.Exists(file));
        Run("set StageDataWriter.saveEnable true", "key F11");
        Assert.True(File.Exists(file));

        PlayerPrefs.SetInt("StageNum", 5);
        Host.Start("Game");
        // The body count and the stage number set in the editor come back from the file, the
        // number shown with two digits.
        Assert.Equal("7", Text("BodyCount"));
        Assert.Equal("HOLE 05", Text("StageLabel"));
        Assert.Equal(Scenes.StageCentre + new Vector3(0f, -10f, 0f), Obj("GeneratePoint(Clone)").transform.position);
        Assert.Equal(new Vector3(6f, 8f, 0f), Obj("StreamArea(Clone)").GetComponent<BoxCollider>().size);
    }

    [Fact]
    public void AFileOfAnotherStageLoadsNothing()
    {
        PlayerPrefs.SetInt("StageNum", 1);
        Host.Start("Game");
        // Stage 1's file is overwritten with stage 2's after stage 1 has loaded, and LoadStage is
        // then called again.
        File.Copy(Path.Combine(dir, "Resources", "Stage", "stage_002.bytes"), Path.Combine(dir, "Resources", "Stage", "stage_001.bytes"), true);
        Find<StageManager>().LoadStage();
        Assert.Contains("failed!", Log);
        // Last picks the most recently made holder, the one built from the mismatched file.
        Assert.Equal(0, Engine.sceneObjects.Last(go => go.name == "StageHolder").transform.childCount);
    }

    [Fact]
    public void MapReaderBuildsTheStageQuadAndDumpsTheTextMap()
    {
        // A device whose locale writes decimals with a comma still reads the file's "1.5".
        CultureInfo culture = CultureInfo.CurrentCulture;
        var comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
        comma.NumberFormat.NumberDecimalSeparator = ",";
        comma.NumberFormat.NumberGroupSeparator = " ";
        CultureInfo.CurrentCulture = comma;
        try
        {
            MapReader.ReadMap(1);
        }
        finally
        {
            // Restoring the culture in finally keeps a failing read from leaving the comma culture
            // on later tests.
            CultureInfo.CurrentCulture = culture;
        }
        var stage = Engine.sceneObjects.Last(go => go.name == "Stage");
        Assert.Equal(4, stage.GetComponent<MeshFilter>().mesh.vertices.Length);
        // Carriage returns are stripped so the expected dump matches on any platform.
        Assert.Contains("width  : 5\nheight : 4\n\n1,2,0,0,1,\n0,0,3,0,2,\n0,0,0,4,0,\n1,1,0,0,5,", Log.Replace("\r", ""));

        // Shrunk below width x height, the cut cells read as out of range.
        var grid = new Array2D(3, 2);
        grid.Resize(4);
        grid.SetValue(2, 1, 7);
        // Resizing the 3 × 2 grid to 4 keeps four of its six cells; the dump shows the first four
        // kept and the last two reading -1. This cell is one of the cut ones, so the write of 7
        // does not show.
        Assert.Equal(-1, grid.GetValue(2, 1));
        grid.Dump();
        Assert.Contains("\n0,0,0,\n0,-1,-1,", Log);
    }
}

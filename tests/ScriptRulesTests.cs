/*
 * Builds small scenes of its own with Scene(), adding the fade scripts and the part, jet, float
 * and stream scripts to bare GameObjects, then steps frames and checks values. At 60 frames a
 * second a fade of fadeSec seconds takes fadeSec × 60 frames, so a half-way count gives half the
 * change and a longer wait shows the clamp at the end. The physics test turns the engine's gravity
 * off, so each velocity change comes from the scripts alone and can be traced per second.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The fade and part scripts under the stand-in's frames, in scenes of the tests' own.
/// </summary>
public class ScriptRulesTests : Play
{
    [Fact]
    public void FadesRunLinearlyAndStopAtTheirEnds()
    {
        AlphaFade alpha = null;
        ScalingFade scaling = null;
        ObjectFade grow = null, shrink = null;
        Scene(() =>
        {
            var go = new GameObject("Fade");
            go.AddComponent<Image>().color = Color.clear;
            alpha = go.AddComponent<AlphaFade>();
            alpha.fadeSec = 0.5f;
            alpha.disableAlphaZero = true;
            scaling = new GameObject("Panel").AddComponent<ScalingFade>();
            scaling.fadeSec = 0.25f;
            scaling.verticalFade = scaling.horizontalFade = true;
            grow = new GameObject("Grow").AddComponent<ObjectFade>();
            grow.fadeSec = 0.5f;
            grow.targetScale = new Vector3(2f, 2f, 2f);
            grow.fadeOnAwake = true;
            shrink = new GameObject("Shrink").AddComponent<ObjectFade>();
            shrink.fadeSec = 0.5f;
            shrink.autoDestroy = true;
        });
        Image image = alpha.GetComponent<Image>();
        // With disableAlphaZero set and a clear starting colour, the Image starts out disabled.
        Assert.False(image.enabled);

        alpha.StartAlphaFadeIn();
        Run("wait 15");
        // fadeSec 0.5 is 30 frames; 15 frames is half way, so alpha is 0.5 on a linear fade.
        Assert.Equal(0.5f, image.color.a, 2);
        Run("wait 20");
        // 35 frames overshoots the 30-frame fade, and alpha stops exactly at 1.
        Assert.Equal(1f, image.color.a);
        alpha.StartAlphaFadeOut();
        Run("wait 15");
        Assert.Equal(0.5f, image.color.a, 2);
        Assert.True(image.enabled);
        Run("wait 20");
        Assert.Equal(0f, image.color.a);
        // The Image stays enabled during the fade out and is disabled only when alpha reaches 0.
        Assert.False(image.enabled);

        Assert.Equal(0f, scaling.transform.localScale.x);
        scaling.StartFadeIn();
        Run("wait 40");
        // 0.25 s is 15 frames; after 40 both axes have stopped at 1 because both fade flags are
        // set.
        Assert.Equal(1f, scaling.transform.localScale.x);
        Assert.Equal(1f, scaling.transform.localScale.y);
        scaling.StartFadeOut();
        Run("wait 40");
        Assert.Equal(0f, scaling.transform.localScale.y);

        // With fadeOnAwake, Grow is already at its target scale of 2 once Scene returns.
        Assert.Equal(2f, grow.transform.localScale.x);
        shrink.StartObjFadeOut();
        Run("wait 20");
        // From the default scale of 1, a linear 30-frame shrink would be at about 0.33 after 20
        // frames.
        Assert.True(shrink != null && shrink.transform.localScale.x < 0.5f);
        Run("wait 20");
        // autoDestroy removes the object once the shrink ends, so == null holds after 40 frames.
        Assert.True(shrink == null);
    }

    static GameObject Body(string name, Vector3 position, string tag = "Untagged")
    {
        var go = new GameObject(name);
        go.tag = tag;
        go.transform.position = position;
        go.AddComponent<Rigidbody>();
        go.AddComponent<BoxCollider>();
        return go;
    }

    static GameObject Trigger(string tag, Vector3 position, Vector3 size, float angle = 0f)
    {
        var go = new GameObject(tag);
        go.tag = tag;
        go.transform.position = position;
        go.transform.rotation = Quaternion.Euler(0f, 0f, angle);
        var box = go.AddComponent<BoxCollider>();
        box.size = size;
        box.isTrigger = true;
        return go;
    }

    [Fact]
    public void PartsAnswerWaterJetsFloatsStreamsAndBlasts()
    {
        PlayerParts part = null, blasted = null;
        Jet jet = null;
        Float floater = null;
        Rigidbody player = null, other = null;
        Scene(() =>
        {
            // The game's scripts switch the engine's gravity off and pull by themselves.
            Physics.gravity = Vector3.zero;
            // The water box spans -10 to 10 on x and y, so Float at (3, 0) starts inside it and
            // Part at y = 30 starts outside.
            Trigger("Water", Vector3.zero, new Vector3(20f, 20f, 10f));
            Trigger("Explosion", new Vector3(0f, 50f, 0f), new Vector3(4f, 4f, 4f));
            // Player at x = 50 and Other at x = 52 both lie inside this box, so the stream pushes
            // a body by its Player tag and not by its position.
            var stream = Trigger("StreamArea", new Vector3(50f, 0f, 0f), new Vector3(10f, 10f, 0f), 270f);
            var area = stream.AddComponent<StreamArea>();
            area.windPower = 6f;
            area.particleCount = 2;
            part = Body("Part", new Vector3(0f, 30f, 0f)).AddComponent<PlayerParts>();
            blasted = Body("Blasted", new Vector3(0f, 80f, 0f)).AddComponent<PlayerParts>();
            jet = Body("Jet", new Vector3(30f, 30f, 0f)).AddComponent<Jet>();
            jet.transform.rotation = Quaternion.Euler(0f, 0f, 90f);
            jet.power = new Vector3(30f, 0f, 0f);
            jet.fireParticlePrefab = new GameObject("Fire");
            jet.fireParticlePrefab.transform.SetParent(jet.transform);
            floater = Body("Float", new Vector3(3f, 0f, 0f)).AddComponent<Float>();
            floater.bouyancy = 20f;
            player = Body("Player", new Vector3(50f, 0f, 0f), "Player").GetComponent<Rigidbody>();
            other = Body("Other", new Vector3(52f, 0f, 0f)).GetComponent<Rigidbody>();
        });
        Rigidbody partBody = part.GetComponent<Rigidbody>(), jetBody = jet.GetComponent<Rigidbody>();

        Run("wait 30");
        // Out of the water the part gets no pull at all, and the jet fires only in water.
        Assert.Equal(Vector3.zero, partBody.velocity);
        Assert.False(jet.fireParticlePrefab.activeSelf);
        Assert.True(floater.GetComponent<Rigidbody>().velocity.y > 0.1f);
        Assert.Equal(2.8f, player.velocity.x, 1);
        Assert.Equal(0f, player.velocity.y, 3);
        Assert.Equal(Vector3.zero, other.velocity);

        part.transform.position = new Vector3(0f, 5f, 0f);
        jet.transform.position = new Vector3(-5f, 0f, 0f);
        Run("wait 61");
        Assert.Equal(-9.8f, partBody.velocity.y, 1);
        Assert.True(jet.fireParticlePrefab.activeSelf);
        Assert.Equal(0f, jetBody.velocity.x, 3);
        // The jet is turned 90° about z, which maps its power (30, 0, 0) onto +y; after about a
        // second y is 30 - 9.8 while x stays 0.
        Assert.Equal(30f - 9.8f, jetBody.velocity.y, 0);

        jet.transform.position = new Vector3(-5f, 40f, 0f);
        Run("wait 1");
        // Lifted out of the water to y = 40, the jet's fire is off again within one frame.
        Assert.False(jet.fireParticlePrefab.activeSelf);

        blasted.transform.position = new Vector3(0f, 50f, 0f);
        Run("wait 2");
        // Placed inside the Explosion trigger, the body reaches speed 1 within two frames.
        Assert.Equal(1f, blasted.GetComponent<Rigidbody>().velocity.magnitude, 3);

        // At four frames a physics step, the pulls and pushes in a second stay the same.
        Engine.frameRate = 240;
        Rigidbody floatBody = floater.GetComponent<Rigidbody>();
        float partY = partBody.velocity.y, jetY = jetBody.velocity.y, floatY = floatBody.velocity.y;
        Run("wait 240");
        // 240 frames at 240 a second is one second, so each change equals the 60-frame figure: the
        // part -9.8, the jet 30 - 9.8, and the float bouyancy 20 - 9.8.
        Assert.Equal(partY - 9.8f, partBody.velocity.y, 2);
        Assert.Equal(jetY + 30f - 9.8f, jetBody.velocity.y, 2);
        Assert.Equal(floatY + 20f - 9.8f, floatBody.velocity.y, 2);
    }
}

/*
 * Builds scene objects by hand on the test host, adds one effect, HUD or debug component at a
 * time, then activates it, steps frames or calls it, and checks the render settings, components or
 * labels it changed. Most setups create their object inactive through ComponentsTests.Inactive,
 * fill the public fields, and only then activate it, so the fields are set before the component's
 * activation runs. Time moves only through Host.RunFrame, ComponentsTests.RunFor and the TestGame
 * frame helpers, in fixed steps, which keeps the timed checks exact. The Fog and Settings helpers
 * at the end build the inputs for the fog and ambient checks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Level of detail, fog and ambient light, visual effects, the HUD counters and the
/// debug helpers, each on its own object as its prefab or caller sets it up.
/// </summary>
public class EffectsTests {
    [Fact]
    public void DetailLevelsDropObjectsRenderersAndBehaviours() {
        // Each quality level gets a fresh scene, and the level is set before the root is activated
        // so the components see it when they start: at 0 all three are off, at 1 only the renderer
        // stays on, at 2 all stay on.
        for (int quality = 0; quality <= 2; quality++) {
            Host.Reset();
            QualitySettings.SetQualityLevel(quality);
            GameObject root = ComponentsTests.Inactive("Decor");
            GameObject detail = new GameObject("Detail");
            detail.transform.SetParent(root.transform, false);
            detail.AddComponent<SimpleLOD>();
            DisableRendererLOD renderers = root.AddComponent<DisableRendererLOD>();
            renderers.renderersToDisable = new Renderer[] { root.AddComponent<MeshRenderer>() };
            DisableBehaviorLOD behaviours = root.AddComponent<DisableBehaviorLOD>();
            behaviours.componentsToDisable = new Behaviour[] { root.AddComponent<Light>() };
            // With minimumQuality at 2 the light survives only at the top level, while the
            // renderer list stays on from level 1 up.
            behaviours.minimumQuality = 2;
            root.SetActive(true);
            Assert.Equal(quality == 2, detail.activeSelf);
            Assert.Equal(quality >= 1, root.GetComponent<MeshRenderer>().enabled);
            Assert.Equal(quality >= 2, root.GetComponent<Light>().enabled);
        }
    }

    [Fact]
    public void FogAndAmbientFollowTheEnabledSettingsAndTheView() {
        Host.Reset();
        Camera camera = new GameObject("View").AddComponent<Camera>();
        // Tagged MainCamera so the fog component can reach it as the main camera and paint its
        // background.
        camera.gameObject.tag = "MainCamera";
        Color dusk = new Color(0.5f, 0.3f, 0.2f);
        FogSettings fog = ComponentsTests.Inactive("Fog").AddComponent<FogSettings>();
        fog.cameraAndFogColor = dusk;
        // The second entry lists OSXPlayer and Android, and its 0.02 is the density the checks
        // below expect; its start and end come from the Fog helper as 0.02 × 250 = 5 and 0.02 ×
        // 450 = 9.
        fog.settings = new[] { Fog(0.5f, RuntimePlatform.IPhonePlayer), Fog(0.02f, RuntimePlatform.OSXPlayer, RuntimePlatform.Android), Fog(0.3f, RuntimePlatform.Android) };
        fog.gameObject.SetActive(true);
        Assert.Equal(dusk, camera.backgroundColor);
        Assert.Equal(dusk, RenderSettings.fogColor);
        Assert.Equal(new[] { 0.02f, 5f, 9f }, new[] { RenderSettings.fogDensity, RenderSettings.fogStartDistance, RenderSettings.fogEndDistance });
        // No entry for this platform: the defaults.
        fog.gameObject.SetActive(false);
        fog.settings = new[] { Fog(0.5f, RuntimePlatform.IPhonePlayer) };
        fog.gameObject.SetActive(true);
        // 0.01, 12 and 15 are the component's own fallbacks; a Fog helper entry of density 0.01
        // would have given 2.5 and 4.5.
        Assert.Equal(new[] { 0.01f, 12f, 15f }, new[] { RenderSettings.fogDensity, RenderSettings.fogStartDistance, RenderSettings.fogEndDistance });

        // As the tileset's ambient prefab: the logical root finds its settings and follows its view.
        GameObject ambient = ComponentsTests.Inactive("Ambient");
        AmbientSettings day = Settings("Day", ambient.transform, Color.white);
        day.transform.localPosition = new Vector3(1f, 2f, 3f);
        // viewReference points at the current view, the Day child, which ReplaceWith later swaps
        // out.
        ViewReplacement views = ambient.AddComponent<ViewReplacement>();
        views.viewReference = day.gameObject;
        AmbientSettingsLogical logical = ambient.AddComponent<AmbientSettingsLogical>();
        List<string> changes = new List<string>();
        // The handler reads the old view's parent, so the logged "Ambient" shows the old view is
        // still parented when the event fires.
        views.OnViewChanged += (before, after) => changes.Add(before.name + ">" + after.name + " " + before.transform.parent.name);
        ambient.SetActive(true);
        // On activation the logical root finds Day as its settings and applies its white as
        // ambient light.
        Assert.Same(day, logical.settings);
        Assert.Equal(Color.white, RenderSettings.ambientLight);

        AmbientSettings night = Settings("Night", null, Color.gray);
        // Night was built inactive and unparented; the replacement activates it, parents it under
        // Ambient and gives it Day's local position, as the next asserts check.
        views.ReplaceWith(night.gameObject);
        Assert.Same(night, logical.settings);
        Assert.Equal(Color.gray, RenderSettings.ambientLight);
        Assert.True(night.gameObject.activeSelf);
        Assert.Same(ambient.transform, night.transform.parent);
        Assert.Equal(new Vector3(1f, 2f, 3f), night.transform.localPosition);
        // Replacing with the view already in place raises no second event, so the log keeps one
        // entry.
        views.ReplaceWith(night.gameObject);
        // The old view is destroyed on the frame, so Unity's truth test on day reports false only
        // after it runs.
        Host.RunFrame(0.02f);
        Assert.False(day);
        Assert.Equal(new[] { "Day>Night Ambient" }, changes);
        // Kept rather than destroyed when asked.
        views.ReplaceWith(new GameObject("Plain"), false);
        Host.RunFrame(0.02f);
        Assert.True(night && !night.gameObject.activeSelf);
        // Plain carries no AmbientSettings, so the logical root ends with no settings.
        Assert.Null(logical.settings);
    }

    [Fact]
    public void EffectsFlickerBeamStartLateAndSway() {
        // The whole game is booted here because the gameplay-only marker at the end needs the app
        // states and the item screen.
        TestGame.BootPastFirstPlay();
        // Flips its target every frame at probability 1, from the target's own state.
        GameObject spark = new GameObject("Spark");
        RandomEnableDisable flicker = ComponentsTests.Inactive("Flicker").AddComponent<RandomEnableDisable>();
        flicker.targetGameObject = spark;
        flicker.probabilityToFlipPerFrame = 1f;
        // spark starts active, so with a flip every frame it reads false after one frame and true
        // after the next.
        flicker.gameObject.SetActive(true);
        Host.RunFrame(0.02f);
        Assert.False(spark.activeSelf);
        Host.RunFrame(0.02f);
        Assert.True(spark.activeSelf);

        SimpleBeam beam = new GameObject("Beam").AddComponent<SimpleBeam>();
        beam.myLine = beam.gameObject.AddComponent<LineRenderer>();
        beam.myStart = new GameObject("From").transform;
        beam.myEnd = new GameObject("To").transform;
        beam.myEnd.position = new Vector3(2f, 3f, 4f);
        // The first frame runs with From at the origin; moving it only afterwards shows the line
        // follows its ends every frame, not just once.
        Host.RunFrame(0.02f);
        beam.myStart.position = new Vector3(-1f, 0f, 0f);
        Host.RunFrame(0.02f);
        Assert.Equal(new Vector3(-1f, 0f, 0f), beam.myLine.GetPosition(0));
        Assert.Equal(new Vector3(2f, 3f, 4f), beam.myLine.GetPosition(1));

        // Night vision switches its effects and sound on 2 s after it starts.
        GameObject vision = ComponentsTests.Inactive("NightVision");
        NightVisionStart start = vision.AddComponent<NightVisionStart>();
        start.chromaticaInstance = vision.AddComponent<ChromaticaStudio>();
        start.noiseInstance = vision.AddComponent<NoiseEffect>();
        start.chromaticaInstance.enabled = false;
        start.noiseInstance.enabled = false;
        AudioSource hum = vision.AddComponent<AudioSource>();
        vision.SetActive(true);
        // 1.9 s in 0.1 s steps is still short of the 2 s delay; 0.2 s more reaches 2.1 s, past it.
        ComponentsTests.RunFor(1.9f, 0.1f);
        Assert.False(start.chromaticaInstance.enabled || start.noiseInstance.enabled || hum.isPlaying);
        ComponentsTests.RunFor(0.2f, 0.1f);
        Assert.True(start.chromaticaInstance.enabled && start.noiseInstance.enabled && hum.isPlaying);

        // Grass under its pickup under a tile starts its windy sway once per reuse.
        GameObject tile = new GameObject("Tile");
        tile.transform.localPosition = new Vector3(1f, 5f, 4f);
        GameObject pickup = new GameObject("tall_grass");
        pickup.transform.SetParent(tile.transform, false);
        GameObject grassView = ComponentsTests.Inactive("View");
        grassView.transform.SetParent(pickup.transform, false);
        GrassPickupView grass = grassView.AddComponent<GrassPickupView>();
        grass.animator = grassView.AddComponent<Animator>();
        grassView.SetActive(true);
        // One frame after activation the animator has played Windy and the view has switched
        // itself off, so it stays quiet until OnReuse enables it again.
        Host.RunFrame(0.02f);
        Assert.Equal("Windy", grass.animator.lastPlayedState);
        Assert.False(grass.enabled);
        grass.OnReuse();
        Assert.True(grass.enabled);

        // Shown only in gameplay: off on the item screen.
        MeshRenderer marker = new GameObject("Marker").AddComponent<MeshRenderer>();
        marker.enabled = false;
        marker.gameObject.AddComponent<EnableRendererOnlyInGameplay>().rendererToEnable = marker;
        // The marker starts disabled; during gameplay the component enables it, and the item
        // selection state disables it again.
        TestGame.Frames(1);
        Assert.True(marker.enabled);
        TestGame.Do("click ItemsButton");
        TestGame.RunUntil(() => AppStates.singleton.currentState == AppStates.State.ItemSelection);
        TestGame.Frames(1);
        Assert.False(marker.enabled);
    }

    [Fact]
    public void HudCountersCountUpAndShowTheFrameRate() {
        Host.Reset();
        // As the coin meter's label: an animated gain counts up and pops, anything else jumps.
        HudCoins coins = new GameObject("CoinsLabel", typeof(RectTransform), typeof(Text)).AddComponent<HudCoins>();
        coins.SetCoins(5, false);
        Assert.Equal("5", coins.label.text);
        // An animated gain keeps showing the old 5 for now and doubles the scale at once.
        coins.SetCoins(105, true);
        Assert.Equal("5", coins.label.text);
        Assert.Equal(Vector3.one * 2f, coins.transform.localScale);
        List<string> shown = new List<string>();
        // Each 0.05 s frame closes about a fifth of the gap: the distance to 105 goes 100, 80, 64,
        // 52, 42, so the label reads 25, 41, 53, 63 while the pop shrinks back.
        for (int i = 0; i < 4; i++) {
            Host.RunFrame(0.05f);
            shown.Add(coins.label.text);
        }
        Assert.Equal(new[] { "25", "41", "53", "63" }, shown);
        Assert.True(coins.transform.localScale.x < 2f);
        ComponentsTests.RunFor(1f, 0.05f);
        Assert.Equal("105", coins.label.text);
        Assert.Equal(1f, coins.transform.localScale.x, 2);
        // A fall from 105 to 40 is not a gain, so it shows at once even with animation asked.
        coins.SetCoins(40, true);
        Assert.Equal("40", coins.label.text);

        HudFps fps = new GameObject("Fps").AddComponent<HudFps>();
        // At 60 frames a second, 0.45 s is too soon for a reading and the label shows "----"; by
        // 0.55 s one has been taken, and after 1.2 s at 15 frames a second the reading has caught
        // up.
        ComponentsTests.RunFor(0.45f, 1f / 60);
        Assert.Contains("----", Host.guiLabels);
        ComponentsTests.RunFor(0.1f, 1f / 60);
        Assert.Contains("60.00 FPS", Host.guiLabels);
        ComponentsTests.RunFor(1.2f, 1f / 15);
        Assert.Contains("15.00 FPS", Host.guiLabels);
    }

    [Fact]
    public void PerfTimingsLogAndProvidersReachTheirListeners() {
        Host.Reset();
        StringWriter log = new StringWriter();
        TextWriter stderr = Console.Error;
        // The timings are written to Console.Error, so the stream is captured and restored in
        // finally even if an assert inside fails.
        Console.SetError(log);
        try {
            DebugPerf perf = new DebugPerf("Chunks");
            perf.Mark("spawn");
            // With a threshold of 1000 the short total stays under it and nothing is printed; the
            // call without a threshold prints.
            perf.EndAndPrint(1000f);
            Assert.Equal("", log.ToString());
            perf.EndAndPrint();
        } finally {
            Console.SetError(stderr);
        }
        // The line names the total, the marked "spawn" section and a last section labelled 1, each
        // with a number that may be in exponent form.
        Assert.Matches(@"^Chunks total = [0-9.E-]+, \(spawn\): [0-9.E-]+, \(1\): [0-9.E-]+\s*$", log.ToString());

        // Listeners added by hand come first, then those in the hierarchy, inactive ones too.
        ViewProvider provider = new GameObject("Provider").AddComponent<ViewProvider>();
        GameObject child = ComponentsTests.Inactive("Child");
        child.transform.SetParent(provider.transform, false);
        CharacterView inside = child.AddComponent<CharacterView>();
        CharacterView outside = new GameObject("Outside").AddComponent<CharacterView>();
        // outside is not in the provider's hierarchy and is added by hand; inside sits under an
        // inactive child and is still found.
        provider.AddListener(outside);
        List<CharacterView> called = new List<CharacterView>();
        provider.ForEachListener(called.Add);
        Assert.Equal(new[] { outside, inside }, called);
        // Removal touches only the hand-added listener; the child in the hierarchy is still
        // visited.
        provider.RemoveListener(outside);
        Assert.False(provider.HasListener(outside));
        called.Clear();
        provider.ForEachListener(called.Add);
        Assert.Equal(new[] { inside }, called);
    }

    /// <summary>
    /// Closes the generic AProvider over CharacterView so a concrete type can be added as a
    /// component.
    /// </summary>
    sealed class ViewProvider : AProvider<CharacterView> {
    }

    /// <summary>
    /// Builds one fog entry whose start and end distances scale with its density, at 250 and 450
    /// times it, for the platforms given.
    /// </summary>
    static FogSettings.FogForPlatforms Fog(float density, params RuntimePlatform[] platforms) {
        FogSettings.FogForPlatforms fog = new FogSettings.FogForPlatforms();
        fog.platforms = platforms;
        fog.fogDensity = density;
        fog.fogStartDistance = density * 250f;
        fog.fogEndDistance = density * 450f;
        return fog;
    }

    /// <summary>
    /// With a parent the object joins it and stays active; without one it is left inactive and
    /// unparented, as a view waiting to be swapped in.
    /// </summary>
    static AmbientSettings Settings(string name, Transform parent, Color color) {
        GameObject go = new GameObject(name);
        if (parent != null) {
            go.transform.SetParent(parent, false);
        } else {
            go.SetActive(false);
        }
        AmbientSettings settings = go.AddComponent<AmbientSettings>();
        settings.ambientLightColor = color;
        return settings;
    }
}

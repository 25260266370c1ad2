using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The goat's view and bones, the enemy views, the debug keys, materials, periodic tiles
/// and the movers, each on its own object as its prefab or caller sets it up.
/// </summary>
public class ComponentsTests {
    [Fact]
    public void GoatViewBlinksOutOfSuperGoatShowsBurntAndFeedsIdleVariants() {
        TestGame.Boot();
        Goat goat = TestGame.goat;
        GoatView view = goat.GetComponentInChildren<GoatView>();
        Material normal = view.targetRenderer.sharedMaterial;
        goat.EnableSuperGoatWithDuration(2f);
        Assert.Same(view.superGoatMat, view.targetRenderer.sharedMaterial);
        float start = Time.time;
        List<float> swaps = new List<float>();
        HashSet<int> idles = new HashSet<int>();
        Material shown = view.superGoatMat;
        while (Time.time - start < 2.2f) {
            TestGame.Frames(1);
            if (view.targetRenderer.sharedMaterial != shown) {
                shown = view.targetRenderer.sharedMaterial;
                swaps.Add(Time.time - start);
            }
            int idle = view.animator.GetInteger("RandInt");
            Assert.InRange(idle, 0, 99);
            idles.Add(idle);
        }
        // Super until its last 1.5 s, then about ten swaps 0.15 s apart, ending on the own look.
        Assert.InRange(swaps[0], 0.49f, 0.6f);
        Assert.InRange(swaps.Count, 8, 11);
        Assert.Same(normal, shown);
        Assert.True(idles.Count > 10);

        goat.SetGoatState(Goat.GoatState.Burnt);
        Assert.Same(view.burntMat, view.targetRenderer.sharedMaterial);
        goat.Reset();
        Assert.Same(normal, view.targetRenderer.sharedMaterial);
    }

    [Fact]
    public void ASkinTakesTheViewsPlaceAndEachBoneHoldsOneObject() {
        TestGame.Boot();
        Goat goat = TestGame.goat;
        ViewReplacement views = goat.GetComponent<ViewReplacement>();
        GameObject defaultView = views.viewReference;
        defaultView.transform.localPosition = new Vector3(0f, 0.25f, 0f);
        goat.ApplyItem(ItemCatalog.singleton.GetItemById("flo_goat"));
        TestGame.Frames(1);
        // The default view is kept, inactive and detached, for a later return to it.
        Assert.True(defaultView && !defaultView.activeSelf);
        Assert.Null(defaultView.transform.parent);
        GameObject skin = views.viewReference;
        Assert.True(skin.activeSelf);
        Assert.Same(goat.transform, skin.transform.parent);
        Assert.Equal(new Vector3(0f, 0.25f, 0f), skin.transform.localPosition);
        AttachToBones skinBones = skin.GetComponent<AttachToBones>();
        Transform head = skinBones.bones[0].bone;
        GameObject flower = head.GetComponentInChildren<GoatItemToBone>().gameObject;

        // One object per bone; an unknown bone leaves the object where it is.
        GameObject crown = new GameObject("Crown");
        skinBones.AddGameObjectToBone(crown, "head");
        GameObject stray = new GameObject("Stray");
        skinBones.AddGameObjectToBone(stray, "tail");
        TestGame.Frames(1);
        Assert.False(flower);
        Assert.Same(head, crown.transform.parent);
        Assert.Null(stray.transform.parent);
        skinBones.ClearGameObjectsOnBone("head");
        TestGame.Frames(1);
        Assert.False(crown);
    }

    [Theory]
    [InlineData(typeof(Boulder), 50f)]
    [InlineData(typeof(LogEnemy), 100f)]
    public void EnemyViewRollsWithItsCharacterAndKillsItWhenStalled(Type viewType, float speed) {
        Host.Reset();
        // As the enemy prefabs: the character's ViewReplacement holds the view child.
        GameObject enemy = new GameObject("Enemy");
        enemy.SetActive(false);
        GameObject viewObject = new GameObject("View");
        viewObject.transform.SetParent(enemy.transform, false);
        CharacterView view = (CharacterView)viewObject.AddComponent(viewType);
        view.vfxSpawner = viewObject.AddComponent<CharacterVfxSpawner>();
        enemy.AddComponent<ViewReplacement>().viewReference = viewObject;
        Character character = enemy.AddComponent<Character>();
        character.stateFixedUpdateDurations = new Character.StateDurations();
        enemy.SetActive(true);

        // Leaving Idle: a log turns 3 to 15 degrees, plus 90 across the up-left line.
        character.Reset();
        character.currentDirection = Character.Direction.UpLeft;
        character.SetState(Character.State.Dying);
        Vector3 forward = viewObject.transform.forward;
        float heading = Mathf.Rad2Deg * (float)Math.Atan2(forward.x, forward.z);
        Assert.InRange(heading, view is LogEnemy ? 93f : 0f, view is LogEnemy ? 105f : 0f);

        // Up-left rolls about the x axis, 0.75 to 2.5 times its speed, while the body moves.
        for (int i = 0; i < 8; i++) {
            enemy.transform.localPosition += Vector3.up * 0.1f;
            Host.RunFrame(0.05f);
        }
        float rolled = Mathf.Rad2Deg * (float)Math.Acos(Mathf.Clamp(Vector3.Dot(viewObject.transform.up, Vector3.up), -1f, 1f));
        Assert.InRange(rolled, speed * 0.75f * 0.4f - 0.1f, speed * 2.5f * 0.4f + 0.1f);
        // Slow motion frames never count as stalled; the sixth still frame at full speed kills.
        Time.timeScale = 0.5f;
        for (int i = 0; i < 10; i++) {
            Host.RunFrame(0.05f);
        }
        Time.timeScale = 1f;
        for (int i = 0; i < 6; i++) {
            Assert.Equal(Character.State.Dying, character.currentState);
            Host.RunFrame(0.05f);
        }
        Assert.Equal(Character.State.Dead, character.currentState);
    }

    [Fact]
    public void DebugKeysSteerLogAndSpawnEnemies() {
        TestGame.Boot();
        Goat goat = TestGame.goat;
        // The keyboard controller drives its character; the first key in its list wins.
        goat.gameObject.AddComponent<EnemyKeyboardController>();
        Host.PressKey(KeyCode.O);
        Host.PressKey(KeyCode.I);
        TestGame.Frames(1);
        Host.ReleaseKey(KeyCode.O);
        Host.ReleaseKey(KeyCode.I);
        Assert.Equal(Character.Direction.UpLeft, goat.currentDirection);
        Assert.NotEqual(Character.State.Idle, goat.currentState);
        TestGame.RunUntil(() => goat.currentState == Character.State.Idle);

        // T logs each character's world coordinates.
        StringWriter log = new StringWriter();
        TextWriter stderr = Console.Error;
        Console.SetError(log);
        try {
            TestGame.Do("key T");
        } finally {
            Console.SetError(stderr);
        }
        Assert.Contains("(0,1,1)", log.ToString());
        TestGame.Do("key L");
        Assert.Equal(Character.Direction.DownRight, goat.currentDirection);
        Assert.NotEqual(Character.State.Idle, goat.currentState);
        TestGame.RunUntil(() => goat.currentState == Character.State.Idle);

        // N spawns an enemy beside the goat.
        int before = UnityEngine.Object.FindObjectsOfType<Enemy>().Length;
        TestGame.Do("key N");
        Enemy[] enemies = UnityEngine.Object.FindObjectsOfType<Enemy>();
        Assert.Equal(before + 1, enemies.Length);
        Enemy enemy = enemies[enemies.Length - 1];
        // A spawned enemy takes off on its first hop rather than stalling in place.
        TestGame.RunUntil(() => enemy.IsMoving() || enemy.currentState == Character.State.Dead, 300);
        Assert.True(enemy.IsMoving(), "enemy " + enemy.currentState);

        enemy.gameObject.AddComponent<EnemyDiagnosticsComponent>();
        TestGame.Frames(1);
        Assert.Contains("direction = " + enemy.currentDirection, Host.guiLabels);
        Assert.Contains("state = " + enemy.currentState, Host.guiLabels);
        Assert.Contains("elapsed ticks = " + enemy.elapsedStateFixedUpdates, Host.guiLabels);
    }

    [Fact]
    public void MaterialsSwapScrollAndCrumbleBack() {
        Host.Reset();
        Material a = new Material(Shader.Find("Diffuse")), b = new Material(a), x = new Material(a);
        SwapMaterial.Mode[] modes = { SwapMaterial.Mode.ReplaceFirst, SwapMaterial.Mode.ReplaceSecond, SwapMaterial.Mode.ReplaceAll };
        Material[][] swapped = { new[] { x, b }, new[] { a, x }, new[] { x, x } };
        for (int i = 0; i < modes.Length; i++) {
            SwapMaterial swap = new SwapMaterial();
            swap.targetRenderer = new GameObject("Piece").AddComponent<MeshRenderer>();
            swap.targetRenderer.sharedMaterials = new[] { a, b };
            swap.materialToSet = x;
            swap.materialReplaceMode = modes[i];
            swap.DoSwap();
            Assert.Equal(swapped[i], swap.targetRenderer.sharedMaterials);
            swap.OnReuse();
            Assert.Equal(new[] { a, b }, swap.targetRenderer.sharedMaterials);
        }

        // As the falling tile's piece: kinematic until .18 s after the fall, gone after 2 s.
        GameObject piece = new GameObject("Piece");
        piece.SetActive(false);
        piece.transform.localPosition = new Vector3(0f, 0.5f, 0f);
        piece.AddComponent<Rigidbody>().isKinematic = true;
        FallingTileCrumbleView crumble = piece.AddComponent<FallingTileCrumbleView>();
        crumble.swapMaterial = new SwapMaterial();
        crumble.swapMaterial.targetRenderer = piece.AddComponent<MeshRenderer>();
        crumble.swapMaterial.targetRenderer.sharedMaterial = a;
        crumble.swapMaterial.materialToSet = x;
        piece.SetActive(true);
        Assert.False(crumble.enabled);
        crumble.DoFall();
        Assert.Same(x, crumble.swapMaterial.targetRenderer.sharedMaterial);
        RunFor(0.16f);
        Assert.True(piece.GetComponent<Rigidbody>().isKinematic);
        RunFor(0.04f);
        Assert.False(piece.GetComponent<Rigidbody>().isKinematic);
        piece.transform.localPosition = new Vector3(0f, -3f, 0f);
        RunFor(1.7f);
        Assert.True(piece.activeSelf);
        RunFor(0.12f);
        Assert.False(piece.activeSelf);
        crumble.OnReuse();
        Assert.True(piece.activeSelf && !crumble.enabled && piece.GetComponent<Rigidbody>().isKinematic);
        Assert.Equal(new Vector3(0f, 0.5f, 0f), piece.transform.localPosition);
        Assert.Same(a, crumble.swapMaterial.targetRenderer.sharedMaterial);

        // uvscroll moves only its own material's texture, scrollSpeed per second.
        GameObject river = new GameObject("River");
        river.SetActive(false);
        river.AddComponent<MeshRenderer>().sharedMaterials = new[] { a, b };
        river.AddComponent<uvscroll>().scrollSpeed = 0.5f;
        river.SetActive(true);
        RunFor(1f, 0.1f);
        Assert.Equal(0.45f, river.GetComponent<Renderer>().sharedMaterials[1].GetTextureOffset("_MainTex").x, 3);
        Assert.Equal(0f, river.GetComponent<Renderer>().sharedMaterials[0].GetTextureOffset("_MainTex").x);
    }

    [Fact]
    public void PeriodicPhasesRunInTurnAndToggleTheirElements() {
        Host.Reset();
        // As the storm tile: a delay, then cast, perform and cooldown in a loop; the bolt shows
        // from perform to cooldown.
        GameObject tile = new GameObject("Storm");
        tile.SetActive(false);
        PeriodicComponent periodic = tile.AddComponent<PeriodicComponent>();
        periodic.initialDelay = Phase(0.11f);
        periodic.cast = Phase(0.2f);
        periodic.perform = Phase(0.1f);
        periodic.cooldown = Phase(0.41f);
        PeriodicToggleElement bolt = new PeriodicToggleElement();
        bolt.elementToToggle = new GameObject("Bolt");
        bolt.Init();
        List<string> log = new List<string>();
        periodic.OnCast += bolt.HandleCast;
        periodic.OnPerform += bolt.HandlePerform;
        periodic.OnCooldown += bolt.HandleCooldown;
        periodic.OnCast += p => log.Add("cast " + Math.Round(Time.time, 2) + " " + bolt.elementToToggle.activeSelf);
        periodic.OnPerform += p => log.Add("perform " + Math.Round(Time.time, 2) + " " + bolt.elementToToggle.activeSelf);
        periodic.OnCooldown += p => log.Add("cooldown " + Math.Round(Time.time, 2) + " " + bolt.elementToToggle.activeSelf);
        tile.SetActive(true);
        Assert.False(bolt.elementToToggle.activeSelf);
        RunFor(1.6f);
        Assert.Equal(new[] { "cast 0.12 False", "perform 0.32 True", "cooldown 0.42 False", "cast 0.84 False",
            "perform 1.04 True", "cooldown 1.14 False", "cast 1.56 False" }, log);

        // With every phase zero long, the cooldown is made 1 s rather than firing every step.
        GameObject idle = new GameObject("Zero");
        idle.SetActive(false);
        PeriodicComponent zero = idle.AddComponent<PeriodicComponent>();
        zero.initialDelay = Phase(0f);
        zero.cast = Phase(0f);
        zero.perform = Phase(0f);
        zero.cooldown = Phase(0f);
        int casts = 0;
        zero.OnCast += p => casts++;
        idle.SetActive(true);
        RunFor(2.5f);
        Assert.Equal(3, casts);
    }

    [Fact]
    public void MoversDropRiseSpinScaleAndPopIn() {
        TestGame.Boot();
        // As the block-drop storm's block: down at speed 8, a rest, up at half speed, a rest.
        BlockDrop block = Inactive("Block").AddComponent<BlockDrop>();
        block.speed = 8f;
        block.waitTime = 1f;
        block.gameObject.SetActive(true);
        Assert.Equal(5f, block.transform.localPosition.y);
        RunFor(0.6f);
        Assert.True(block.IsWaiting());
        Assert.Equal(1f, block.transform.localPosition.y);
        RunFor(1f);
        Assert.Equal(BlockDrop.DropBlockState.Up, block.thisState);
        RunFor(1f);
        Assert.True(block.IsWaiting());
        Assert.Equal(5f, block.transform.localPosition.y);
        RunFor(1f);
        Assert.Equal(BlockDrop.DropBlockState.Down, block.thisState);

        // Rising water starts low and fast, stays on the y axis, drowns the goat at drownY and
        // stops at maxY.
        RisingWater water = new GameObject("Water").AddComponent<RisingWater>();
        water.transform.position = new Vector3(3f, 0f, 2f);
        water.Reset();
        RunFor(0.2f);
        Assert.InRange(water.transform.position.y, -5.1f, -4.9f);
        Assert.Equal(0f, water.transform.position.x);
        Assert.True(TestGame.goat.IsAlive());
        water.ChangeHeight(6.6f);
        RunFor(0.04f);
        Assert.Equal(Goat.GoatState.Drowning, TestGame.goat.currentGoatState);
        water.ChangeHeight(10f);
        float top = water.transform.position.y;
        RunFor(0.2f);
        Assert.Equal(top, water.transform.position.y);

        // SimpleRotate turns by rotateBy each frame, after its random delay when asked.
        SimpleRotate spinner = Inactive("Spinner").AddComponent<SimpleRotate>();
        spinner.rotateBy = new Vector3(0f, 5f, 0f);
        spinner.gameObject.SetActive(true);
        SimpleRotate late = Inactive("Late").AddComponent<SimpleRotate>();
        late.rotateBy = new Vector3(0f, 5f, 0f);
        late.randomRange = true;
        late.rRange = new Vector2(0.5f, 0.5f);
        late.gameObject.SetActive(true);
        RunFor(0.3f, 0.1f);
        Assert.Equal(15f, spinner.transform.localEulerAngles.y, 2);
        Assert.Equal(0f, late.transform.localEulerAngles.y, 2);
        RunFor(0.4f, 0.1f);
        Assert.NotEqual(0f, late.transform.localEulerAngles.y, 2);

        // SimpleSinScale scales its start scale by sin(time x speed).
        SimpleSinScale pulse = Inactive("Pulse").AddComponent<SimpleSinScale>();
        pulse.transform.localScale = Vector3.one * 2f;
        pulse.speed = 3f;
        pulse.gameObject.SetActive(true);
        RunFor(0.1f, 0.1f);
        Assert.Equal(2f * Mathf.Sin(Time.time * 3f), pulse.transform.localScale.x, 4);

        // BlockPopIn starts from nothing each enable and grows to exactly one.
        BlockPopIn pop = new GameObject("Pop").AddComponent<BlockPopIn>();
        Assert.Equal(Vector3.zero, pop.transform.localScale);
        Host.RunFrame(0.05f);
        Assert.Equal(0.53f, pop.transform.localScale.x, 4);
        RunFor(0.1f, 0.05f);
        Assert.Equal(Vector3.one, pop.transform.localScale);
        pop.gameObject.SetActive(false);
        pop.gameObject.SetActive(true);
        Assert.Equal(Vector3.zero, pop.transform.localScale);
    }

    static PeriodicComponent.Duration Phase(float seconds) {
        PeriodicComponent.Duration duration = new PeriodicComponent.Duration();
        duration.baseValue = seconds;
        return duration;
    }

    /// <summary>An inactive object, so fields can be set before Awake and OnEnable, as a prefab's are.</summary>
    internal static GameObject Inactive(string name) {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    /// <summary>Frames of the given length (one physics step each by default) for about that long.</summary>
    internal static void RunFor(float seconds, float frame = 0.02f) {
        for (int i = 0; i < Math.Round(seconds / frame); i++) {
            Host.RunFrame(frame);
        }
    }
}

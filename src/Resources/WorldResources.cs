/*
 * Builds every world prefab in code and registers each builder under its resource path. That
 * covers catalogs, the offscreen text, the goat with its looks and hats, tileset pieces, enemies,
 * pickups, tiles, one chunk per _chunks entry, and the difficulty curves. Small helpers build the
 * shared shapes: a goat look with bones, an enemy with its view, a pickup or tile with its view,
 * and a blank named material. Chunks name their tiles by id through TileReplacement and build
 * their pickups inline. ChunkPrefabs and ChunkDifficulty load the registered chunk paths back for
 * GameplayResources, so Register must run first.
 */
using System;
using UnityEngine;

/// <summary>
/// The world's prefabs: the tileset pieces named in Tilesets/tilesets (music, camera, ambient,
/// flagpole, tombstones, enemies, pickups, tiles), the chunks and their difficulty curves, the goat
/// with the skins and hats the items name, the item and tileset catalogs and the offscreen flag
/// text. No art: blank named materials and clips, animators with no clips.
/// </summary>
public static class WorldResources {
    /// <summary>The tileset ids of the enemies the spawner picks from.</summary>
    public static readonly string[] EnemyIds = { "boulder", "log" };

    // Chunk name, difficulty id, mirrorable, then its rows: rows[z][x] is the tile at local
    // (x, x+z, z). '.' ground, 'f' falling, 's' storm, 'w' water, 'o' obstacle; on ground also
    // 'c' coin, 't' tall grass, 'u' super goat, 'b' springboard (facing +z, over the obstacles).
    // The first chunk is the only one that can start the level.
    static readonly string[][] _chunks = {
        new[] { "Start", "start", "", ".t...", "c....", ".....", ".....", "....." },
        new[] { "Ground", "easy", "", ".....", ".....", "..c..", ".....", "....." },
        new[] { "Pickups", "easy", "", "c...t", ".c...", "..u..", "...c.", "t...c" },
        new[] { "Springboard", "easy", "m", "..b..", "..o..", "..o..", ".....", "....c" },
        new[] { "Crumbling", "medium", "m", "..f..", ".f.f.", "f.c.f", ".f.f.", "..f.." },
        new[] { "Obstacle", "medium", "m", "o....", "..o..", "....o", ".o...", "...o." },
        new[] { "Water", "hard", "m", "..w..", ".ww..", ".....", "...ww", "...w." },
        new[] { "Storm", "hard", "m", "s...s", "..s..", ".s...", "...s.", "s...." },
    };

    /// <summary>
    /// Only delegates are registered here. Each call of a builder makes new objects, and nothing is
    /// cached in this class.
    /// </summary>
    public static void Register() {
        Resources.Register("Other/ItemsAndTiles", () => {
            GameObject go = PrefabParts.Node("ItemsAndTiles", null);
            go.AddComponent<ItemCatalog>();
            go.AddComponent<TilesetCatalog>();
            return go;
        });
        Resources.Register("Other/RangeFlagCamera", () => {
            FlagpoleOffscreenText offscreen = PrefabParts.Node<FlagpoleOffscreenText>("RangeFlagCamera", null);
            // The altitude text is a TextMesh on a child node, held by the FlagpoleOffscreenText
            // on the root.
            offscreen.textMesh = PrefabParts.Node<TextMesh>("AltitudeText", offscreen.transform);
            return offscreen;
        });

        // The default look and the skins all go through GoatLook, so every skin has the same
        // model, bone and material layout.
        Resources.Register("Goat/Goat", () => BuildGoat("Goat", null));
        Resources.Register("Goat/Skins/Golden", () => GoatLook("GoldenGoat", null));
        Resources.Register("Goat/Skins/Flo", () => GoatLook("FloGoat", null));
        Resources.Register("Goat/Skins/Night", () => GoatLook("NightGoat", null));
        Resources.Register("Goat/Skins/Block", () => GoatLook("BlockGoat", null));
        // TopHat is a bare node. The Flower and Party parts carry GoatItemToBone with bone ids
        // head, neck and back, the same ids GoatLook gives its bones.
        Resources.Register("Goat/Hats/TopHat", () => PrefabParts.Node("TopHat", null));
        Resources.Register("Goat/Hats/Flower", () => HatPart("Flower", null, "head"));
        Resources.Register("Goat/Hats/Party", () => {
            GameObject party = PrefabParts.Node("Party", null);
            HatPart("PartyHat", party.transform, "head");
            HatPart("Scarf", party.transform, "neck");
            HatPart("Cape", party.transform, "back");
            return party;
        });

        Resources.Register("Tilesets/Default/Music", () => MusicPrefab("DefaultMusic"));
        Resources.Register("Tilesets/Night/Music", () => MusicPrefab("NightMusic"));
        Resources.Register("Tilesets/Default/Camera", CameraPrefab);
        // Only night sets forceNoShadows, and AmbientPrefab also uses its color for the camera and
        // fog.
        Resources.Register("Tilesets/Default/Ambient", () => AmbientPrefab("DefaultAmbient", Color.white, false));
        Resources.Register("Tilesets/Night/Ambient", () => AmbientPrefab("NightAmbient", new Color(0.1f, 0.1f, 0.3f, 1f), true));
        Resources.Register("Tilesets/Default/Flagpole", () => PrefabParts.Node<Flagpole>("Flagpole", null));
        Resources.Register("Tilesets/Default/Tombstone", () => PrefabParts.Node("Tombstone", null));
        Resources.Register("Tilesets/Default/TombstoneCloud", () => PrefabParts.Node("TombstoneCloud", null));

        // Each enemy pairs a view type with a death cause and a movement type: RandomMovement for
        // the boulder and LinearMovement for the log.
        Resources.Register("Enemies/Boulder", () => EnemyPrefab<Boulder>("Boulder", DeathInfo.DeathBy.Boulder, Enemy.MovementType.RandomMovement));
        Resources.Register("Enemies/Log", () => EnemyPrefab<LogEnemy>("Log", DeathInfo.DeathBy.Log, Enemy.MovementType.LinearMovement));

        // Pickups are named by tileset id, the same names ChunkPrefab gives the pickups it builds
        // inline.
        Resources.Register("Pickups/Coin", () => PickupPrefab<CoinPickup>("coin", null));
        Resources.Register("Pickups/TallGrass", () => PickupPrefab<GrassPickup>("tall_grass", null));
        Resources.Register("Pickups/SuperGoat", () => PickupPrefab<SuperGoatPickup>("super_goat", null));
        Resources.Register("Pickups/Springboard", () => PickupPrefab<Springboard>("springboard", null));

        Resources.Register("Tiles/Ground", GroundTile);
        Resources.Register("Tiles/Falling", FallingTile);
        // Both storm paths build StormTile, and the bool picks the view.
        Resources.Register("Tiles/Storm", () => StormTile(false));
        Resources.Register("Tiles/BlockDropStorm", () => StormTile(true));
        // Water is a plain TileLogic with a TileView, set apart only by sinks.
        Resources.Register("Tiles/Water", () => {
            TileLogic water = TilePrefab<TileLogic, TileView>("water");
            water.sinks = true;
            return water;
        });
        Resources.Register("Tiles/Obstacle", () => TilePrefab<ObstacleTile, TileView>("obstacle"));

        // foreach gives each iteration its own layout variable, so every lambda builds from its
        // own row set. The path is the chunk name, for example Chunks/Start.
        foreach (string[] layout in _chunks) {
            Resources.Register("Chunks/" + layout[0], () => ChunkPrefab(layout));
        }
        Resources.Register("Chunks/ChunkDifficulty", DifficultyPrefab);
    }

    /// <summary>Level's chunkPrefabs; the first can start the level.</summary>
    public static Chunk[] ChunkPrefabs() {
        // ConvertAll keeps the table order, so index 0 is Start, and each entry is loaded by the
        // same Chunks/ name Register used.
        return Array.ConvertAll(_chunks, layout => Resources.Load<Chunk>("Chunks/" + layout[0]));
    }

    /// <summary>Level's chunkDifficultyDataPrefab.</summary>
    public static ChunkDifficulty ChunkDifficulty() {
        // global:: is needed because inside this class the bare name ChunkDifficulty refers to
        // this method, not to the type.
        return Resources.Load<global::ChunkDifficulty>("Chunks/ChunkDifficulty");
    }

    static Material Mat(string name) {
        // This needs the built-in Diffuse shader to be findable at runtime. Each call makes a new
        // material that differs only by name.
        Material material = new Material(Shader.Find("Diffuse"));
        material.name = name;
        return material;
    }

    // ---- Tileset pieces ----

    static GameObject MusicPrefab(string name) {
        MusicController music = PrefabParts.Node<MusicController>(name, null);
        // The audio source is a child named after the music node plus Track, for example
        // DefaultMusicTrack.
        music.audioSource = PrefabParts.Sound(name + "Track", music.transform);
        return music.gameObject;
    }

    static GameObject CameraPrefab() {
        GameCamera gameCamera = PrefabParts.Node<GameCamera>("Camera", null);
        GameObject view = PrefabParts.Node("View", gameCamera.transform);
        view.AddComponent<GameCameraView>();
        view.AddComponent<Camera>();
        // The MainCamera tag is what Unity's Camera.main looks up.
        view.tag = "MainCamera";
        // The view sits 10 back on x and z and 14 up, pitched down 35 degrees and turned 45
        // degrees about y. It therefore looks diagonally along +x and +z, the directions in which
        // chunk tiles climb.
        view.transform.localPosition = new Vector3(-10f, 14f, -10f);
        view.transform.localRotation = Quaternion.Euler(35f, 45f, 0f);
        // As with the goat and the enemies, ViewReplacement on the root points at the view child.
        gameCamera.gameObject.AddComponent<ViewReplacement>().viewReference = view;
        return gameCamera.gameObject;
    }

    static GameObject AmbientPrefab(string name, Color color, bool forceNoShadows) {
        GameObject root = PrefabParts.Node(name, null);
        root.AddComponent<AmbientSettingsLogical>();
        AmbientSettings settings = PrefabParts.Node<AmbientSettings>("Settings", root.transform);
        settings.light = settings.gameObject.AddComponent<Light>();
        settings.ambientLightColor = color;
        settings.forceNoShadows = forceNoShadows;
        FogSettings fog = settings.gameObject.AddComponent<FogSettings>();
        // The camera and fog take the ambient color, so night fog is the same (0.1, 0.1, 0.3) as
        // its ambient light.
        fog.cameraAndFogColor = color;
        FogSettings.FogForPlatforms android = new FogSettings.FogForPlatforms();
        android.platforms = new[] { RuntimePlatform.Android };
        android.fogDensity = 0.01f;
        android.fogStartDistance = 12f;
        android.fogEndDistance = 15f;
        fog.settings = new[] { android };
        return root;
    }

    // ---- Characters ----

    /// <summary>
    /// The goat with its sounds and default look; Goat/Goat is one, and a screen that shows goats
    /// (gacha, free trial) can build its own under its parent.
    /// </summary>
    public static Goat BuildGoat(string name, Transform parent) {
        Goat goat = PrefabParts.Node<Goat>(name, parent);
        Transform t = goat.transform;
        // StateDurations and every sound are created fresh per call, so goats built for different
        // screens do not share them.
        goat.stateFixedUpdateDurations = new Character.StateDurations();
        // There are two jump sounds in an array; every other effect has one source, and all are
        // children of the goat.
        goat.jumpSfx = new[] { PrefabParts.Sound("Jump1", t), PrefabParts.Sound("Jump2", t) };
        goat.splashSfx = PrefabParts.Sound("Splash", t);
        goat.squishSfx = PrefabParts.Sound("Squish", t);
        goat.fallSfx = PrefabParts.Sound("Fall", t);
        goat.starveSfx = PrefabParts.Sound("Starve", t);
        goat.burnedSfx = PrefabParts.Sound("Burned", t);
        goat.superGoatSfx = PrefabParts.Sound("SuperGoat", t);
        // The default look is built as a child named DefaultGoat and referenced by
        // ViewReplacement. The registered skins are separate unparented looks.
        goat.gameObject.AddComponent<ViewReplacement>().viewReference = GoatLook("DefaultGoat", t);
        return goat;
    }

    /// <summary>
    /// A goat's look: GoatView with its effects spawner and bones, over a model whose Animator the
    /// goat turns and plays.
    /// </summary>
    static GameObject GoatLook(string name, Transform parent) {
        GoatView view = PrefabParts.Node<GoatView>(name, parent);
        view.vfxSpawner = view.gameObject.AddComponent<CharacterVfxSpawner>();
        // The Animator sits on the Model child, and the random idle, the body renderer and the
        // bones all hang off that model.
        view.animator = PrefabParts.Animator("Model", view.transform);
        view.animator.gameObject.AddComponent<GoatRandomIdleAnim>();
        Transform model = view.animator.transform;
        view.targetRenderer = PrefabParts.Node<MeshRenderer>("Body", model);
        // Each look gets three materials named after it: GoldenGoat gets GoldenGoat,
        // GoldenGoatBurnt and GoldenGoatSuper, and only the first goes on the renderer.
        view.targetRenderer.sharedMaterial = Mat(name);
        view.burntMat = Mat(name + "Burnt");
        view.superGoatMat = Mat(name + "Super");
        AttachToBones bones = view.gameObject.AddComponent<AttachToBones>();
        // The bone ids are head, neck and back, exactly the ids the registered hat parts use.
        bones.bones = new[] { Bone("head", model), Bone("neck", model), Bone("back", model) };
        return view.gameObject;
    }

    static AttachToBones.BoneKeyTransformPair Bone(string id, Transform model) {
        AttachToBones.BoneKeyTransformPair bone = new AttachToBones.BoneKeyTransformPair();
        bone.boneId = id;
        // Each bone is an empty child of the model, named after its id.
        bone.bone = PrefabParts.Node(id, model).transform;
        return bone;
    }

    static GameObject HatPart(string name, Transform parent, string boneId) {
        GoatItemToBone part = PrefabParts.Node<GoatItemToBone>(name, parent);
        part.boneId = boneId;
        return part.gameObject;
    }

    static GameObject EnemyPrefab<TView>(string name, DeathInfo.DeathBy deathBy, Enemy.MovementType moveType) where TView : CharacterView {
        Enemy enemy = PrefabParts.Node<Enemy>(name, null);
        // Every enemy gets its own duration objects, so the zeroed timings here do not touch other
        // characters.
        enemy.stateFixedUpdateDurations = new Character.StateDurations();
        // Hops on from each landing without a pause: its view takes a few still frames for stuck.
        enemy.stateFixedUpdateDurations.prepareForJump = 0;
        enemy.stateFixedUpdateDurations.prepareForJumpFlat = 0;
        enemy.enemyStateDurations = new Enemy.EnemyStateDurations();
        enemy.enemyStateDurations.idle = 0;
        enemy.aiParams = new Enemy.AI();
        enemy.moveType = moveType;
        enemy.deathBy = deathBy;
        // killPlayerState is Splat, the same value the block-drop storm view uses.
        enemy.killPlayerState = Goat.GoatState.Splat;
        enemy.collisionRadius = 0.4f;
        enemy.bounceSFX = new[] { PrefabParts.Sound("Bounce", enemy.transform) };
        enemy.splashSFX = PrefabParts.Sound("Splash", enemy.transform);
        // The view type is the generic argument (Boulder or LogEnemy), placed on a child named
        // View with its own effects spawner.
        TView view = PrefabParts.Node<TView>("View", enemy.transform);
        view.vfxSpawner = view.gameObject.AddComponent<CharacterVfxSpawner>();
        enemy.gameObject.AddComponent<ViewReplacement>().viewReference = view.gameObject;
        return enemy.gameObject;
    }

    // ---- Pickups and tiles ----

    /// <summary>A pickup named by its tileset id, its view a child (GrassPickupView for grass).</summary>
    static T PickupPrefab<T>(string id, Transform parent) where T : Pickup {
        T pickup = PrefabParts.Node<T>(id, parent);
        GameObject view = PrefabParts.Node("View", pickup.transform);
        // Only the grass view gets an Animator; every other pickup type falls to a plain
        // PickupView.
        if (pickup is GrassPickup) {
            GrassPickupView grass = view.AddComponent<GrassPickupView>();
            grass.animator = view.AddComponent<Animator>();
        } else {
            view.AddComponent<PickupView>();
        }
        // This expects Node<T> to have left a ViewReplacement on the pickup already, since it is
        // not added here as it is for goats and enemies.
        pickup.GetComponent<ViewReplacement>().viewReference = view;
        if (pickup is Springboard) {
            // Only springboards change disappearWhenCollected; every other pickup keeps its
            // default.
            pickup.disappearWhenCollected = false;
        }
        return pickup;
    }

    static TLogic TilePrefab<TLogic, TView>(string id) where TLogic : TileLogic where TView : TileView {
        TLogic tile = PrefabParts.Node<TLogic>(id, null);
        // The id is both the node name and tile.id, and these are the same strings ChunkPrefab
        // writes into TileReplacement.
        tile.id = id;
        PrefabParts.Node<TView>("View", tile.transform);
        return tile;
    }

    static Compare Condition(Compare.Operator op, int value) {
        Compare compare = new Compare();
        compare.op = op;
        compare.value = value;
        return compare;
    }

    /// <summary>Grass that is eaten (hidden) on the first landing, when the tile gives its grass.</summary>
    static GameObject GroundTile() {
        GroundTileLogic tile = TilePrefab<GroundTileLogic, GroundTileView>("ground");
        // Equal 1 holds only at exactly 1, while the view's conditions hold at 1 and above. At 0,
        // Grass shows and Eaten is hidden. At 1, the add-grass condition holds and the two
        // elements swap. At 2 and beyond, only the swap condition still holds.
        tile.scoreConditionToAddGrass = Condition(Compare.Operator.Equal, 1);
        GroundTileView view = tile.GetComponentInChildren<GroundTileView>(true);
        view.vfxSpawner = new TileVfxSpawner2();
        view.disableElement = new TileScoreDisableElement2();
        view.disableElement.element = PrefabParts.Node("Grass", view.transform);
        view.disableElement.scoreCondition = Condition(Compare.Operator.GreaterOrEqual, 1);
        view.enableElement = new TileScoreEnableElement2();
        view.enableElement.element = PrefabParts.Node("Eaten", view.transform);
        // Eaten starts inactive, the opposite of Grass.
        view.enableElement.element.SetActive(false);
        view.enableElement.scoreCondition = Condition(Compare.Operator.GreaterOrEqual, 1);
        return tile.gameObject;
    }

    /// <summary>Crumbles once landed on; its one piece swaps to a cracked material and drops.</summary>
    static GameObject FallingTile() {
        FallingTileLogic tile = TilePrefab<FallingTileLogic, FallingTileView>("falling");
        tile.scoreCondition = Condition(Compare.Operator.GreaterOrEqual, 1);
        FallingTileView view = tile.GetComponentInChildren<FallingTileView>(true);
        view.fallSfx = PrefabParts.Sound("Crumble", view.transform);
        FallingTileCrumbleView piece = PrefabParts.Node<FallingTileCrumbleView>("Piece", view.transform);
        // The piece is kinematic, so physics leaves it in place until something clears the flag.
        piece.gameObject.AddComponent<Rigidbody>().isKinematic = true;
        piece.swapMaterial = new SwapMaterial();
        piece.swapMaterial.targetRenderer = piece.gameObject.AddComponent<MeshRenderer>();
        // The renderer starts with Falling, and SwapMaterial holds FallingCracked as the material
        // to set.
        piece.swapMaterial.targetRenderer.sharedMaterial = Mat("Falling");
        piece.swapMaterial.materialToSet = Mat("FallingCracked");
        view.crumbleObjects = new[] { piece };
        return tile.gameObject;
    }

    /// <summary>
    /// Strikes in its perform phase; the bolt shows while it strikes. The block-drop variant drops
    /// a block instead, which knocks a goat back flailing while it rests and squashes it otherwise.
    /// </summary>
    static GameObject StormTile(bool blockDrop) {
        // Built without TilePrefab: the node name tells the variants apart, but tile.id is storm
        // for both.
        StormTileLogic tile = PrefabParts.Node<StormTileLogic>(blockDrop ? "block_drop_storm" : "storm", null);
        tile.id = "storm";
        // This reads a PeriodicComponent that Node<StormTileLogic> is expected to have added,
        // since it is not added here.
        PeriodicComponent periodic = tile.GetComponent<PeriodicComponent>();
        // Each Duration is a base value and a random increase: initial delay (0, 2), cast (1, 0),
        // perform (0.5, 0), cooldown (2, 1). Cast and perform have no random part.
        periodic.initialDelay = Duration(0f, 2f);
        periodic.cast = Duration(1f, 0f);
        periodic.perform = Duration(0.5f, 0f);
        periodic.cooldown = Duration(2f, 1f);
        if (blockDrop) {
            BlockToyStormTileView view = PrefabParts.Node<BlockToyStormTileView>("View", tile.transform);
            view.killPlayerState = Goat.GoatState.Splat;
            view.blockDrop = PrefabParts.Node<BlockDrop>("Block", view.transform);
            view.blockDrop.speed = 8f;
            view.blockDrop.waitTime = 1f;
            // Shown from each cast, it drops in 0.5 s and rests through the perform phase.
            PeriodicToggleElement drop = new PeriodicToggleElement();
            drop.elementToToggle = view.blockDrop.gameObject;
            // Only enableOn is set, so the element's other settings keep their defaults.
            drop.enableOn = PeriodicToggleElement.Phase.Cast;
            view.periodicToggleElements = new[] { drop };
        } else {
            StormTileView view = PrefabParts.Node<StormTileView>("View", tile.transform);
            PeriodicToggleElement bolt = new PeriodicToggleElement();
            // The Bolt child's toggle sets no phase, so it runs on the PeriodicToggleElement
            // defaults.
            bolt.elementToToggle = PrefabParts.Node("Bolt", view.transform);
            view.periodicToggleElements = new[] { bolt };
        }
        return tile.gameObject;
    }

    static PeriodicComponent.Duration Duration(float baseValue, float rndIncrease) {
        PeriodicComponent.Duration duration = new PeriodicComponent.Duration();
        duration.baseValue = baseValue;
        duration.rndIncrease = rndIncrease;
        return duration;
    }

    // ---- Chunks ----

    static Chunk ChunkPrefab(string[] layout) {
        Chunk chunk = PrefabParts.Node<Chunk>(layout[0], null);
        chunk.difficultyId = layout[1];
        // Mirroring needs exactly "m" in field 2. First-chunk status comes from the difficulty id
        // being start, not from the chunk's position in the table.
        chunk.canBeMirrored = layout[2] == "m";
        chunk.canBeFirstChunk = layout[1] == "start";
        // The loops run to Chunk.sizeLeft and Chunk.sizeRight, so each layout needs at least that
        // many rows after its three header fields and that many characters per row; otherwise
        // indexing throws.
        for (int z = 0; z < Chunk.sizeLeft; z++) {
            for (int x = 0; x < Chunk.sizeRight; x++) {
                char c = layout[3 + z][x];
                // For example, x 2 and z 1 give local (2, 3, 1): each step in x or z raises the
                // tile by one unit.
                Vector3 at = new Vector3(x, x + z, z);
                TileReplacement tile = PrefabParts.Node<TileReplacement>("Tile", chunk.transform);
                // Every character not named in the chain, including '.' and the pickup letters,
                // gives a ground tile.
                tile.id = c == 'f' ? "falling" : c == 's' ? "storm" : c == 'w' ? "water" : c == 'o' ? "obstacle" : "ground";
                tile.transform.localPosition = at;
                // Pickups are built inline with PickupPrefab under the chunk rather than loaded
                // from the Pickups/ paths, and they take the same position as their tile.
                Pickup pickup = c == 'c' ? PickupPrefab<CoinPickup>("coin", chunk.transform)
                    : c == 't' ? PickupPrefab<GrassPickup>("tall_grass", chunk.transform)
                    : c == 'u' ? PickupPrefab<SuperGoatPickup>("super_goat", chunk.transform)
                    : c == 'b' ? (Pickup)PickupPrefab<Springboard>("springboard", chunk.transform) : null;
                if (pickup != null) {
                    pickup.transform.localPosition = at;
                }
            }
        }
        return chunk;
    }

    /// <summary>
    /// Weights over altitude 0 to 100: easy chunks dominate low and thin out, crumbling and
    /// obstacle chunks come in from the start, water and storm from about altitude 15.
    /// </summary>
    static GameObject DifficultyPrefab() {
        global::ChunkDifficulty difficulty = PrefabParts.Node<global::ChunkDifficulty>("ChunkDifficulty", null);
        // There is one curve per difficulty id the chunks use. Start has a single key, so its
        // weight is 1 at every altitude. Keyframes built from time and value have zero tangents
        // and ease between keys, so easy at key time 0.5 evaluates to 0.65, halfway between 1 and
        // 0.3.
        difficulty.difficultyCurves = new[] {
            Curve("start", new Keyframe(0f, 1f)),
            Curve("easy", new Keyframe(0f, 1f), new Keyframe(1f, 0.3f)),
            Curve("medium", new Keyframe(0f, 0f), new Keyframe(0.3f, 1f)),
            Curve("hard", new Keyframe(0.15f, 0f), new Keyframe(0.6f, 1f)),
        };
        return difficulty.gameObject;
    }

    /// <summary>
    /// scaleMin 0 and scaleMax 100 are the same for every curve, so all four share one altitude
    /// range.
    /// </summary>
    static global::ChunkDifficulty.DifficultyData Curve(string id, params Keyframe[] keys) {
        global::ChunkDifficulty.DifficultyData data = new global::ChunkDifficulty.DifficultyData();
        data.id = id;
        data.altitudeDistribution = new AnimationCurve(keys);
        data.scaleMin = 0;
        data.scaleMax = 100;
        return data;
    }
}

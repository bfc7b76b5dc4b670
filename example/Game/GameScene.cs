using System;
using System.Collections.Generic;
using System.Linq;
using Assets.BravoVio.StackEyes.Scripts.Gameplay.Game.Common;
using BravoVio.StackEyes.Common;
using BravoVio.StackEyes.Gameplay;
using BravoVio.StackEyes.Gameplay.Common.Math;
using BravoVio.StackEyes.Gameplay.Controllers;
using BravoVio.StackEyes.Gameplay.Effects;
using BravoVio.StackEyes.Gameplay.Game.Common;
using BravoVio.StackEyes.Gameplay.Game.Player;
using BravoVio.StackEyes.Gameplay.Game.Stack;
using BravoVio.StackEyes.Gameplay.Game.Stack.Containers;
using BravoVio.StackEyes.Gameplay.Game.Stack.Obstacles;
using BravoVio.StackEyes.Gameplay.Game.Stack.Scalers;
using BravoVio.StackEyes.Gameplay.Game.Stack.Spawners;
using BravoVio.StackEyes.Gameplay.Input;
using BravoVio.StackEyes.Gameplay.Sound;
using UnityEngine;

namespace StackEyes.Example {
    /// <summary>
    /// The game scene as the engine's scene file holds it: objects, components and serialized
    /// values, with blank placeholder sprites. Everything is woken together once it is set up.
    /// </summary>
    public class GameScene {
        public GameObject Root;
        public Collider2D Ground;
        public PlayerController Player;
        public JumpController Jump;
        public InputController Input;
        public StackController Stack;
        public StackHeightController Height;
        public StackUpController StackUp;
        public StackDepthController Depth;
        public JumpOverController JumpOver;
        public SpawnController Spawn;
        public UniformGroupSpawner ObjectSpawner;
        public ListStoneContainer Stones;
        public PooledObjectContainer Balls;
        public PooledObjectContainer Coins;
        public ScoreController Score;
        public GameplayController Gameplay;
        public SoundController Sound;
        public FireworksLauncher PerfectFireworks;
        public FireworksLauncher ExtraFireworks;
        public FireworksLauncher HighscoreFireworks;

        public static Sprite BlankSprite(string name) {
            var sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            return sprite;
        }

        private static ExtendedValueController Curve(params (int index, float value)[] keys) {
            return new ExtendedValueController().Set("keys", keys.Select(k => new ExtendedValueController.Key { index = k.index, value = k.value }).ToList());
        }

        private static ExtendedRangeController Range(float left, float right) {
            return new ExtendedRangeController().Set("leftBound", Curve((0, left))).Set("rightBound", Curve((0, right)));
        }

        private static ValueController Line(float start, float end, int duration) {
            return new ValueController().Set("startValue", start).Set("endValue", end).Set("duration", duration);
        }

        private GameObject Child(string name, Vector3 position = default) {
            var go = new GameObject(name);
            go.transform.SetParent(Root.transform);
            go.transform.position = position;
            return go;
        }

        /// <summary>A prefab of a piece moving along its path: a kinematic body, its collider and the given components.</summary>
        private static GameObject Piece(string name, bool reversible, params System.Type[] components) {
            var piece = Host.Prefab(name);
            piece.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            foreach (var type in components)
                piece.AddComponent(type);
            piece.GetComponent<Movable>().Set("reversible", reversible);
            return piece;
        }

        private static GameObject StonePrefab(string name, bool fragile) {
            var stone = Piece(name, true, typeof(BoxCollider2D), typeof(Stone), typeof(RandomSpriteCollectionInitializer), typeof(StoneShine));
            //saved inactive: the container gives it its sprites before it is first enabled
            stone.SetActive(false);
            stone.GetComponent<BoxCollider2D>().size = new Vector2(2, 0.5f);
            var shine = new GameObject("Shine");
            shine.transform.SetParent(stone.transform);
            shine.transform.localPosition = new Vector3(0.6f, 0.1f, 0);
            stone.GetComponent<StoneShine>().Set("shine", shine.transform);
            if (fragile)
                stone.AddComponent<FragileStone>().Set("crashedColliderSize", new Vector2(2, 0.25f)).Set("crashedColliderOffset", new Vector2(0, -0.125f));
            return stone;
        }

        private SpawnerConfig Config(ObjectContainer container, ExtendedRangeController extraHeight) {
            return new SpawnerConfig()
                .Set("minHeightSpeedRange", Range(2, 3))
                .Set("maxHeightSpeedRange", Range(3, 4))
                .Set("extraHeightRange", extraHeight)
                .Set("container", container)
                .Set("stackController", Stack);
        }

        private T Spawner<T>(string name, SpawnerConfig config) where T : Spawner {
            return Child(name).AddComponent<T>().Set("spawner", config);
        }

        private FireworksLauncher Fireworks(string name) {
            var effect = Child(name + "Effect");
            effect.SetActive(false);
            return Child(name).AddComponent<FireworksLauncher>().Set("effect", effect);
        }

        /// <summary>One entry a sound type: three blank clips named after it, three pitches.</summary>
        private static List<SoundData> Sounds() {
            return Enum.GetValues(typeof(SoundData.SoundTypeEnum)).Cast<SoundData.SoundTypeEnum>().Select(type => new SoundData()
                .Set("type", type)
                .Set("clips", Enumerable.Range(0, 3).Select(i => new AudioClip { name = type + "_" + i }).ToArray())
                .Set("pitches", new[] { 1f, 1.1f, 1.2f })).ToList();
        }

        public static GameScene Build() {
            var scene = new GameScene { Root = new GameObject("Game") };
            scene.Root.SetActive(false);
            scene.Populate();
            scene.Root.SetActive(true);
            return scene;
        }

        private void Populate() {
            Host.Layers["Layer4"] = 4;
            var ground = Child("Ground", new Vector3(0, -0.5f, 0)).AddComponent<BoxCollider2D>();
            ground.size = new Vector2(20, 1);
            Ground = ground;

            var player = Child("Player", new Vector3(0, 0.5f, 0));
            player.AddComponent<BoxCollider2D>();
            player.AddComponent<Animator>();
            //the player's checker hears each contact before the ground checker added after it
            var checker = player.AddComponent<CollisionChecker>();
            Player = player.AddComponent<PlayerController>();
            player.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezePositionX | RigidbodyConstraints2D.FreezeRotation;
            Jump = player.GetComponent<JumpController>();
            Input = Child("Input").AddComponent<InputController>();
            player.AddComponent<FearController>().Set("animator", player.GetComponent<Animator>()).Set("playerController", Player);
            Player.Set("safeCollisionMargin", -0.2f).Set("collisionForce", 5f).Set("rotationForce", 2f)
                .Set("collisionChecker", checker).Set("playerDefaultSize", new Vector2(1, 1));

            var stack = Child("Stack");
            Stack = stack.AddComponent<StackController>();
            Height = stack.AddComponent<StackHeightController>();
            StackUp = stack.AddComponent<StackUpController>();
            Depth = stack.AddComponent<StackDepthController>().Set("minDepth", 0f).Set("maxDepth", 1f).Set("dDepth", 0.4f);
            JumpOver = stack.AddComponent<JumpOverController>();
            Spawn = stack.AddComponent<SpawnController>();
            var freezer = stack.AddComponent<StoneFreezer>().Set("delay", 1f);
            Stack.Set("activeStonesLimit", 5).Set("spawnController", Spawn).Set("stoneFreezer", freezer);
            Height.Set("heightMargin", 0f).Set("stackController", Stack).Set("stackUpController", StackUp);
            StackUp.Set("centerX", 0f).Set("maxOffset", 0.6f).Set("perfectOffset", 0.15f).Set("playerController", Player);
            JumpOver.Set("jumpOverPointX", 0.5f).Set("spawnController", Spawn);

            Jump.Set("minFreeFallHoldDuration", 0.2f).Set("maxStrongFallHoldDuration", 0.15f).Set("jumpVelocity", 6f)
                .Set("extraJumpVelocity", Line(9, 12, 10)).Set("flyVelocity", 2f).Set("minFlyAllowedVelocity", 1f)
                .Set("maxFlyDuration", 0.5f).Set("minFreeFallVelocity", -2f).Set("maxFreeFallVelocity", 0f)
                .Set("simpleFallMultiplayer", 1.5f).Set("softFallMultiplayer", 0.5f).Set("strongFallMultiplayer", 3f)
                .Set("input", Input).Set("groundChecker", player.AddComponent<CollisionChecker>()).Set("stackController", Stack);

            var provider = Child("Sprites").AddComponent<SpriteCollectionProvider>();
            provider.Set("collections", Enumerable.Range(0, 2).Select(c => new SpriteCollection {
                Sprites = Enumerable.Range(0, 3).Select(i => BlankSprite("stone" + c + "_" + i)).ToList()
            }).ToList());
            Stones = Child("Stones").AddComponent<ListStoneContainer>()
                .Set("templates", new[] { StonePrefab("Stone", false), StonePrefab("FragileStone", true) })
                .Set("provider", provider).Set("shineTarget", player.transform);
            var startStones = Child("StartStones").AddComponent<ListStoneContainer>()
                .Set("templates", new[] { StonePrefab("StartStone", false) })
                .Set("provider", provider).Set("shineTarget", player.transform);
            var ball = Piece("Ball", false, typeof(CircleCollider2D), typeof(Obstacle));
            ball.GetComponent<CircleCollider2D>().radius = 0.4f;
            Balls = Child("Balls").AddComponent<PooledObjectContainer>().Set("templates", new[] { ball }).Set("poolSize", 5);

            var coin = Host.Prefab("Coin");
            coin.AddComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeAll;
            coin.AddComponent<CircleCollider2D>().radius = 0.25f;
            coin.AddComponent<Animator>();
            coin.AddComponent<CurrencyController>().Set("maxCollidingObjectsCount", 2);
            Coins = Child("Coins").AddComponent<PooledObjectContainer>().Set("templates", new[] { coin }).Set("poolSize", 5);

            var noExtraHeight = Range(0, 0);
            var scaler = Child("Scaler").AddComponent<ItemScaler>().Set("scale", new FloatRange(1, 1));
            var stoneGroup = Spawner<SimpleGroupSpawner>("StoneSpawner", Config(Stones, noExtraHeight).Set("itemScaler", scaler))
                .Set("spawnInterval", Curve((0, 0))).Set("spawnProbability", Curve((0, 1)));
            var ballGroup = Spawner<SimpleGroupSpawner>("BallSpawner", Config(Balls, Range(0, 0.3f)))
                .Set("spawnInterval", Curve((0, 2))).Set("spawnProbability", Curve((0, 0), (3, 1)));
            ObjectSpawner = Child("ObjectSpawner").AddComponent<UniformGroupSpawner>()
                .Set("spawners", new GroupSpawner[] { stoneGroup, ballGroup })
                .Set("spawnInterval", Curve((0, 0))).Set("spawnProbability", Curve((0, 1)));
            Spawn.Set("centerX", 0f).Set("leftBound", Line(-4, -5, 20)).Set("rightBound", Line(4, 5, 20))
                .Set("numOfExtraStones", 3).Set("numOfStandardStones", 2).Set("extraStoneSpawnInterval", 0.5f)
                .Set("objectSpawner", ObjectSpawner)
                .Set("startSpawner", Spawner<SimpleSpawner>("StartSpawner", Config(startStones, noExtraHeight)))
                .Set("continueSpawner", Spawner<SimpleSpawner>("ContinueSpawner", Config(startStones, noExtraHeight)))
                .Set("extraSpawner", Spawner<ExtraSpawner>("ExtraSpawner", Config(Stones, noExtraHeight)))
                .Set("heightController", Height).Set("depthController", Depth).Set("playerController", Player)
                .Set("stackController", Stack).Set("jumpController", Jump);

            Score = stack.AddComponent<ScoreController>().Set("jumpOverController", JumpOver);
            PerfectFireworks = Fireworks("PerfectFireworks");
            ExtraFireworks = Fireworks("ExtraFireworks");
            HighscoreFireworks = Fireworks("HighscoreFireworks");
            Gameplay = Child("Gameplay").AddComponent<GameplayController>()
                .Set("coinChance", 0.5f).Set("coinOffset", new Vector3(0, 0.6f, 0)).Set("coinContainer", Coins)
                .Set("stackController", Stack).Set("heightController", Height).Set("stackUpController", StackUp)
                .Set("spawnController", Spawn).Set("scoreController", Score).Set("playerController", Player)
                .Set("jumpController", Jump).Set("perfectFireworksLauncher", PerfectFireworks)
                .Set("extraFireworksLauncher", ExtraFireworks).Set("highscoreFireworksLauncher", HighscoreFireworks);
            var sounds = Child("Sounds");
            Sound = sounds.AddComponent<SoundController>().Set("sofyFlyDelay", 0.1f)
                .Set("soundPlayer", sounds.AddComponent<SoundPlayer>().Set("sounds", Sounds()))
                .Set("gameplayController", Gameplay).Set("playerController", Player).Set("jumpController", Jump)
                .Set("scoreController", Score).Set("groundCollisionChecker", ground.gameObject.AddComponent<CollisionChecker>())
                .Set("perfectFireworksLauncher", PerfectFireworks).Set("extraFireworksLauncher", ExtraFireworks)
                .Set("highscoreFireworksLauncher", HighscoreFireworks);
        }
    }
}

/*
 * Runs the gameplay controllers on a built game scene and checks what they produce. Sounds are
 * caught through the static AudioSource.Played event as clip name and pitch, alongside score,
 * multiplier, height, spawned pieces and player death. The gameplay tests call Build first and
 * then raise events, tap, or make and break contacts through Host. RoundTests instead runs the
 * example program with Console output captured and checks the order of its "[game]" lines.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BravoVio.StackEyes.Gameplay.Game.Stack.Obstacles;
using BravoVio.StackEyes.Gameplay.Sound;
using H.Common;
using H.Framework;
using StackEyes.Example;
using UnityEngine;
using Xunit;
using State = BravoVio.StackEyes.Gameplay.Game.Player.JumpController.StateEnum;

namespace StackEyes.Tests {
    /// <summary>The controllers, the sound and the round, on the same game scene.</summary>
    public partial class GameplayTests {
        private readonly List<string> played = new List<string>();

        private void OnPlayed(AudioSource source) {
            played.Add(source.clip.name + "@" + source.pitch.ToString("0.0"));
        }

        /// <summary>The sounds the action makes by the end of the next frame, without their numbers.</summary>
        private List<string> Sounds(Action action) {
            played.Clear();
            AudioSource.Played += OnPlayed;
            action();
            Host.Frame();
            AudioSource.Played -= OnPlayed;
            return played.Select(p => p.Substring(0, p.IndexOf('_'))).ToList();
        }

        [Fact]
        public void EachEventPlaysItsSound() {
            Build();
            var ball = scene.Balls.Create(0).GetComponent<Collider2D>();
            var events = new List<(Action, string)> {
                (() => scene.Jump.OnStateChanged?.Invoke(State.Jumping), "SimpleJump"),
                (() => scene.Jump.OnStateChanged?.Invoke(State.ExtraJumping), "ExtraJump"),
                (() => scene.Jump.OnStateChanged?.Invoke(State.SimpleFalling), "SimpleFall"),
                (() => scene.Jump.OnStateChanged?.Invoke(State.StrongFalling), "StrongFall"),
                (() => scene.Jump.OnStateChanged?.Invoke(State.SoftFalling), "SoftFall"),
                (() => scene.Gameplay.OnCorrectStackUp?.Invoke(), "CorrectStackUp"),
                (() => scene.Gameplay.OnPerfectStackUp?.Invoke(), "PerfectStackUp"),
                (() => scene.Gameplay.OnExtraStackUp?.Invoke(), "ExtraStackUp"),
                (() => scene.Gameplay.OnWrongStackUp?.Invoke(), "WrongStackUp"),
                (() => scene.Gameplay.OnObstacleHit?.Invoke(), "ObstacleHit"),
                (() => scene.Gameplay.OnFragileCrash?.Invoke(), "FragileHit"),
                (() => scene.Gameplay.OnSpikyStoneHit?.Invoke(), "SpikyHit"),
                (() => scene.Gameplay.OnBallHit?.Invoke(), "BallHit"),
                (() => scene.Gameplay.OnCurrencyCollected?.Invoke(), "CollectCoin"),
                (() => scene.Score.OnScoreUpdated?.Invoke(), "IncreaseScore"),
                (() => scene.Score.OnHighScoreReached?.Invoke(), "HighscoreFirework ReachHighscore"),
                (scene.PerfectFireworks.Launch, "PerfectFirework"),
                (scene.ExtraFireworks.Launch, "ExtraFirework"),
                (scene.HighscoreFireworks.Launch, "HighscoreFirework"),
                (() => Host.Contact(ball, scene.Ground), "GroundCollision"),
            };

            // Each event is checked alone; the high score event plays two clips, joined in play
            // order.
            foreach (var (raise, sound) in events)
                Assert.Equal(sound, string.Join(" ", Sounds(raise)));
            // The player touching the ground from rest plays nothing.
            Assert.Empty(Sounds(() => Host.Contact(PlayerCollider, scene.Ground)));
            scene.Sound.enabled = false;
            // With the SoundController disabled, none of the events makes a sound.
            Assert.Empty(events.SelectMany(e => Sounds(e.Item1)));
        }

        [Fact]
        public void LandingsSoundByTheJumpState() {
            Build();
            Assert.Equal(new[] { "SimpleJump", "SimpleFall", "SimpleLanding" }, Sounds(() => {
                Tap();
                FramesUntil(() => scene.Jump.State == State.SimpleFalling);
                Host.Contact(PlayerCollider, scene.Ground);
            }));
            Assert.Equal(new[] { "SimpleJump", "StrongFall", "StrongLanding" }, Sounds(() => {
                Tap();
                Tap();
                // The player is already on the ground from the block before, so it is separated
                // first for the contact to count as a new landing.
                Host.Separate(PlayerCollider, scene.Ground);
                Host.Contact(PlayerCollider, scene.Ground);
            }));
            Assert.Equal(new[] { "SimpleJump", "SoftFly", "SoftFall", "SoftLanding" }, Sounds(() => {
                Input.Press();
                FramesUntil(() => scene.Jump.State == State.SoftFalling);
                Input.Release();
                Host.Separate(PlayerCollider, scene.Ground);
                Host.Contact(PlayerCollider, scene.Ground);
            }));
            // Ending the press as soon as SoftFlying is reached plays no SoftFly, even over ten
            // more frames.
            Assert.DoesNotContain("SoftFly", Sounds(() => {
                Input.Press();
                FramesUntil(() => scene.Jump.State == State.SoftFlying);
                Input.Release();
                Host.Frames(10);
            }));
            scene.Player.Die();
            Assert.Equal(new[] { "DeadPlayerCollision" }, Sounds(() => Host.Contact(PlayerCollider, scene.Ground)));
        }

        [Fact]
        public void ClipsAndPitchesFollowTheirOrder() {
            Build();
            // soundPlayer is private, so it is read by reflection.
            var player = (SoundPlayer)typeof(SoundController).GetField("soundPlayer", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(scene.Sound);
            // Finds the first of indices 0 to 29 whose sound is WrongStackUp and sets its
            // pitchOrder to 1. The expectations show this runs its pitches down, 1.2, 1.1, 1.0,
            // while CorrectStackUp keeps running up.
            player.GetSound(Enumerable.Range(0, 30).First(i => player.GetSound(i).Type == SoundData.SoundTypeEnum.WrongStackUp)).Set("pitchOrder", 1);

            played.Clear();
            AudioSource.Played += OnPlayed;
            for (int i = 0; i < 4; i++) {
                scene.Gameplay.OnCorrectStackUp();
                scene.Gameplay.OnWrongStackUp();
                Host.Frame();
            }
            AudioSource.Played -= OnPlayed;
            // Clips cycle 0, 1, 2 and back to 0, and the pitch restarts with them, so the fourth
            // play repeats the first.
            Assert.Equal(new[] { "CorrectStackUp_0@1.0", "CorrectStackUp_1@1.1", "CorrectStackUp_2@1.2", "CorrectStackUp_0@1.0" }, played.Where(p => p.StartsWith("Correct")));
            Assert.Equal(new[] { "WrongStackUp_0@1.2", "WrongStackUp_1@1.1", "WrongStackUp_2@1.0", "WrongStackUp_0@1.2" }, played.Where(p => p.StartsWith("Wrong")));
        }

        [Fact]
        public void PerfectStreakRaisesTheMultiplierAndRestartsItsPitches() {
            Build();
            var perfectPitches = new List<string>();
            AudioSource.Played += OnPlayed;

            foreach (var x in new[] { 0f, 0.1f, 0.3f, 0f })
                LandOn(StartStone(x));
            Host.Frame();
            AudioSource.Played -= OnPlayed;

            Assert.Equal(new[] { "PerfectStackUp_0@1.0", "PerfectStackUp_1@1.1", "PerfectStackUp_2@1.0" }, played.Where(p => p.StartsWith("PerfectStackUp")));
            // Per landing: 2 and 3 for the first two perfects, 1 for the 0.3 landing that breaks
            // the streak, and 2 for the perfect after it. The same break restarts the perfect
            // pitch at 1.0.
            Assert.Equal(2 + 3 + 1 + 2, scene.Score.Score);
            Assert.Equal(2, scene.Score.Multiplier);
            Assert.True(Field(scene.PerfectFireworks, "effect") is GameObject effect && effect.activeSelf);
        }

        [Fact]
        public void HighScoreIsReachedOnceARoundPastTheEarlierBest() {
            Build();
            int reached = 0;
            scene.Score.OnHighScoreReached += () => reached++;
            LandOn(StartStone(0.3f));
            scene.JumpOver.OnJumpedOver();
            // Landing plus one jump-over makes 2, passing the earlier best once.
            Assert.Equal(new[] { 2, 1 }, new[] { scene.Score.Score, reached });
            Assert.True(((GameObject)Field(scene.HighscoreFireworks, "effect")).activeSelf);

            HFramework.Scenes.LoadScene("Game");
            Host.Frame();
            // After the reload the first handler no longer counts, so scene.Score is a new object
            // and needs its own handler.
            scene.Score.OnHighScoreReached += () => reached++;
            scene.JumpOver.OnJumpedOver();
            scene.JumpOver.OnJumpedOver();
            // Two jump-overs reach 2, only equal to the best, so nothing fires. The next two take
            // the score to 4 and fire it once.
            Assert.Equal(1, reached);
            scene.JumpOver.OnJumpedOver();
            scene.JumpOver.OnJumpedOver();

            Assert.Equal(new[] { 4, 2 }, new[] { scene.Score.Score, reached });
        }

        [Fact]
        public void ExtraStoneMakesTheNextJumpExtraInsteadOfANewPiece() {
            Build();
            int extras = 0;
            scene.Gameplay.OnExtraStackUp += () => extras++;
            var stone = StartStone(0.3f);
            stone.MakeExtraJumpable();
            // Pieces made while setting up are cleared, so created shows only what the landing and
            // tap make.
            created.Clear();

            LandOn(stone);
            Tap();

            Assert.Equal(1, extras);
            Assert.Empty(created);
            Assert.True(((GameObject)Field(scene.ExtraFireworks, "effect")).activeSelf);
            Assert.Equal(State.ExtraJumping, scene.Jump.State);
        }

        [Fact]
        public void WrongStackUpDropsTheHeightAndBringsTheNextPiece() {
            Build();
            LandOn(StartStone(0));
            var top = scene.Stack.GetCurrentStone();
            created.Clear();

            LandOn(StartStone(1f));

            // After the perfect landing (score 2), the wrong one at offset 1 adds nothing, drops
            // the multiplier to 1 and the height to 0.5, and brings one new piece; the stone below
            // stays alive.
            Assert.Equal(0.5f, scene.Height.Height, 3);
            Assert.Single(created);
            Assert.Equal(2, scene.Score.Score);
            Assert.Equal(1, scene.Score.Multiplier);
            Assert.False(top.Dead);
        }

        [Theory]
        [InlineData("Stone", "OnSpikyStoneHit", true)]
        [InlineData("FragileStone", "OnFragileCrash", false)]
        [InlineData("Ball", "OnBallHit", true)]
        public void HitsAreNamedByWhatHitThePlayer(string piece, string hit, bool dies) {
            Build();
            var named = new List<string>();
            foreach (var name in new[] { "OnSpikyStoneHit", "OnFragileCrash", "OnBallHit", "OnObstacleHit" }) {
                var field = scene.Gameplay.GetType().GetField(name);
                // The four public UnityAction fields are replaced with recorders, so only the name
                // of the one raised is kept.
                field.SetValue(scene.Gameplay, (UnityEngine.Events.UnityAction)(() => named.Add(name)));
            }
            // Stones are made from indices 0 to 29 until one is named piece + "(", so "Stone("
            // picks a plain stone and never "FragileStone(".
            var obstacle = piece == "Ball" ? scene.Balls.Create(0) : Enumerable.Range(0, 30).Select(scene.Stones.Create).First(s => s.name.StartsWith(piece + "("));
            obstacle.SetActive(true);
            obstacle.transform.position = new Vector3(0.5f, 0.5f, 0);
            int spawned = 0;
            scene.Spawn.OnStoneCreated += _ => spawned++;
            scene.Spawn.OnObstacleCreated += _ => spawned++;

            Host.Contact(PlayerCollider, obstacle.GetComponent<Collider2D>());

            Assert.Equal(new[] { hit }, named);
            // Only the fragile crash goes on to spawn a piece; OnObstacleHit is raised in none of
            // these cases.
            Assert.Equal(dies ? 0 : 1, spawned);
            Assert.Equal(dies, scene.Player.Dead);
        }

        [Fact]
        public void CollectedCoinAddsOneSoftCurrency() {
            Build();
            // A chance of 1 puts a coin on the start stone.
            scene.Gameplay.Set("coinChance", 1f);
            int collected = 0;
            scene.Gameplay.OnCurrencyCollected += () => collected++;
            var stone = StartStone(0);
            Host.Frame();
            // After one frame the coin is found by its 2D position, 0.6 above the stone.
            var coin = scene.Coins.GetComponentsInChildren<CurrencyController>().First(c => (Vector2)c.transform.position == (Vector2)stone.transform.position + new Vector2(0, 0.6f));

            Host.Contact(coin.GetComponent<Collider2D>(), PlayerCollider);

            Assert.Equal(1, collected);
            Assert.Equal(1, HCommon.Shop.GetCurrency(CurrencyType.Soft));
        }
    }

    public class RoundTests : GameTest {
        [Fact]
        public void ExampleRoundStacksCollectsJumpsOverAndEndsWithADeath() {
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            try {
                Program.Main();
            } finally {
                // Console output is restored even if the example throws.
                Console.SetOut(console);
            }
            var lines = output.ToString().Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith("[game]")).ToList();

            int Index(string text) => lines.FindIndex(l => l.Contains(text));
            // Index gives -1 for a missing line, so InRange(Index(a), 0, Index(b)) needs a to be
            // present and not after b.
            Assert.InRange(Index("app initialised"), 0, Index("scene loaded: Game"));
            Assert.InRange(Index("stack-up: "), Index("scene loaded"), Index("player: Dead"));
            Assert.Contains("[game] coin collected, counter 1", lines);
            Assert.InRange(Index("score "), 0, Index("jumped over an obstacle"));
            int death = Index("player: Dead");
            // The line right after the death is the spiky hit at volume 0.50 and pitch 1.00.
            Assert.Equal("[game] sound SpikyHit_0 volume 0.50 pitch 1.00", lines[death + 1]);
            Assert.Single(lines, l => l.Contains("DeadPlayerCollision"));
            // Nothing spawns after the death, and the round-over line ends the output.
            Assert.DoesNotContain(lines.Skip(death), l => l.Contains("spawned"));
            Assert.StartsWith("[game] round over", lines.Last());
        }
    }
}

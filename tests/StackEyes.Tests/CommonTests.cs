/*
 * Tests the HCommon services on a started app. StartApp builds the app object; the tests then
 * drive the shop, save and social controllers, the profile and statistics saves, the soft currency
 * counter, the sprite cache, the date helper and AutoRotate directly, advancing frames with
 * Host.Frame or Host.Frames. Config changes the app must see, such as a vanity shop, the currency
 * icon or the Facebook user, are made before StartApp. Saved state is checked by reading it back
 * through HFramework.PlayerSave.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Threading;
using Facebook.Unity;
using H.Common;
using H.Common.Analytics;
using H.Common.Utils;
using H.Framework;
using H.Framework.PlayerSave;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace StackEyes.Tests {
    public class CommonTests : GameTest {
        [Fact]
        public void AppStartRegistersControllersAndLoadsTheStartupSceneOnce() {
            int appInits = 0;
            var scenes = new List<string>();
            HCommon.App.OnAppInit += () => appInits++;
            // Host.SceneLoaded is static, so the handler is removed again after the three frames
            // and later tests don't add to this list.
            Host.SceneLoaded += scenes.Add;

            var app = StartApp();
            Host.Frames(3);
            Host.SceneLoaded -= scenes.Add;

            Assert.Same(app.GetComponent<ShopController>(), HCommon.Shop);
            Assert.Same(app.GetComponent<SaveController>(), HCommon.Save);
            Assert.Same(app.GetComponent<SocialController>(), HCommon.Social);
            Assert.NotNull(HCommon.Save.GetGameWallet());
            Assert.Equal(1, appInits);
            // Three frames load Game exactly once, and the StartupSceneLoader is gone from the app
            // object afterwards.
            Assert.Equal(new[] { "Game" }, scenes);
            Assert.Null(app.GetComponent<StartupSceneLoader>());
            Assert.True(app.activeInHierarchy);
        }

        [Fact]
        public void NewProfileGetsAnAvatarAndNicknameAndIsSaved() {
            StartApp();
            string path = SavePathBuilder.BuildPath(HFramework.Auth.CurrentUser.UId);

            var profile = HCommon.Save.GetPlayerProfile(path);

            // avatarUrl holds an index into config.Avatars as text, so it must parse to 0 through
            // Count - 1.
            Assert.InRange(int.Parse(profile.avatarUrl), 0, config.Avatars.Count - 1);
            Assert.Contains(profile.displayName, config.Nicknames);
            // Reading the save at the same path, with a fresh instance as the default, proves the
            // generated profile was written and not only returned.
            var saved = HFramework.PlayerSave.GetSave(path, ScriptableObject.CreateInstance<PlayerProfileSave>());
            Assert.Equal(profile.displayName, saved.displayName);
            Assert.Equal(profile.avatarUrl, saved.avatarUrl);
        }

        [Fact]
        public void SignedInOrNamedProfileIsLeftAsItIs() {
            StartApp();
            var signedIn = ScriptableObject.CreateInstance<PlayerProfileSave>();
            signedIn.isSignedIn = true;
            HFramework.PlayerSave.SetSave("signed", signedIn);
            var named = ScriptableObject.CreateInstance<PlayerProfileSave>();
            named.displayName = "Mine";
            HFramework.PlayerSave.SetSave("named", named);

            // A signed-in profile is not given a nickname, and a named one keeps its name and gets
            // no avatar.
            Assert.Null(HCommon.Save.GetPlayerProfile("signed").displayName);
            Assert.Equal("Mine", HCommon.Save.GetPlayerProfile("named").displayName);
            Assert.Null(HCommon.Save.GetPlayerProfile("named").avatarUrl);
        }

        [Fact]
        public void WalletBalanceSurvivesAReload() {
            StartApp();
            HCommon.Shop.TryAddCurrency(CurrencyType.Soft, 120);

            // The config gets a new, empty wallet before setup runs again; the balance of 120
            // still comes back, so it is read from the save path and not from that object.
            config.EconomyConfig.GameWalletSave = ScriptableObject.CreateInstance<GameWalletSave>();
            HCommon.Save.SetupGameWallet(SavePathBuilder.BuildPath(HFramework.Auth.CurrentUser.UId, "wallet"));

            Assert.NotSame(config.EconomyConfig.GameWalletSave, HCommon.Save.GetGameWallet());
            Assert.Equal(120, HCommon.Shop.GetCurrency(CurrencyType.Soft));
        }

        [Fact]
        public void SoftCurrencyIsAddedAndRemovedAllOrNothing() {
            StartApp();
            var balances = new List<long>();
            HCommon.Shop.OnSoftCurrencyUpdate += balances.Add;

            Assert.True(HCommon.Shop.TryAddCurrency(CurrencyType.Soft, 50));
            // Removing 80 from 50 fails without taking anything, so the update event fires only
            // for the two changes that succeed, carrying the new balances 50 and 0.
            Assert.False(HCommon.Shop.TryRemoveCurrency(CurrencyType.Soft, 80));
            Assert.Equal(50, HCommon.Shop.GetCurrency(CurrencyType.Soft));
            Assert.True(HCommon.Shop.TryRemoveCurrency(CurrencyType.Soft, 50));

            Assert.Equal(0, HCommon.Shop.GetCurrency(CurrencyType.Soft));
            Assert.Equal(new long[] { 50, 0 }, balances);
            // Only soft currency is handled; asking for Hard throws.
            Assert.Throws<ArgumentOutOfRangeException>(() => HCommon.Shop.GetCurrency(CurrencyType.Hard));
        }

        [Fact]
        public void VanityItemIsPaidOnceAndNeedsTheBalance() {
            var hat = new VanityShopItem { ID = "hat", Price = 30 };
            // The shop is added before StartApp so the started shop controller lists it.
            config.EconomyConfig.VanityShops.Add(new VanityShop { ItemsCategory = "hats", Items = { hat } });
            StartApp();
            HCommon.Shop.TryAddCurrency(CurrencyType.Soft, 40);
            var balances = new List<long>();
            HCommon.Shop.OnSoftCurrencyUpdate += balances.Add;

            var shop = HCommon.Shop.GetVanityShop("hats");
            Assert.True(HCommon.Shop.TryBuyItem(shop.Items[0], "hats"));
            // The second purchase of the same item also returns true but charges nothing: 40 - 30
            // = 10 after both, and the wallet lists "hat" once.
            Assert.True(HCommon.Shop.TryBuyItem(shop.Items[0], "hats"));
            Assert.Equal(10, HCommon.Shop.GetCurrency(CurrencyType.Soft));
            Assert.Equal(new[] { "hat" }, HCommon.Save.GetGameWallet().GetVanityItems("hats"));
            // A price of 11 against a balance of 10 fails with no change, so the update event has
            // fired once, with 10.
            Assert.False(HCommon.Shop.TryBuyItem(new VanityShopItem { ID = "cap", Price = 11 }, "hats"));
            Assert.Equal(10, HCommon.Shop.GetCurrency(CurrencyType.Soft));
            Assert.Equal(new long[] { 10 }, balances);
        }

        [Fact]
        public void StorePurchasesAnswerUnpaid() {
            StartApp();

            // In the store stub these purchases complete unpaid: TryBuyItem answers false and
            // neither call adds soft currency.
            Assert.False(HCommon.Shop.TryBuyItem(new SoftCurrencyShopItem { ID = "pack" }));
            HCommon.Shop.BuyItem(new HardCurrencyShopItem { ID = "gems" });

            Assert.Equal(0, HCommon.Shop.GetCurrency(CurrencyType.Soft));
        }

        private DorraniaSoftCurrencyCounter Counter(bool autoUpdate) {
            var counter = new GameObject("Counter");
            var icon = new GameObject("Icon").AddComponent<Image>();
            var field = new GameObject("Field").AddComponent<Text>();
            icon.transform.SetParent(counter.transform);
            field.transform.SetParent(counter.transform);
            // The object is inactive while the private icon, field and autoUpdate are written by
            // reflection, and is activated only afterwards, so the component's enabling code finds
            // them set.
            counter.SetActive(false);
            var component = counter.AddComponent<DorraniaSoftCurrencyCounter>();
            typeof(DorraniaSoftCurrencyCounter).GetField("icon", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(component, icon);
            typeof(DorraniaSoftCurrencyCounter).GetField("field", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(component, field);
            typeof(DorraniaSoftCurrencyCounter).GetField("autoUpdate", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(component, autoUpdate);
            counter.SetActive(true);
            return component;
        }

        [Fact]
        public void CounterWithoutAnIconHidesItself() {
            StartApp();
            var counter = Counter(true);

            Host.Frame();

            // Without a SoftCurrencyIcon in the config the counter disables itself and hides both
            // the icon and the text field.
            Assert.True(counter.IsDisabled);
            Assert.False(counter.Icon.gameObject.activeSelf);
            Assert.False(counter.Field.gameObject.activeSelf);
        }

        [Fact]
        public void AutoUpdatingCounterShowsAndFollowsTheBalance() {
            config.EconomyConfig.SoftCurrencyIcon = new Sprite();
            StartApp();
            HCommon.Shop.TryAddCurrency(CurrencyType.Soft, 12500);
            var counter = Counter(true);
            var still = Counter(false);

            // The counters show the balance after a frame; the auto-updating one then follows the
            // next change at once, without another frame.
            Host.Frame();
            Assert.Equal("12500", counter.Field.text);
            HCommon.Shop.TryAddCurrency(CurrencyType.Soft, 1);

            Assert.Equal("12501", counter.Field.text);
            Assert.Same(config.EconomyConfig.SoftCurrencyIcon, counter.Icon.sprite);
            // The counter built with autoUpdate false never writes its text here.
            Assert.Null(still.Field.text);
        }

        [DllImport("libc.so.6")]
        private static extern int setenv(string name, string value, int overwrite);

        [Theory]
        [InlineData(13, "teen")]
        [InlineData(18, "young_adult")]
        [InlineData(21, "adult")]
        public void FacebookSignInFetchesTheProfileAndSendsTheAgeRange(int ageMin, string ageRange) {
            string events = Path.GetTempFileName();
            setenv("HBI_EVENTS_PATH", events, 1);
            HFramework.Auth.SignInFBHandler = null;
            // The user id differs per case, e.g. "fb13", and the picture url is only passed
            // through.
            FB.User = new FacebookUser { Id = "fb" + ageMin, Name = "Ada", PictureUrl = "http://127.0.0.1/ada.png", AgeMin = ageMin };
            StartApp();
            var social = HCommon.Social;
            string name = null, picture = null;
            var completed = new List<bool>();
            bool signedOut = false;
            social.OnFBNameFetched += n => name = n;
            social.OnFBPictureFetched += p => picture = p;
            social.OnLogInFBCompleted += completed.Add;
            social.OnSignOut += () => signedOut = true;

            social.LogInFacebook();
            // Ten frames let the sign-in finish. The age range is then sent three ways: two log
            // lines and the last event line written to the HBI_EVENTS_PATH file.
            Host.Frames(10);
            Assert.Contains("[AppsFlyer] fb_connect_age_range age_range=" + ageRange + ", id_type=facebook_id", logs);
            Assert.Contains("[Firebase] fb_connect_age_range age_range=" + ageRange + ", id_type=facebook_id", logs);
            var sent = JsonDocument.Parse(File.ReadAllLines(events).Last()).RootElement.GetProperty("params");
            Assert.Equal(ageRange, sent.GetProperty("age_range").GetString());
            Assert.Equal("fb_connect_age_range", sent.GetProperty("event_name").GetString());
            Assert.Equal("facebook_id", sent.GetProperty("id_type").GetString());
            // The file is deleted before the second sign-in, so nothing later depends on it.
            File.Delete(events);
            social.LogOutFacebook();
            // With no frame run after it, this login after logging out reports false, which gives
            // the completed list of true then false.
            social.LogInFacebook();

            Assert.Equal("Ada", name);
            Assert.Equal("http://127.0.0.1/ada.png", picture);
            Assert.Equal(new[] { true, false }, completed);
            Assert.True(signedOut);
            Assert.Equal(AnalyticsConst.VALUE_FACEBOOK_ID, H.Internal.HInternal.Save.GetProfileStatisticsSave().IDType);
        }

        [Fact]
        public void StatisticsParamsAreCountedAndSurviveAReload() {
            StartApp();
            var statistics = H.Internal.HInternal.Save.GetProfileStatisticsSave();

            // 4 plus one increment gives 5, and incrementing the missing "deaths" starts it at 1.
            statistics.AddEventParam("games", 4);
            statistics.IncrementEventParam("games");
            statistics.IncrementEventParam("deaths");
            // id_type is left out of the parameters until IDType is set.
            Assert.DoesNotContain(AnalyticsConst.PARAM_ID_TYPE, statistics.BuildParametersDictionary().Keys);
            statistics.IDType = AnalyticsConst.VALUE_ONLINE_ID;
            statistics.Sessions = 3;

            // The values are read back from PlayerSave with no explicit save call, so each change
            // above is persisted as it is made.
            var reloaded = HFramework.PlayerSave.GetSave(H.Internal.HInternal.Save.StatisticsPath, new StatisticsSaveData());
            Assert.Equal(5, reloaded.GetParamIfExist("games"));
            Assert.Equal(1, reloaded.GetParamIfExist("deaths"));
            Assert.Null(reloaded.GetParamIfExist("wins"));
            Assert.Equal(3, reloaded.Sessions);
            Assert.Equal(new Dictionary<string, object> { { "id_type", "online_id" }, { "games", 5 }, { "deaths", 1 } }, reloaded.BuildParametersDictionary());
        }

        [Theory]
        [InlineData("facebook_id", "online_id", "facebook_id")]
        [InlineData("online_id", "facebook_id", "facebook_id")]
        [InlineData("online_id", "offline_id", "online_id")]
        [InlineData("offline_id", "online_id", "online_id")]
        [InlineData("online_id", "guest_id", "online_id")]
        public void MergeKeepsTheHigherSessionsAndTheStrongerIdType(string current, string incoming, string merged) {
            StartApp();
            var mine = new StatisticsSaveData { IDType = current, Sessions = 2 };
            var theirs = new StatisticsSaveData { IDType = incoming, Sessions = 5 };

            mine.MergeSave(theirs);

            Assert.Equal(merged, mine.IDType);
            Assert.Equal(5, mine.Sessions);
            theirs.MergeSave(mine);
            Assert.Equal(5, theirs.Sessions);
        }

        [Fact]
        public void SpriteFromUrlIsCachedOnDiskAndInMemory() {
            // A 7 by 5 PNG is served by a listener on a fixed local port that answers a single
            // request, so the later GetSprite must come from a cache.
            var png = new Texture2D(7, 5).EncodeToPNG();
            var server = new HttpListener();
            server.Prefixes.Add("http://127.0.0.1:38517/");
            server.Start();
            new Thread(() => {
                var context = server.GetContext();
                context.Response.OutputStream.Write(png);
                context.Response.Close();
            }).Start();
            string url = "http://127.0.0.1:38517/avatars/ada.png?size=256";
            var sprites = new List<Sprite>();

            CachedSpritesController.Instance.MemoryCacheSprite(url, sprites.Add);
            // The download completes off the frame loop; frames run until the callback has
            // delivered the sprite.
            while (sprites.Count == 0)
                Host.Frame();
            server.Stop();
            Assert.True(File.Exists(Application.persistentDataPath + "/DorraniaCache/127.0.0.138517/avatars/ada.png"));
            CachedSpritesController.Instance.GetSprite(url, sprites.Add, true);
            while (sprites.Count == 1)
                Host.Frame();

            Assert.Equal(new Rect(0, 0, 7, 5), sprites[0].rect);
            Assert.Equal(5, sprites[1].texture.height);
            Assert.True(CachedSpritesController.Instance.TryGetMemoryCacheSprite(url, out var cached));
            Assert.Same(sprites[0], cached);
            // A memory-cached url answers at once, with the same Sprite instance and no frame.
            CachedSpritesController.Instance.MemoryCacheSprite(url, sprites.Add);
            Assert.Same(sprites[0], sprites[2]);
            // Only http(s) urls are fetched; anything else is logged as a wrong url.
            CachedSpritesController.Instance.GetSprite("ftp://host/a.png", sprites.Add, true);
            Assert.Contains("Wrong sprite url: ftp://host/a.png", logs);
        }

        [Fact]
        public void DateHelperCountsFromTheUnixEpoch() {
            Assert.Equal(new DateTime(1970, 1, 1), DateTimeHelper.GetDate(0));
            // 86400 seconds is one day after the epoch.
            Assert.Equal(new DateTime(1970, 1, 2), DateTimeHelper.GetDate(86400));
            Assert.InRange(DateTimeHelper.TimestampSeconds() - DateTimeOffset.UtcNow.ToUnixTimeSeconds(), -1, 1);
            long ticks = DateTimeHelper.TimestampTicks();
            // TimestampTicks is compared with DateTime.Now, so it counts local time, and must be
            // at most one second behind it.
            Assert.InRange(DateTime.Now.Ticks - ticks, 0, TimeSpan.TicksPerSecond);
        }

        [Theory]
        [InlineData(Space.Self)]
        [InlineData(Space.World)]
        public void AutoRotateTurnsByRotationTimesTime(Space space) {
            var parent = new GameObject("Parent");
            // The parent's 90° turn about X makes local and world rotation differ, so the Self and
            // World cases give different results.
            parent.transform.localRotation = Quaternion.Euler(90, 0, 0);
            var spinner = new GameObject("Spinner");
            spinner.transform.SetParent(parent.transform);
            var start = spinner.transform.rotation;
            var rotate = spinner.AddComponent<AutoRotate>();
            rotate.rotation = new Vector3(0, 0, 30);
            rotate.space = space;

            Host.Frames(30, 0.05f);

            // 30 frames of 0.05 s are 1.5 s, and 30° per second gives 45° about Z. Self multiplies
            // it on the right of the start rotation, World on the left, within 0.1°.
            var turn = Quaternion.Euler(0, 0, 30 * 1.5f);
            var expected = space == Space.Self ? start * turn : turn * start;
            Assert.InRange(Quaternion.Angle(expected, spinner.transform.rotation), 0, 0.1f);
        }
    }
}

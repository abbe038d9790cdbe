// Boot and data jobs: the program's boot, the loader order, the static-data download, assets, data lookups, localisation.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EndlessEngine;
using Host;
using Host.Scenes;
using PrideLin;
using Quavarel;
using Quavarel.Managers;
using Quavarel.Net;
using UndeadCityRun;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    // The program's boot (host's runner: Bootstrap scene, loaders, then the menu), run until loading ends.
    internal static class Boot
    {
        // serverUrl, when given, points the static-data downloader elsewhere before it starts (e.g. a dead port).
        public static HostRunner Start(string serverUrl = null, float seconds = 30f)
        {
            // The runner writes its output to TextWriter.Null, so a boot prints nothing. Only
            // KoLoader's state, the player data and Engine's own log show how far it got.
            var runner = new HostRunner(TextWriter.Null);
            runner.Boot();
            if (serverUrl != null)
            {
                // The downloader's field is replaced between Boot and the first RunSeconds, the
                // only point before the engine advances at all.
                SceneKit.Set(S3DataDownloader.Get, "urlPrefixFormat", serverUrl);
            }
            // The loop makes at most seconds / 0.5 steps: 60 steps with the default 30. It ends
            // early once all three conditions below hold.
            for (float t = 0; t < seconds; t += 0.5f)
            {
                Engine.RunSeconds(0.5f);
                // UdPlayerData.Instance is tested for null before Initialized is read, because the
                // player data may not exist yet during the first steps.
                if (!KoLoader.Get.IsLoading && UdPlayerData.Instance != null && UdPlayerData.Instance.Initialized)
                {
                    break;
                }
            }
            // The runner comes back even when time ran out with loading unfinished. Nothing here
            // fails, so each caller asserts the state it needs.
            return runner;
        }
    }

    public class BootTests : GameTest
    {
        /// <summary>
        /// Port 9 on the loopback address serves as a server that does not answer, so every
        /// download during a restart fails.
        /// </summary>
        private const string DeadServer = "http://127.0.0.1:9/";

        [Fact]
        public void BootRunsTheLoadersByPriorityAndShowsProgressThenTheMenu()
        {
            var loaded = new List<string>();
            var shown = new List<string>();
            Action<LogType, string> log = Engine.Log;
            // The logger is swapped so that loader names can be read from KoLoader's messages.
            // Substring(19) cuts off "[KoLoader] Loading ", which is exactly 19 characters: 10 for
            // the bracketed tag, a space, 7 for the word and a space.
            Engine.Log = (type, text) =>
            {
                if (text.StartsWith("[KoLoader] Loading ", StringComparison.Ordinal))
                {
                    loaded.Add(text.Substring(19));
                }
            };
            try
            {
                new HostRunner(TextWriter.Null).Boot();
                // Single() throws unless exactly one UdLoadingProgress exists. The Text it finds
                // is the one whose text is sampled below.
                var progress = (Text)SceneKit.Get(UnityEngine.Object.FindObjectsOfType<UdLoadingProgress>().Single(), "loadingProgressText");
                // The loop makes up to 300 steps of 0.1 s, which is 30 simulated seconds, and
                // stops as soon as the menu scene is active.
                for (int i = 0; i < 300 && Engine.ActiveScene != "Main Menu"; i++)
                {
                    Engine.RunSeconds(0.1f);
                    // A text is added only when it differs from the last one recorded, so shown
                    // holds each distinct stage once, in order.
                    if (shown.LastOrDefault() != progress.text)
                    {
                        shown.Add(progress.text);
                    }
                }
            }
            finally
            {
                // The previous logger is restored even when the boot throws, so later tests log as
                // usual.
                Engine.Log = log;
            }
            string[] expected = { "KoSocialManager", "S3DataDownloader", "EsStaticData", "UdTimLoader", "UdPlayFabManager",
                "UdSerializationManager", "UdShopManager" };
            // Filtering by expected drops every other loader but keeps the logged order. A loader
            // missing, repeated or out of order makes the sequences differ.
            Assert.Equal(expected, loaded.Where(expected.Contains));
            Assert.Equal("Main Menu", Engine.ActiveScene);
            Assert.False(KoLoader.Get.IsLoading);
            // Loading counts as finished only when the step index has reached the total number of
            // steps.
            Assert.Equal(KoLoader.Get.LoaderProgress.totalSteps, KoLoader.Get.LoaderProgress.currentStepIndex);
            Assert.True(EsStaticData.Instance.DataLoaded);
            // More than two distinct texts shows the progress moved in stages. On failure, the
            // message lists every text that was seen.
            Assert.True(shown.Count > 2, string.Join(" ", shown));
            Assert.Equal("100%", shown.Last());
        }

        [Fact]
        public void StaticDataIsCachedThenServedFromTheCacheAndResourcesWhenTheServerIsDown()
        {
            Boot.Start();
            // The expected text is the server copy under the folder named by the UNITY_ASSETS_PATH
            // environment variable, which this test requires.
            string served = File.ReadAllText(Path.Combine(Environment.GetEnvironmentVariable("UNITY_ASSETS_PATH"), "Server", "StaticData", "MenuShowcases.json"));
            Assert.True(S3DataDownloader.Get.IsConnectionAvailable());
            Assert.Equal(served, S3DataDownloader.Get.GetFileText("MenuShowcases"));
            // A successful download leaves a .bin cache file in DataPath and an
            // AssetBundleCatalogue key in PlayerPrefs.
            Assert.True(File.Exists(Path.Combine(DataPath, "MenuShowcases.bin")));
            Assert.True(PlayerPrefs.HasKey("AssetBundleCatalogue"));

            // With the server dead, the text comes from the .bin cache and must match the served
            // file exactly.
            SavingTests.Restart(DeadServer);
            Assert.False(S3DataDownloader.Get.IsConnectionAvailable());
            Assert.Equal(served, S3DataDownloader.Get.GetFileText("MenuShowcases"));

            // Once the cache file is gone and the server is dead, GetFileText has no source and
            // gives null. LoadStaticDataAsList still returns entries for the same name.
            File.Delete(Path.Combine(DataPath, "MenuShowcases.bin"));
            SavingTests.Restart(DeadServer);
            Assert.Null(S3DataDownloader.Get.GetFileText("MenuShowcases"));
            Assert.NotEmpty(KoAssetLoader.Instance.LoadStaticDataAsList<MenuShowcaseData>("MenuShowcases"));
        }

        // The server's sprite and newer bundle are downloaded and the menu's van is built from that bundle; a start with the
        // server down takes both from the cache.
        [Fact]
        public void ServerSpriteAndBundleAreUsedThenTakenFromTheCache()
        {
            var log = new List<string>();
            Action<LogType, string> keep = Engine.Log;
            Engine.Log = (type, text) => log.Add(text);
            try
            {
                // The first pass (null) boots fully against the live server. The second restarts
                // against the dead server so that everything must come from the cache.
                foreach (string server in new[] { null, DeadServer })
                {
                    // The log is cleared each pass, so the Contains check below sees only that
                    // pass's messages.
                    log.Clear();
                    if (server == null)
                    {
                        GameTest.BootToMenu(new HostRunner(TextWriter.Null));
                    }
                    else
                    {
                        SavingTests.Restart(server);
                        // After the restart, 5 more seconds let the menu and its van be built
                        // before the checks.
                        Engine.RunSeconds(5f);
                    }
                    Assert.Equal(server == null, S3DataDownloader.Get.IsConnectionAvailable());
                    Assert.NotNull(S3DataDownloader.Get.GetFileSprite("icon_coins"));
                    // The same cached-bundle message is required in both passes, so the van parts
                    // are read from the cached bundle even when the server is live.
                    Assert.Contains("Using vanparts from cached asset bundle", log);
                    // Passing true includes inactive children, so the wheels count even while
                    // hidden.
                    Assert.NotNull(UdMurderVan._vanObject.GetComponentInChildren<UdMurderVanWheels>(true));
                }
            }
            finally
            {
                Engine.Log = keep;
            }
        }

        [Fact]
        public void ZippedFolderUnzipsToItsFiles()
        {
            string folder = Path.Combine(DataPath, "zip");
            Directory.CreateDirectory(Path.Combine(folder, "sub"));
            File.WriteAllText(Path.Combine(folder, "a.json"), "{\"a\":1}");
            File.WriteAllText(Path.Combine(folder, "sub", "b.json"), "[2]");
            string zip = Path.Combine(DataPath, "data.zip");

            Assert.True(KoAssetLoader.ZipDirectory(folder, zip));
            List<KoZippedFile> files = KoAssetLoader.UnzipFile(zip);
            // Entry names are relative, with a forward slash for the subfolder. Sorting makes the
            // result independent of the archive's entry order.
            Assert.Equal(new[] { "a.json|{\"a\":1}", "sub/b.json|[2]" }, files.Select(f => f.name + "|" + f.source).OrderBy(s => s));
            // A missing archive gives null rather than an exception.
            Assert.Null(KoAssetLoader.UnzipFile(Path.Combine(DataPath, "missing.zip")));
        }

        // The menu's landing page shows the played character's face, a sprite found by name in its atlas.
        [Fact]
        public void LandingPageShowsTheCharacterFaceFromItsAtlas()
        {
            Boot.Start().Command("wait 3");
            LandingPage page = UnityEngine.Object.FindObjectsOfType<LandingPage>().Single();
            // sprite?.name yields null when no sprite is set, so the assertion fails instead of
            // throwing.
            Assert.Equal("character_face_sheriff", ((Image)SceneKit.Get(page, "_characterImage")).sprite?.name);
            // An unknown sprite name in the atlas gives null.
            Assert.Null(KoAssetLoader.LoadSpriteFromAtlas(LandingPage.ATLAS_PATH, "character_face_nobody"));
        }

        // The second language of the data is loaded as the game loads one; its missing keys show as themselves.
        [Fact]
        public void LocalisationTranslatesReplacesAndFormatsInTheLoadedLanguage()
        {
            Boot.Start();
            KoLocalizationManager loc = KoLocalizationManager.Instance;
            Assert.Equal("Yes", loc.Translate("ui_yes"));
            // A key with no translation comes back unchanged.
            Assert.Equal("no_such_key", loc.Translate("no_such_key"));
            // The arguments after the key are name and value pairs: owned becomes 0 and needed
            // becomes 3.
            Assert.Equal("0 / 3 tokens", loc.TranslateWithReplacements("cost_token_label", "owned", "0", "needed", "3"));
            Assert.Equal("1,234,567", loc.Format(1234567));

            // The second language loads in the background, so one simulated second passes before
            // it is used.
            EsStaticData.Instance.LoadLanguage("fr");
            Engine.RunSeconds(1f);
            Assert.Equal("Jouer", loc.TranslateWithGender("ui_play", CharacterGender.Female));
            Assert.Equal("ui_yes", loc.Translate("ui_yes"));
            // The loaded language groups thousands with U+202F, a narrow no-break space, instead
            // of commas.
            Assert.Equal("1\u202F234\u202F567", loc.Format(1234567));
        }
    }
}

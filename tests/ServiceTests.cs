/*
 * Tests the game's services and utilities in-process: persistence, user id, audio, resource
 * caching, random strings, MD5, JSON, the two crypter classes, and the encrypted line writer and
 * reader. Persistence tests point PERSISTENT_DATA_PATH at a fresh temp folder before creating
 * providers, then read through a second provider to check what reached disk. Audio tests share one
 * AudioProvider whose clips are registered once by Audio(), and they advance time by ticking
 * EngineLoop. Resources and the audio provider are process-wide, so tests leave no effect playing
 * and use unique resource paths.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using Assets.Script.Framework.Services.Persistence;
using Assets.Script.Framework.Services.UserService;
using Assets.Script.Framework.Util;
using Assets.Script.Framework.Util.File;
using Assets.Scripts.Framework.Services.AudioService;
using Assets.Scripts.Framework.Services.AudioService.Dictionary;
using ResourceCaches;
using UnityEngine;
using Xunit;
using LibCrypter = BrasaBex.Lib.File.Crypter;
using UtilCrypter = Assets.Script.Framework.Util.File.Crypter;

public class ServiceTests
{
    /// <summary>
    /// Keys given to both crypters; OtherKey differs from Key so that decrypting with it must fail.
    /// </summary>
    private const string Key = "000102030405060708090A0B0C0D0E0F";
    private const string OtherKey = "F0E0D0C0B0A090807060504030201000";
    /// <summary>
    /// One 16-byte IV shared by every crypter, writer and reader here.
    /// </summary>
    private static readonly byte[] Iv = Enumerable.Range(1, 16).Select(i => (byte)i).ToArray();

    private static string NewDataPath()
    {
        string dir = Directory.CreateTempSubdirectory("services").FullName;
        // Sets a process-wide variable that each provider created afterwards uses, which holds
        // only because tests in this assembly run one at a time.
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", dir);
        return dir;
    }

    internal static AudioProvider Audio()
    {
        // Registers the dictionary only on the first call: every AudioClip field of AudioDict gets
        // a 0.5 s clip named after the field, keeping the length-based waits short.
        if (Resources.Load("Services/Audio/AudioDict") == null)
        {
            GameObject go = Resources.MakeAsset(new GameObject("AudioDict"));
            AudioDict dict = go.AddComponent<AudioDict>();
            foreach (FieldInfo field in typeof(AudioDict).GetFields().Where(f => f.FieldType == typeof(AudioClip)))
            {
                field.SetValue(dict, AudioClip.Create(field.Name, 0.5f));
            }
            Resources.Register("Services/Audio/AudioDict", go);
        }
        return AudioProvider.Instance;
    }

    private static void Wait(float seconds)
    {
        // Ticks about 60 times per second plus a margin; for 0.5 s, i runs from 0 to 31, giving 32
        // ticks.
        for (int i = 0; i <= seconds * 60 + 1; i++) EngineLoop.Tick();
    }

    [Fact]
    public void Db_TypedValuesAreReadBackAfterRestart()
    {
        NewDataPath();
        PersistenceProvider db = new PersistenceProvider();
        db.SetInt("int", -7);
        db.SetLong("long", 1L << 40);
        db.SetFloat("float", 3.14159f);
        db.SetString("string", "a \"quoted\"\nline");
        db.SetBool("bool", true, true);
        // No Flush comes before this restart, so the test expects the Set calls themselves to
        // reach the file.
        PersistenceProvider restarted = new PersistenceProvider();
        Assert.Equal(-7, restarted.GetInt("int", 0));
        Assert.Equal(1L << 40, restarted.GetLong("long", 0));
        Assert.Equal(3.14159f, restarted.GetFloat("float", 0));
        Assert.Equal("a \"quoted\"\nline", restarted.GetString("string", null));
        Assert.True(restarted.GetBool("bool", false));
    }

    [Fact]
    public void Db_MissingOrRemovedKeysGiveDefaultsAndTamperedFileIsIgnored()
    {
        string dir = NewDataPath();
        PersistenceProvider db = new PersistenceProvider();
        Assert.Equal(5, db.GetInt("none", 5));
        db.SetInt("gone", 1);
        db.SetInt("kept", 2);
        db.Remove("gone");
        // Flush writes the removal before the second provider reads the file.
        db.Flush();
        PersistenceProvider restarted = new PersistenceProvider();
        Assert.False(restarted.HasKey("gone"));
        Assert.Equal(2, restarted.GetInt("kept", 0));
        string file = Path.Combine(dir, "persist");
        // Changes only the stored value "2" to "9"; the fresh provider is expected to drop the key
        // rather than read 9.
        File.WriteAllText(file, File.ReadAllText(file).Replace("\"2\"", "\"9\""));
        Assert.False(new PersistenceProvider().HasKey("kept"));
    }

    [Fact]
    public void User_IdIsMd5OfDeviceIdAtEveryLaunchAndIdfaIsEmpty()
    {
        NewDataPath();
        // The locator's DB is global, so the previous one is put back in finally even when an
        // assertion fails.
        DB previous = Locator.GetDB();
        try
        {
            Locator.Provide(new PersistenceProvider());
            UserProvider user = new UserProvider();
            user.Start();
            UserProvider second = new UserProvider();
            second.Start();
            // Two providers with separate Start calls must give the same hash of the device id.
            Assert.Equal(MD5Tool.CalculateMD5Hash(SystemInfo.deviceUniqueIdentifier), user.GetUserID());
            Assert.Equal(user.GetUserID(), second.GetUserID());
            Assert.Equal("", user.GetIDFA());
        }
        finally
        {
            Locator.Provide(previous);
        }
    }

    [Fact]
    public void Audio_PlaysOnceUntilItsClipEndsOrLoops()
    {
        AudioProvider audio = Audio();
        audio.PlayEffect(Effect.UI_CLICK);
        audio.PlayEffect(Effect.LOBBY_MUSIC, true);
        Assert.True(audio.IsPlaying(Effect.UI_CLICK));
        // After the click's own length the non-looping click has ended, while the looping music
        // still plays after its length.
        Wait(AudioDict.GetEffectClip(Effect.UI_CLICK).length);
        Assert.False(audio.IsPlaying(Effect.UI_CLICK));
        Wait(AudioDict.GetEffectClip(Effect.LOBBY_MUSIC).length);
        Assert.True(audio.IsPlaying(Effect.LOBBY_MUSIC));
        // Stops the looping music so it doesn't carry into other tests that share the provider.
        audio.CancelAllEffects();
    }

    [Fact]
    public void Audio_CancelStopsOneEffectAndCancelAllStopsAll()
    {
        AudioProvider audio = Audio();
        audio.PlayEffect(Effect.ARROW_HIT, true);
        audio.PlayEffect(Effect.SWORD_HIT, true);
        audio.CancelEffect(Effect.ARROW_HIT);
        Assert.False(audio.IsPlaying(Effect.ARROW_HIT));
        Assert.True(audio.IsPlaying(Effect.SWORD_HIT));
        audio.PlayEffect(Effect.ARROW_HIT, true);
        audio.CancelAllEffects();
        Assert.False(audio.IsPlaying(Effect.ARROW_HIT));
        Assert.False(audio.IsPlaying(Effect.SWORD_HIT));
    }

    [Fact]
    public void Cache_FoundAssetLoadsOnceAndMissingPathIsAskedAgain()
    {
        // The Resources registry is shared by all tests, so a unique path guarantees no earlier
        // entry.
        string path = "ServiceTests/" + Guid.NewGuid();
        CacheImpl cache = new CacheImpl();
        // A miss returns null and is not cached, which is why the later registration is found.
        Assert.Null(cache.GetResource<AudioClip>(path));
        AudioClip first = AudioClip.Create("first", 1f);
        Resources.Register(path, first);
        Assert.Same(first, cache.GetResource<AudioClip>(path));
        Resources.Register(path, AudioClip.Create("second", 1f));
        // Registering a new asset under the same path doesn't replace the one already cached.
        Assert.Same(first, cache.GetResource<AudioClip>(path));
    }

    [Fact]
    public void Utilities_DoTheirJobs()
    {
        string random = RandomGenerator.RandomString(40, "xyz");
        Assert.Equal(40, random.Length);
        Assert.All(random, c => Assert.Contains(c, "xyz"));
        Assert.Equal("900150983CD24FB0D6963F7D28E17F72", MD5Tool.CalculateMD5Hash("abc"));
        Dictionary<string, string> map = new Dictionary<string, string> { { "k", "v \"q\"" }, { "n", "" } };
        Assert.Equal(map, Json.Deserialize<Dictionary<string, string>>(Json.Serialize(map)));
        // Round trips include a non-ASCII character to cover text encoding.
        Assert.Equal("secret é", new UtilCrypter(Key, Iv).decrypt(new UtilCrypter(Key, Iv).encrypt("secret é")));
        Assert.Equal("secret é", new LibCrypter(Key, Iv).decrypt(new LibCrypter(Key, Iv).encrypt("secret é")));

        string file = Path.Combine(NewDataPath(), "enc");
        EncryptedLocalWriter writer = new EncryptedLocalWriter(file, Key, Iv);
        writer.WriteLine("first line");
        writer.WriteLine("second line");
        writer.Close();
        // The file must hold no plain text of what was written.
        Assert.DoesNotContain("line", File.ReadAllText(file));
        EncryptedLocalReader reader = new EncryptedLocalReader(file, Key, Iv);
        Assert.Equal("first line", reader.ReadLine());
        Assert.Equal("second line", reader.ReadLine());
        // Null marks the end after the last line.
        Assert.Null(reader.ReadLine());
        reader.Close();
    }

    [Fact]
    public void RandomGenerator_KeepsItsRules()
    {
        Assert.Equal("", RandomGenerator.RandomString(0));
        Assert.Throws<ArgumentOutOfRangeException>(() => RandomGenerator.RandomString(-1));
        Assert.Throws<ArgumentException>(() => RandomGenerator.RandomString(1, ""));
        // 257 distinct characters (codes 40 to 296) must be rejected, while the 256 left after
        // Substring(1) are accepted.
        string chars = new string(Enumerable.Range(0, 257).Select(i => (char)(i + 40)).ToArray());
        Assert.Throws<ArgumentException>(() => RandomGenerator.RandomString(1, chars));
        Assert.Equal(5, RandomGenerator.RandomString(5, chars.Substring(1)).Length);
        // Repeats count once: drawn uniformly over all 301 positions, b would appear in 100 draws
        // only about 28% of the time, so the check that both letters appear relies on that.
        string twoChars = RandomGenerator.RandomString(100, new string('a', 300) + "b");
        Assert.Equal(new[] { 'a', 'b' }, twoChars.Distinct().OrderBy(c => c));
        int[] ids = Enumerable.Range(0, 20).Select(i => RandomGenerator.getUniqueId()).ToArray();
        // Twenty ids must be non-negative and not all equal.
        Assert.All(ids, id => Assert.True(id >= 0));
        Assert.True(ids.Distinct().Count() > 1);
    }

    [Fact]
    public void Crypters_GiveEmptyForBlankAndThrowForWrongKey()
    {
        UtilCrypter util = new UtilCrypter(Key, Iv);
        LibCrypter lib = new LibCrypter(Key, Iv);
        // Blank or null input gives an empty string in both directions, with no exception.
        Assert.Equal("", util.encrypt(" "));
        Assert.Equal("", util.decrypt(""));
        Assert.Equal("", lib.encrypt(null));
        Assert.Equal("", lib.decrypt(" "));
        // ThrowsAny also accepts subclasses, such as a padding error from the wrong key.
        Assert.ThrowsAny<CryptographicException>(() => new UtilCrypter(OtherKey, Iv).decrypt(util.encrypt("secret")));
        Assert.ThrowsAny<CryptographicException>(() => new LibCrypter(OtherKey, Iv).decrypt(lib.encrypt("secret")));
    }

    [Fact]
    public void MalformedJsonThrowsAndMissingEncryptedFileReadsNull()
    {
        // Truncated JSON must throw rather than return a partial dictionary.
        Assert.ThrowsAny<Exception>(() => Json.Deserialize<Dictionary<string, string>>("{\"k\": "));
        string file = Path.Combine(NewDataPath(), "missing");
        EncryptedLocalReader reader = new EncryptedLocalReader(file, Key, Iv);
        Assert.Null(reader.ReadLine());
        reader.Close();
        // Reading a missing file gives null and leaves the file created.
        Assert.True(File.Exists(file));
    }
}

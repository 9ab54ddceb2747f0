/*
 * Gives each test a fresh process-wide environment: the constructor resets the host, destroys
 * every non-generic direct Singleton<> subclass found in the game assembly, nulls cached config
 * fields and clears recorded Android and analytics calls. It then points Application paths at a
 * new temp folder and the repository's src folder. Dispose resets the host again and deletes that
 * folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The stand-in world is global: each test starts from a reset world with its own
/// persistentDataPath, and the game's singletons and static caches cleared.
/// </summary>
public abstract class World : IDisposable
{
    /// <summary>
    /// Computed once per process by walking upward from the test binaries.
    /// </summary>
    public static readonly string Root = FindRoot();
    protected readonly string Persistent;

    protected World()
    {
        UnityHost.Reset();
        Easy.Framework.FAssetBundlePool.Dispose();
        foreach (var type in typeof(Singleton<>).Assembly.GetTypes())
        {
            var b = type.BaseType;
            // Generic subclasses are skipped, since their base still has unbound type parameters
            // and cannot be invoked.
            if (b != null && b.IsGenericType && b.GetGenericTypeDefinition() == typeof(Singleton<>) && !type.IsGenericType)
                b.GetMethod("DestroyInstance").Invoke(null, null);
        }
        SetStatic(typeof(VersionConfig), "_localVersionInfo", null);
        SetStatic(typeof(VersionConfig), "_buildVersionInfo", null);
        SetStatic(typeof(AppConfig), "_info", null);
        AndroidJavaObject.Calls.Clear();
        AndroidJavaObject.Answers.Clear();
        Umeng.Analytics.Events.Clear();
        // The "N" format gives 32 hex digits without dashes.
        Persistent = Path.Combine(Path.GetTempPath(), "world-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Persistent);
        Application.persistentDataPath = Persistent;
        Application.dataPath = Path.Combine(Root, "src");
        Application.streamingAssetsPath = Path.Combine(Root, "src", "StreamingAssets");
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Log.IsLogAll = Log.IsLogInfo = Log.IsLogPrint = Log.IsLogWarning = Log.IsLogError = true;
    }

    protected static void SetStatic(Type type, string field, object value)
    {
        // Matches public and private static fields.
        type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).SetValue(null, value);
    }

    static string FindRoot()
    {
        var dir = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "src", "Game.csproj"))) dir = Path.GetDirectoryName(dir);
        return dir;
    }

    public virtual void Dispose()
    {
        UnityHost.Reset();
        // Only IOException is swallowed, so a locked file does not fail teardown.
        try { Directory.Delete(Persistent, true); } catch (IOException) { }
    }
}

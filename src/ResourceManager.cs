/*
 * Loads named assets out of Unity asset bundles and counts references to them. reload reads a
 * dependency table, as text in debug or binary otherwise, that maps each asset to its bundle and
 * to the assets it needs. load and loadAsync raise the counts on an asset, its bundle and its
 * dependencies, and a bundle file is read on its first reference. unload lowers them again, and a
 * bundle whose count reaches zero is unloaded by update after a delay. update must run every
 * frame, because it finishes async loads and unloads bundles.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using LuaInterface;
using UnityEngine.Rendering;

public class ResourceManager
{
    /// <summary>
    /// Seconds a bundle stays loaded after its last reference is released, before update unloads
    /// it.
    /// </summary>
    public const float BundleCacheTime = 60;
    /// <summary>
    /// Next time update scans bundles for unloading; it moves two seconds ahead after each scan.
    /// </summary>
    private float bundleCacheRefreshTime = 0;

    public bool loaded = false;
    private string resourcePath;
    private Dictionary<string, Bundle> bundles = new Dictionary<string, Bundle>();
    /// <summary>
    /// Keyed by asset name across all bundles, so one name maps to one asset whatever its bundle.
    /// </summary>
    private Dictionary<string, Asset> assets = new Dictionary<string, Asset>();
    /// <summary>
    /// Pending async loads; update completes them, and both update and loadAsync take the lock on
    /// this list.
    /// </summary>
    private List<Request> requests = new List<Request>();

    /// <summary>
    /// resourcePath is set before parsing because each bundle's file path is built from it.
    /// </summary>
    public void reload()
    {
        clear();

        if (GameData.debug)
        {
            resourcePath = Config.resourcePath + "/StreamingAssets";
            loadFromDependencies(File.ReadAllText(resourcePath + "/_dependencies"));
        }
        else
        {
            resourcePath = Config.persistentPath;
            deserializeDependencies(File.ReadAllBytes(resourcePath + "/_dependencies"));
        }
    }

    /// <summary>
    /// Expects a line "bundle=count" followed by count asset lines, each "name" or
    /// "name:dep1,dep2". For example "ui=2", "a:b", "b" puts a and b in bundle ui, with a depending
    /// on b.
    /// </summary>
    public void loadFromDependencies(string dependencies)
    {
        string[] lines = dependencies.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0, size = lines.Length; i != size;)
        {
            string[] bundleLine = lines[i++].Split('=');
            Bundle bundle = getBundle(bundleLine[0]);
            // A count that is not a number makes int.Parse throw, and too few asset lines run past
            // the end of the array.
            for (int j = 0, jsize = int.Parse(bundleLine[1]); j != jsize; j++)
            {
                string[] assetLine = lines[i++].Split(':');
                string assetName = assetLine[0].Trim();
                // getAsset also creates assets first named as dependencies, so a dependency may
                // appear before its own line.
                Asset asset = getAsset(assetName);
                asset.name = assetName;
                bundle.assets.Add(asset);
                if (assetLine.Length == 2)
                {
                    string[] names = assetLine[1].Split(',');
                    foreach (string dependency in names)
                    {
                        asset.dependencies.Add(getAsset(dependency));
                    }
                    // Keeps the list as text so serializeDependencies can write it back.
                    asset.dependenciesConfig = String.Join(",", names);
                }
            }
        }
        // Bundles are linked only after parsing, since an asset can be created as a dependency
        // before its bundle line is read.
        foreach (Bundle bundle in bundles.Values)
        {
            foreach (Asset asset in bundle.assets)
            {
                asset.bundle = bundle;
            }
        }

        // An asset named as a dependency but never listed under a bundle has no bundle, and that
        // stops loading.
        foreach (Asset asset in assets.Values)
        {
            if (asset.bundle == null)
            {
                throw new Exception(String.Format("resouse {0} is not defined any bundle", asset.name));
            }
        }
    }

    /// <summary>
    /// Writes the bundle count, then for each bundle its name and asset count, then each asset's
    /// name and dependency list, as deserializeDependencies reads them.
    /// </summary>
    public byte[] serializeDependencies()
    {
        MemoryStream ms = new MemoryStream();
        BinaryWriter bw = new BinaryWriter(ms);

        bw.Write(bundles.Count);
        foreach (Bundle bundle in bundles.Values)
        {
            bw.Write(bundle.name);
            bw.Write(bundle.assets.Count);
            foreach (Asset asset in bundle.assets)
            {
                bw.Write(asset.name);
                bw.Write(asset.dependenciesConfig);
            }
        }
        return ms.ToArray();
    }

    /// <summary>
    /// Reads the layout serializeDependencies writes, then links dependencies in a second pass,
    /// since a dependency can be listed after the asset that needs it.
    /// </summary>
    public void deserializeDependencies(byte[] bytes)
    {
        float t0 = Time.realtimeSinceStartup;

        BinaryReader br = new BinaryReader(new MemoryStream(bytes));
        int bundleSize = br.ReadInt32();
        for (int i = 0; i != bundleSize; i++)
        {
            Bundle bundle = new Bundle();
            bundle.name = br.ReadString();

            // Wraps each bundle's reading so that the error names the bundle being read.
            try
            {
                bundle.path = resourcePath + "/" + bundle.name;
                bundles[bundle.name] = bundle;

                int bundleDataLength = br.ReadInt32();
                for (int j = 0; j != bundleDataLength; j++)
                {
                    Asset asset = new Asset();
                    asset.name = br.ReadString();
                    asset.dependenciesConfig = br.ReadString();
                    asset.bundle = bundle;
                    assets[asset.name] = asset;
                    bundle.assets.Add(asset);
                }
            }
            catch (Exception e)
            {
                throw new Exception(String.Format("error in loading dependencies : '{0}', {1}", bundle.name, e.Message));
            }
        }
        foreach (Asset asset in assets.Values)
        {
            // An empty list means no dependencies; splitting it would give one empty name, which
            // is not a key.
            if (asset.dependenciesConfig != "")
            {
                string[] names = asset.dependenciesConfig.Split(',');
                foreach (string name in names)
                {
                    // A name with no matching asset throws here.
                    asset.dependencies.Add(assets[name]);
                }
            }
        }

        Tracer.traceResource("_deserializeDependencies", Time.realtimeSinceStartup - t0);
    }

    /// <summary>
    /// Unloading with true also destroys objects already loaded from the bundles, and dropping
    /// requests means their callbacks never run.
    /// </summary>
    public void clear()
    {
        AssetBundle.UnloadAllAssetBundles(true);

        bundles.Clear();
        assets.Clear();
        requests.Clear();
    }

    public void update()
    {
        // Checking the count first skips taking the lock on frames with nothing pending.
        if (requests.Count > 0)
        {
            lock (requests)
            {
                for (int i = 0; i != requests.Count; i++)
                {
                    Request req = requests[i];
                    if (req.request.isDone)
                    {
                        // Stepping i back keeps the loop from skipping the element that moves into
                        // the removed slot.
                        requests.RemoveAt(i--);
                        req.asset.obj = req.request.asset;
                        Tracer.traceResource(req.asset.name, Time.realtimeSinceStartup - req.requestTime);
                        req.action();
                    }
                }
            }
        }

        float now = Time.realtimeSinceStartup;
        if (now >= bundleCacheRefreshTime)
        {
            bundleCacheRefreshTime = now + 2;
            foreach (Bundle bundle in bundles.Values)
            {
                // An unloadTime of zero means the bundle is in use or was never scheduled.
                if (bundle.unloadTime > 0 && now >= bundle.unloadTime)
                {
                    bundle.unloadTime = 0;
                    bundle.ab.Unload(true);
                    bundle.ab = null;
                }
            }
        }
    }

    /// <summary>
    /// Returns the existing bundle of that name, or creates and registers one whose path is under
    /// resourcePath.
    /// </summary>
    public Bundle getBundle(string name)
    {
        if (bundles.ContainsKey(name))
        {
            return bundles[name];
        }

        Bundle bundle = new Bundle();
        bundle.name = name;
        bundle.path = resourcePath + "/" + name;
        bundles[name] = bundle;
        return bundle;
    }

    public Asset getAsset(string name)
    {
        if (assets.ContainsKey(name))
        {
            return assets[name];
        }

        Asset asset = new Asset();
        asset.name = name;
        assets[name] = asset;
        return asset;
    }

    /// <summary>
    /// inc runs first so the bundle file and the dependencies are loaded before LoadAsset reads
    /// from the bundle. Each call must be matched by one unload.
    /// </summary>
    public object load(string res)
    {
        if (!assets.ContainsKey(res))
        {
            throw new Exception(string.Format("resource {0} not found", res));
        }

        Asset asset = assets[res];
        asset.inc();
        if (asset.obj == null)
        {
            float t = Time.realtimeSinceStartup;
            asset.obj = asset.bundle.ab.LoadAsset(res);
            Tracer.traceResource(res, Time.realtimeSinceStartup - t);
        }
        return asset.get();
    }

    /// <summary>
    /// When the object is already loaded, the callback runs at once inside this call; otherwise it
    /// runs later from update. The count is raised either way.
    /// </summary>
    public void loadAsync(string res, LuaFunction callback)
    {
        if (!assets.ContainsKey(res))
        {
            throw new Exception(string.Format("resource {0} not found", res));
        }

        {
            Asset asset = assets[res];
            asset.inc();
            if (asset.obj != null)
            {
                callback.Call(asset.get());
                return;
            }

            Request req = new Request();
            req.asset = asset;
            req.request = asset.bundle.ab.LoadAssetAsync(res);
            // get runs when the request completes, so a texture is turned into a sprite at that
            // point.
            req.action = () => {
                callback.Call(asset.get());
            };
            req.requestTime = Time.realtimeSinceStartup;

            lock (requests)
            {
                requests.Add(req);
            }
        }
    }

    /// <summary>
    /// Lowering the count to zero drops the cached object, and the bundle is scheduled for
    /// unloading once its own count also reaches zero.
    /// </summary>
    public void unload(string res)
    {
        if (!assets.ContainsKey(res))
        {
            throw new Exception(string.Format("resource {0} not found", res));
        }

        assets[res].dec();
    }

    public class Bundle
    {
        public string path;
        /// <summary>
        /// Raised once per inc of any asset in this bundle, so it counts asset references, not
        /// assets.
        /// </summary>
        public int cref = 0;
        public AssetBundle ab;
        public float unloadTime = 0;
        public string name = "unknown";
        public List<Asset> assets = new List<Asset>();

        public void inc()
        {
            // Only the change from zero to one loads anything. If an unload is pending, cancelling
            // it keeps the bundle still in memory.
            if (cref++ == 0)
            {
                if (unloadTime > 0)
                {
                    unloadTime = 0;
                    return;
                }

                float t = Time.realtimeSinceStartup;
                ab = AssetBundle.LoadFromMemory(File.ReadAllBytes(path));
                Tracer.traceResource(name, Time.realtimeSinceStartup - t);
            }
        }

        public void dec()
        {
            // For example, a bundle released at 100 s gets an unloadTime of 160 and is unloaded by
            // the first scan at or after that.
            if (--cref == 0 && unloadTime == 0)
            {
                unloadTime = Time.realtimeSinceStartup + ResourceManager.BundleCacheTime;
            }
        }
    }

    public class Asset
    {
        public string name = "unknwon";
        public string dependenciesConfig = "";
        public int cref = 0;
        public List<Asset> dependencies = new List<Asset>();
        public Bundle bundle;
        public object obj;

        public void inc()
        {
            // Bundle and dependencies are raised on every call, not only the first, so dec must be
            // called the same number of times.
            bundle.inc();
            foreach (Asset asset in dependencies)
            {
                asset.inc();
            }
            ++cref;
        }

        public void dec()
        {
            // The object is dropped at zero, so the next load reads it from the bundle again.
            if (--cref == 0)
            {
                obj = null;
            }
            foreach (Asset asset in dependencies)
            {
                asset.dec();
            }
            bundle.dec();
        }

        public object get()
        {
            // A texture is returned as a sprite covering the whole texture with a centred pivot,
            // and a new sprite is made on each call.
            if (obj is Texture2D)
            {
                Texture2D t = obj as Texture2D;
                return Sprite.Create(t, new Rect(0,0,t.width,t.height), new Vector2(0.5f, 0.5f));
            }
            return obj;
        }
    }

    public class Request
    {
        public Asset asset;
        /// <summary>
        /// The bundle request being polled; requestTime is used only to trace how long the load
        /// took.
        /// </summary>
        public AssetBundleRequest request;
        public Action action;
        public float requestTime;
    }
}

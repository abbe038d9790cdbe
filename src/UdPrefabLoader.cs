/*
 * Game-specific prefab loader: its singleton accessors return the registered KoPrefabLoader cast
 * to this type, and Initialize replaces the managed asset lookup table after the base setup.
 */
using Quavarel.Managers;
using Quavarel;
using System.Collections.Generic;



//This class extends KoPrefabLoader to add additional behaviors and specializations.
public class UdPrefabLoader : KoPrefabLoader
{

    public UdPrefabLoader()
    {
    }

    public static UdPrefabLoader Get
    {
        get
        {
            // The as cast yields null if the registered loader is not a UdPrefabLoader.
            return KoSingletonManager<KoPrefabLoader>.Get as UdPrefabLoader;
        }
    }

    public static UdPrefabLoader GetAsIs
    {
        get
        {
            return KoSingletonManager<KoPrefabLoader>.GetAsIs as UdPrefabLoader;
        }
    }

    public override void Initialize()
    {
        base.Initialize();

        // Replaces any table built by base.Initialize with a single entry: key "test" points at
        // the "Revolver" sub-asset in the "guns" bundle.
        this.managedAssetDataLookupTable = new Dictionary<string, KoManagedAssetData>()
        {
            {"test", new KoManagedAssetData { id = "guns", assetBundleID = "guns", subAssetID = "Revolver"}}
        };
    }

}

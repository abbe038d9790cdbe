using Quavarel.Managers;
using PrideLin;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EndlessEngine;

//This class extends KoLoadableManager and, when loaded, signals that the static data has finished loading.
public class UdTimLoader : KoLoadableManager<UdTimLoader>, ILoadable
{
    protected LoadResponse loadResponse;

    public UdTimLoader()
    {
    }

    public IEnumerator BeginLoad()
    {
        //While we are not yet loaded, do nothing.
        while (!KoSingletonManager<EsStaticData>.Instance.DataLoaded)
        {
            yield return new WaitForEndOfFrame();
        }

        //Signal we are loaded
        SetLoadResponse(true);
        IsLoaded = true;
    }

    bool ILoadable.IsLoaded
    {
        get
        {
            return this.IsLoaded;
        }
        set
        {
            this.IsLoaded = value;
        }
    }

    public void ResetData()
    {
        // Resetting is not supported for this loader.
        throw new NotSupportedException();
    }

    public LoadResponse GetLoadResponse()
    {
        return loadResponse;
    }

    public void SetLoadResponse(bool loadComplete, bool success = true, string message = "")
    {
        loadResponse.loadComplete = loadComplete;
        loadResponse.success = success;
        loadResponse.message = message;
    }
}

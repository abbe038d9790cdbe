using System;
using Quavarel;

/// <summary>
/// Simple data object that holds context about a player account login,
/// while an error occurred and the users needs to decide how to proceed
/// </summary>
public class UdPlayFabChangeContext
{
    public readonly String oldPlayFabID;
    public readonly String newPlayFabID;
    public readonly String oldUUID;
    public readonly String newUUID;
    public readonly KoLoadingContext cloudLoadContext;

    /// <summary>
    /// Makes the choice one-shot: after either option runs, both throw.
    /// </summary>
    bool hasInvokedCallback;
    Action useLocalSaveCallback;
    Action useCloudSaveCallback;

    /// <summary>
    /// Callbacks are optional; a missing one just records the choice without running anything.
    /// </summary>
    public UdPlayFabChangeContext(String oldPlayFabID, String newPlayFabID, String oldUUID, String newUUID,
                                            KoLoadingContext cloudLoadContext, Action localCallback = null, Action cloudCallback = null)
    {
        this.oldPlayFabID = oldPlayFabID;
        this.newPlayFabID = newPlayFabID;
        this.oldUUID = oldUUID;
        this.newUUID = newUUID;
        this.cloudLoadContext = cloudLoadContext;
        this.useLocalSaveCallback = localCallback;
        this.useCloudSaveCallback = cloudCallback;
    }

    /// <summary>
    /// PlayFab / cloud logic should not be re-ran on the next load
    /// </summary>
    public void UseLocalSave()
    {
        if (hasInvokedCallback)
            throw new NotSupportedException("A callback has already been invoked");

        // The flag is set before the callback runs, so a callback that throws still counts as the
        // choice.
        hasInvokedCallback = true;

        if (this.useLocalSaveCallback != null)
            this.useLocalSaveCallback();
    }

    /// <summary>
    /// local logic should not be re-ran - use PlayFab _and_ cloud on next load
    /// </summary>
    public void UseCloudSave()
    {
        if (hasInvokedCallback)
            throw new NotSupportedException("A callback has already been invoked");

        hasInvokedCallback = true;
        
        if (this.useCloudSaveCallback != null)
            this.useCloudSaveCallback();
    }
}

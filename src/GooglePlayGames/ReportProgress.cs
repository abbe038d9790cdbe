/*
 * Delegate reporting progress for an id, with a boolean completion callback.
 */
namespace GooglePlayGames
{
    using System;

    internal delegate void ReportProgress(string id, double progress, Action<bool> callback);
}

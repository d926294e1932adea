using UnityEngine;
using System;

namespace GooglePlayGames
{
    /// <summary>
    /// Delegate that reports progress for an identified item and answers through a boolean
    /// callback.
    /// </summary>
    internal delegate void ReportProgress(string id, double progress,
        Action<bool> callback);
}

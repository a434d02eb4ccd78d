using System.Collections.Generic;
using HabitTrack.Desktop.Models;
using HabitTrack.Desktop.Services;

namespace HabitTrack.Desktop.Controllers
{
    /// <summary>
    /// The outcome of asking the backend to refresh the structure. It is plain data with no
    /// WinForms dependency, so it can be unit tested.
    /// </summary>
    public class SyncOutcome
    {
        /// <summary>
        /// State says whether the refresh succeeded; Message is the text for the user and Error
        /// holds the technical reason.
        /// </summary>
        public SyncState State { get; init; }

        /// <summary>The message to show to the user.</summary>
        public string Message { get; init; } = "";

        /// <summary>The reason the sync failed, if it failed.</summary>
        public string? Error { get; init; }

        /// <summary>Queued edits that the server refused.</summary>
        public List<string> Rejected { get; init; } = new List<string>();
    }
}

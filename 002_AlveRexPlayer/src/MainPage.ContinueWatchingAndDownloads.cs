using Android.Content;
using Android.OS;
#if ANDROID
using Android.Telecom;
#endif
using AlveRex.Player.Services;
#if ANDROID
using AlveRex.Player.Utils;
#endif
using Microsoft.Maui.Layouts;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using Microsoft.Extensions.DependencyInjection;
using System.Net.NetworkInformation;
using System.Net.Http.Json;
using System.Net.WebSockets;
using System.Text.Json.Nodes;
#if ANDROID
using Java.Security.Cert;
#endif

namespace AlveRex.Player
{
    public partial class MainPage : ContentPage, IQueryAttributable
    {
        /// <summary>
        /// Holds the views of one continue-watching tile together so its image and progress can be
        /// updated as a unit.
        /// </summary>
        private sealed class ContinueWatchingGridCell
        {
            public Frame Frame { get; }
            public Layout ContentLayout { get; }
            public Image Image { get; }
            public Border ProgressBorder { get; }
            public Label ProgressLabel { get; }

            public ContinueWatchingGridCell(
                Frame frame,
                Layout contentLayout,
                Image image,
                Border progressBorder,
                Label progressLabel)
            {
                Frame = frame;
                ContentLayout = contentLayout;
                Image = image;
                ProgressBorder = progressBorder;
                ProgressLabel = progressLabel;
            }
        }

        private sealed class ActivateDownloadedItemResult
        {
            public bool Success { get; }
            public string? ErrorMessageKey { get; }
            public AlveRex.Shared.Player.StreamUrlInformation? StreamInformation { get; }

            /// <summary>
            /// Private so that only Succeeded and Failed create results, which keeps
            /// StreamInformation non-null exactly when Success is true and ErrorMessageKey set only
            /// on failure.
            /// </summary>
            private ActivateDownloadedItemResult(bool success, string? errorMessageKey, AlveRex.Shared.Player.StreamUrlInformation? streamInformation)
            {
                Success = success;
                ErrorMessageKey = errorMessageKey;
                StreamInformation = streamInformation;
            }

            public static ActivateDownloadedItemResult Succeeded(AlveRex.Shared.Player.StreamUrlInformation streamInformation)
                => new ActivateDownloadedItemResult(true, null, streamInformation);

            public static ActivateDownloadedItemResult Failed(string messageKey)
                => new ActivateDownloadedItemResult(false, messageKey, null);
        }

        private sealed class ActivateDownloadObserverMap
        {
            /// <summary>
            /// Keyed by queue item id, so each id holds at most one observer at a time.
            /// </summary>
            private readonly Dictionary<int, EventHandler<DownloadProgressEventArgs>> _observers = [];

            /// <summary>
            /// Returns false with a null observer when the id is absent, so a repeated removal is
            /// harmless.
            /// </summary>
            public bool TryRemove(int queueItemId, out EventHandler<DownloadProgressEventArgs>? observer)
                => _observers.Remove(queueItemId, out observer);

            /// <summary>
            /// Storing under an id that is already present replaces the earlier observer without
            /// detaching it, so a caller that needs it gone must take it out with TryRemove first.
            /// </summary>
            public void Store(int queueItemId, EventHandler<DownloadProgressEventArgs> observer)
                => _observers[queueItemId] = observer;
        }
    }
}

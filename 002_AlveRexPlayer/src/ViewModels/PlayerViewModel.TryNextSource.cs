using System.Net;
using System.Text.Json;
using Android.OS;
using Android.Runtime;
using AlveRex.Player.Services;
using AlveRex.Shared.Dtos;
#if ANDROID
using AlveRex.Shared.Enums;
#endif
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using AlveRex.Player.Views;
using AlveRex.Player;

namespace AlveRex.Player.ViewModels;

public partial class PlayerViewModel : ObservableObject, IDisposable
{
    /// <summary>
    /// Resolves the source at _currentSourceIndex into a playable URL plus request headers, then
    /// hands it to the engine. Each resolver block below tests the current source.StreamUrl, so a
    /// URL rewritten by an earlier block can be matched again by a later one. Moving a block
    /// changes which resolvers get to see which URLs.
    /// </summary>
    private async Task TryNextSourceAsync(CancellationToken ct)
    {
        // Without an engine there is nothing to play into, so the call does nothing and no status
        // is shown.
        if (_engine is null)
            return;

        // An index at or past the end means every source has been tried. This is the only place
        // where the all-failed message is set.
        if (_currentSourceIndex >= Sources.Count)
        {
            // When the engine reported an error detail, it is appended to the failure message; a
            // blank or whitespace-only detail falls back to the plain message.
            StatusMessage = string.IsNullOrWhiteSpace(_lastEngineErrorDetail)
                ? "كل المصادر فشلت، حاول مرة أخرى لاحقًا"
                : $"كل المصادر فشلت — {_lastEngineErrorDetail}";
            return;
        }

        // Cancel the resolve token from the previous attempt before replacing it, so a resolver
        // still awaiting for an older source stops instead of finishing late.
        _sourceResolveCts?.Cancel();
        _sourceResolveCts?.Dispose();
        // A fresh token is made for every attempt and shared by all resolvers below; those that
        // take none are awaited with it, so a stale attempt stops when it is cancelled.
        _sourceResolveCts = new CancellationTokenSource();
        var resolveToken = _sourceResolveCts.Token;
        // Work on a local copy. The list entry is overwritten at chosen points so that retries and
        // later code see the resolved form.
        var source = Sources[_currentSourceIndex];

        // طبقة M3U: إن كان مصدر المعاينة مقطعاً/رابط لحظي لقناة M3U نفكّه إلى (الرابط + الهيدرز المطلوبة من الهاتف)
        var m3uEntry = M3uSnippetParser.TryParse(source.StreamUrl);
        // A null result means the URL is not an M3U snippet, and the source passes through
        // unchanged.
        if (m3uEntry is not null)
        {
            // The type is forced to hls only when the extracted URL contains .m3u8 anywhere,
            // case-insensitively; otherwise the original type is kept. Each header from the
            // snippet replaces the existing one only when it is present.
            source = source with
            {
                StreamUrl = m3uEntry.Url,
                StreamType = m3uEntry.Url.Contains(".m3u8", StringComparison.OrdinalIgnoreCase) ? "hls" : source.StreamType,
                Playback = source.Playback with
                {
                    UserAgent = m3uEntry.UserAgent ?? source.Playback.UserAgent,
                    Referer = m3uEntry.Referer ?? source.Playback.Referer,
                    Origin = m3uEntry.Origin ?? source.Playback.Origin,
                },
            };
            // Storing the decoded entry means a later retry of this index starts from the plain
            // URL rather than parsing the snippet again.
            Sources[_currentSourceIndex] = source;
        }
        // Per-source channel state is reset before any new resolution, so a previous channel's id
        // or refresh flag never carries over to this source.
        _currentAlkassChannelId = null;
        _alkassRefreshAttempted = false;
        // The fallback-server message appears only for sources after the first; the first source
        // starts with no message.
        StatusMessage = _currentSourceIndex == 0 ? null : "جاري تجربة سيرفر بديل...";
        IsBuffering = true;

        // A saved fallback position takes precedence whenever the stream is seekable and the
        // position is above zero. Otherwise only the first source honours the requested start,
        // converted from seconds to milliseconds. Example: _startPositionSeconds = 90 gives 90000
        // ms on source 0; on source 1 with no fallback position, playback starts at 0.
        // Non-seekable streams always start at 0.
        var startMs = IsSeekable && _fallbackPositionMs > 0
            ? _fallbackPositionMs
            : IsSeekable && _currentSourceIndex == 0
                ? _startPositionSeconds * 1000L
                : 0L;

        // Exactly one item, the one whose Index matches the current index, is marked active; all
        // others are cleared.
        foreach (var s in SourceItems)
            s.IsActive = s.Index == _currentSourceIndex;
        // Health is assumed good for a new source until playback reports otherwise.
        CurrentSourceHealthy = true;

        // إلغاء أي تجارب خلفية عالقة من مصدر سابق
        _autoDowngradeCts?.Cancel();
        _autoUpgradeCts?.Cancel();
        _variantPrefetchCts?.Cancel();
        _pendingUpgradeCheckCts?.Cancel();
        _cooldownRetryCts?.Cancel();
        // Variant and quality state belongs to the source being replaced. It is cleared so that
        // only the ForaFile block near the end can repopulate it for this source.
        _pendingUpgradeFromVariant = null;
        _autoUpgradeFailedHeights.Clear();
        _currentVariants = [];
        _currentPlayingVariant = null;
        _resolvedVariantUrlCache.Clear();
        // Auto quality is the default for every new source.
        _autoQualityMode = true;

        // Channel-id URLs are resolved through the channel service before any catalog resolver
        // runs. The channel id is kept so later code can refer to it.
        if (AlkassService.TryGetChannelId(source.StreamUrl, out var channelId))
        {
            _currentAlkassChannelId = channelId;
            StatusMessage = "جاري تحميل القناة...";
            var resolved = await _alkassService.GetStreamUrlAsync(channelId, resolveToken);
            // On a null or blank result the method stops with buffering off and an unavailable
            // message. It does not advance to the next source here.
            if (string.IsNullOrWhiteSpace(resolved))
            {
                IsBuffering = false;
                StatusMessage = "القناة غير متاحة حالياً";
                return;
            }
            // The resolved channel URL is treated as HLS. The list entry is not updated at this
            // point; the write further down stores it.
            source = source with { StreamUrl = resolved, StreamType = "hls" };
        }

        // روابط Aloula: استخراجها من الهاتف قبل التشغيل
        if (_isCatalogSource && AloulaStreamResolver.IsSupportedUrl(source.StreamUrl, _settingsService.GetCurrentSettings().AloulaHosts))
        {
            var aloulaStream = await _aloulaResolver.ResolveAsync(source.StreamUrl, source.Playback.UserAgent, resolveToken, _settingsService.GetCurrentSettings().AloulaHosts);
            // A null result leaves the source untouched, and the blocks below still get a chance
            // to match the original URL.
            if (aloulaStream is not null)
            {
                source = source with
                {
                    StreamUrl = aloulaStream.MediaUrl,
                    StreamType = "hls",
                    Playback = source.Playback with
                    {
                        UserAgent = aloulaStream.UserAgent,
                        Referer = aloulaStream.Referer,
                    },
                };
            }
        }

        // استخراج رابط voe من الهاتف
        if (_isCatalogSource && VoeStreamResolver.IsSupportedUrl(source.StreamUrl, _settingsService.GetCurrentSettings().VoeHosts))
        {
            StatusMessage = "جاري استخراج رابط البث...";
            var voeStream = await _voeResolver.ResolveAsync(source.StreamUrl, source.Playback.UserAgent, source.Playback.Referer, resolveToken, _settingsService.GetCurrentSettings().VoeHosts);
            // Unlike most resolvers, a voe failure ends the attempt with an error message and no
            // fallback to the next source.
            if (voeStream is null)
            {
                IsBuffering = false;
                StatusMessage = "تعذّر استخراج رابط البث";
                return;
            }
            source = source with
            {
                StreamUrl = voeStream.MediaUrl,
                StreamType = voeStream.StreamType,
                Playback = source.Playback with
                {
                    UserAgent = voeStream.UserAgent,
                    Referer = voeStream.Referer,
                    Origin = new Uri(voeStream.Referer).GetLeftPart(UriPartial.Authority),
                },
            };
        }

        // SNRT live channels
        if (_isCatalogSource && SnrtLiveStreamResolver.IsSupportedUrl(source.StreamUrl, _settingsService.GetCurrentSettings().SnrtLiveHosts))
        {
            var snrtStream = await _snrtLiveResolver.ResolveAsync(source.StreamUrl, source.Playback.UserAgent, resolveToken, _settingsService.GetCurrentSettings().SnrtLiveHosts);
            if (snrtStream is not null)
            {
                source = source with
                {
                    StreamUrl = snrtStream.MediaUrl,
                    StreamType = "hls",
                    Playback = source.Playback with
                    {
                        UserAgent = snrtStream.UserAgent,
                        Referer = snrtStream.Referer,
                    },
                };
            }
        }

        // فيسبوك فيديو: محاولة استخراج تيار mp4 مباشر.
        if (_isCatalogSource && FacebookVideoStreamResolver.IsSupportedUrl(source.StreamUrl))
        {
            var facebookVideoStream = await _facebookVideoResolver.ResolveAsync(source.StreamUrl, source.Playback.UserAgent, resolveToken);
            if (facebookVideoStream is not null)
            {
                // Only the user agent is replaced. Referer and Origin keep their previous values.
                source = source with
                {
                    StreamUrl = facebookVideoStream.MediaUrl,
                    StreamType = "mp4",
                    Playback = source.Playback with { UserAgent = facebookVideoStream.UserAgent },
                };
            }
        }

        // Akwam: direct CDN file.
        if (_isCatalogSource && AkwamStreamResolver.IsSupportedUrl(source.StreamUrl, _settingsService.GetCurrentSettings().AkwamHosts))
        {
            var akwamResult = await _akwamResolver.ResolveAsync(source.StreamUrl, source.Playback.UserAgent, resolveToken, _settingsService.GetCurrentSettings().AkwamHosts);
            if (akwamResult is not null)
            {
                source = source with
                {
                    StreamUrl = akwamResult.MediaUrl,
                    StreamType = "mp4",
                    Playback = source.Playback with
                    {
                        UserAgent = akwamResult.UserAgent,
                        Referer = akwamResult.Referer,
                        Origin = akwamResult.Referer.TrimEnd('/'),
                    },
                };
            }
        }

        // Generic direct-video pages
        if (_isCatalogSource && DirectVideoPageResolver.IsSupportedUrl(source.StreamUrl))
        {
            var directStream = await _directVideoPageResolver.ResolveAsync(source.StreamUrl, source.Playback.UserAgent, source.Playback.Referer, resolveToken);
            if (directStream is not null)
            {
                source = source with
                {
                    StreamUrl = directStream.MediaUrl,
                    StreamType = directStream.StreamType,
                    Playback = source.Playback with
                    {
                        UserAgent = directStream.UserAgent,
                        Referer = directStream.Referer,
                    },
                };
            }
        }

        // This stores every rewrite made by the blocks above, none of which write the list
        // themselves, in one step before the resolvers that do write it.
        Sources[_currentSourceIndex] = source;

        // BTolat: يُحلّ هنا وتُحفظ النتيجة في Sources[index]
        if (_isCatalogSource && BtolatStreamResolver.IsSupportedPageUrl(source.StreamUrl, _settingsService.GetCurrentSettings().BtolatHosts))
        {
            var btolatResults = await _btolatResolver.ResolveAsync(source.StreamUrl, source.Playback.UserAgent, resolveToken, _settingsService.GetCurrentSettings().BtolatHosts);
            // The first result is used, and an empty list leaves the source unchanged.
            var bestBtolat = btolatResults.FirstOrDefault();
            if (bestBtolat is not null)
            {
                // The extension test is a substring match anywhere in the URL, so a query string
                // containing .mp4 also counts. When no stream extension matches, the URL is
                // replaced but the type and headers are kept.
                var isStreamUrl = new[] { ".m3u8", ".mpd", ".mp4", ".webm" }.Any(e => bestBtolat.MediaUrl.Contains(e, StringComparison.OrdinalIgnoreCase));
                source = source with
                {
                    StreamUrl = bestBtolat.MediaUrl,
                    StreamType = !isStreamUrl
                        ? source.StreamType
                        : (new Uri(bestBtolat.MediaUrl).AbsolutePath.EndsWith(".mp4", StringComparison.OrdinalIgnoreCase) ? "mp4" : "hls"),
                    Playback = !isStreamUrl
                        ? source.Playback
                        : source.Playback with
                        {
                            Referer = bestBtolat.Referer,
                            UserAgent = "Mozilla/5.0 (Linux; Android 10; K) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/120.0.0.0 Mobile Safari/537.36",
                        },
                };
                Sources[_currentSourceIndex] = source;
            }
        }

        // YouTube Live: استخراج البث هنا في الهاتف؛ إن لم يُستخرج يُطلب التضمين
        // وإلا يكمل التسلسل للسيرفر التالي.
        if (_isCatalogSource && YouTubeLiveStreamResolver.IsSupportedUrl(source.StreamUrl))
        {
            StatusMessage = "جاري استخراج بث YouTube...";
            var youTubeLive = await _youTubeLiveResolver.ResolveAsync(source.StreamUrl, source.Playback.UserAgent, resolveToken);
            // On success the Origin header is cleared, so an Origin set by an earlier block is not
            // sent with this stream.
            if (youTubeLive is not null)
            {
                source = source with
                {
                    StreamUrl = youTubeLive.MediaUrl,
                    StreamType = youTubeLive.StreamType,
                    Playback = source.Playback with
                    {
                        UserAgent = youTubeLive.UserAgent,
                        Referer = youTubeLive.Referer,
                        Origin = null,
                    },
                };
                Sources[_currentSourceIndex] = source;
            }
            else
            {
                // When extraction fails but a video id can still be read, the UI is asked to show
                // an embedded player. The method returns without calling the engine.
                var embedVideoId = YouTubeLiveStreamResolver.TryExtractVideoId(source.StreamUrl);
                if (embedVideoId is not null)
                {
                    // Title is captured before dispatch so the handler gets the value from this
                    // moment, even if it changes before the main thread runs.
                    var title = Title;
                    MainThreadInvoke(() => YouTubeEmbedRequested?.Invoke(embedVideoId, title));
                    return;
                }
                // Without a video id this source is given up and the next one is tried on the main
                // thread. Returning here keeps this call from continuing to play.
                MainThreadInvoke(TryNextSourceOrFail);
                return;
            }
        }

        // man1.ted: استخراج الرابط والهيدرز من الهاتف
        if (_isCatalogSource && Man1tedStreamResolver.IsSupportedUrl(source.StreamUrl, _settingsService.GetCurrentSettings().Man1tedHosts))
        {
            StatusMessage = "جاري استخراج رابط البث...";
            var man1ted = await _man1tedResolver.ResolveAsync(source.StreamUrl, source.Playback.UserAgent, resolveToken, _settingsService.GetCurrentSettings().Man1tedHosts);
            if (man1ted is not null)
            {
                source = source with
                {
                    StreamUrl = man1ted.MediaUrl,
                    StreamType = "hls",
                    Playback = source.Playback with
                    {
                        UserAgent = man1ted.UserAgent,
                        Referer = man1ted.Referer,
                        Origin = man1ted.Origin,
                    },
                };
                Sources[_currentSourceIndex] = source;
            }
        }

        // WideIPTV: resolved phone-side with its own headers.
        if (_isCatalogSource && WideIptvStreamResolver.IsSupportedUrl(source.StreamUrl, _settingsService.GetCurrentSettings().WideIptvHosts))
        {
            StatusMessage = "جاري استخراج رابط البث...";
            var wideIptvStream = await _wideIptvResolver.ResolveAsync(source.StreamUrl, source.Playback.UserAgent, resolveToken, _settingsService.GetCurrentSettings().WideIptvHosts);
            if (wideIptvStream is not null)
            {
                source = source with
                {
                    StreamUrl = wideIptvStream.MediaUrl,
                    StreamType = wideIptvStream.StreamType,
                    Playback = source.Playback with
                    {
                        UserAgent = wideIptvStream.UserAgent,
                        Referer = wideIptvStream.Referer,
                        Origin = wideIptvStream.Origin,
                    },
                };
                Sources[_currentSourceIndex] = source;
            }
        }

        // Yasir TV — حل الهاتف + إدراج المصادر البديلة بعد المصدر الحالي
        if (_isCatalogSource && YasirTvStreamResolver.IsSupportedUrl(source.StreamUrl))
        {
            StatusMessage = "جاري استخراج رابط البث...";
            var yasirTvStream = await _yasirTvResolver.ResolveAsync(source.StreamUrl, source.Playback.UserAgent, source.Playback.Referer, resolveToken);
            if (yasirTvStream is not null)
            {
                source = source with
                {
                    StreamUrl = yasirTvStream.MediaUrl,
                    StreamType = "yasirtv",
                    Playback = source.Playback with
                    {
                        UserAgent = yasirTvStream.UserAgent,
                        Referer = yasirTvStream.Referer,
                        Origin = yasirTvStream.Origin,
                    },
                };
                Sources[_currentSourceIndex] = source;
                // Alternate streams are inserted directly after the current index, so they are
                // tried next, before the sources that were already queued.
                if (yasirTvStream.AlternateSources is { Count: > 0 })
                {
                    // The insert position moves forward with each item to keep the alternates in
                    // their returned order. Example: at index 2 with three alternates, they land
                    // at 3, 4 and 5, and the old index 3 moves to 6.
                    var insert = _currentSourceIndex + 1;
                    foreach (var alt in yasirTvStream.AlternateSources)
                    {
                        // Alternates reuse the headers of the resolved primary stream and take the
                        // same yasirtv type.
                        var altDto = new PlaySourceDto(
                            alt.Name,
                            alt.MediaUrl,
                            "yasirtv",
                            source.Playback,
                            null,
                            null,
                            null);
                        Sources.Insert(insert++, altDto);
                    }
                    // The visible source items are rebuilt because the list indices have shifted.
                    PopulateSourceItems();
                }
            }
        }

        // Ostora live
        if (_isCatalogSource && OstoraStreamResolver.IsSupportedUrl(source.StreamUrl))
        {
            // This block only forces the type to hls and does not rewrite the URL.
            source = source with { StreamType = "hls" };
            Sources[_currentSourceIndex] = source;
        }

        // MyElitep
        if (_isCatalogSource && MyElitepStreamResolver.IsSupportedUrl(source.StreamUrl, _settingsService.GetCurrentSettings().MyElitepHosts))
        {
            var myElitepStream = await _myElitepResolver.ResolveAsync(source.StreamUrl, source.Playback.UserAgent, resolveToken, _settingsService.GetCurrentSettings().MyElitepHosts);
            if (myElitepStream is not null)
            {
                source = source with
                {
                    StreamUrl = myElitepStream.MediaUrl,
                    StreamType = "mp4",
                    Playback = source.Playback with
                    {
                        UserAgent = myElitepStream.UserAgent,
                        Referer = null,
                        Origin = null
                    }
                };
                Sources[_currentSourceIndex] = source;
            }
        }

        // ForaFile
        if (_isCatalogSource && ForaFileStreamResolver.IsSupportedUrl(source.StreamUrl, _settingsService.GetCurrentSettings().ForaFileHosts))
        {
            var ffStream = await _foraFileResolver.ResolveAsync(source.StreamUrl, source.Playback.UserAgent, resolveToken, _settingsService.GetCurrentSettings().ForaFileHosts);
            if (ffStream is not null)
            {
                source = source with
                {
                    StreamUrl = ffStream.MediaUrl,
                    StreamType = "mp4",
                    Playback = source.Playback with
                    {
                        Referer = ffStream.Referer,
                        UserAgent = ffStream.UserAgent
                    }
                };
                Sources[_currentSourceIndex] = source;
            }
        }

        // yacineTV links
        if (_isCatalogSource && YacineStreamResolver.IsSupportedUrl(source.StreamUrl, _settingsService.GetCurrentSettings().YacineApiBaseUrl))
        {
            var yacineSettings = _settingsService.GetCurrentSettings();
            // Firebase settings are applied through a static call before each resolve, so the
            // resolver always uses the current settings values.
            YacineStreamResolver.ConfigureFirebase(
                yacineSettings.YacineFirebaseApiKey,
                yacineSettings.YacineFirebaseProjectId,
                yacineSettings.YacineFirebaseAppId);
            var yacineStream = await _yacineResolver.ResolveAsync(
                source.StreamUrl,
                source.Playback.UserAgent,
                resolveToken,
                yacineSettings.YacineApiBaseUrl,
                yacineSettings.YacineSecretKey,
                yacineSettings.YacineUserAgent,
                msg => MainThreadInvoke(() => StatusMessage = msg));
            if (yacineStream is not null)
            {
                source = source with
                {
                    StreamUrl = yacineStream.MediaUrl,
                    StreamType = "hls",
                    Playback = source.Playback with
                    {
                        Referer = yacineStream.Referer,
                        UserAgent = yacineStream.UserAgent
                    }
                };
                Sources[_currentSourceIndex] = source;
            }
        }

        // Catch-all for /cat/ URLs
        if (_isCatalogSource && source.StreamUrl.Contains("/cat/", StringComparison.OrdinalIgnoreCase))
        {
            var catResolved = await ResolveCatGatewayAsync(source).WaitAsync(resolveToken);
            if (catResolved is not null)
            {
                source = catResolved;
                Sources[_currentSourceIndex] = source;
            }
        }

        // Dailymotion
        if (_isCatalogSource && DailymotionStreamResolver.IsSupportedUrl(source.StreamUrl))
        {
            StatusMessage = "جاري استخراج رابط Dailymotion...";
            var dailymotionResult = await _dailymotionResolver.ResolveAsync(source.StreamUrl, source.Playback.UserAgent, resolveToken);
            // A Dailymotion failure skips to the next source instead of trying the remaining
            // blocks.
            if (dailymotionResult is null)
            {
                MainThreadInvoke(TryNextSourceOrFail);
                return;
            }

            source = source with
            {
                StreamUrl = dailymotionResult.MediaUrl,
                StreamType = "hls",
                Playback = source.Playback with
                {
                    UserAgent = dailymotionResult.UserAgent,
                    Referer = dailymotionResult.Referer,
                    Origin = dailymotionResult.Origin,
                    CustomHeadersJson = !string.IsNullOrEmpty(dailymotionResult.CookieHeader)
                        ? JsonSerializer.Serialize(new Dictionary<string, string> { ["Cookie"] = dailymotionResult.CookieHeader })
                        : source.Playback.CustomHeadersJson,
                },
            };
            Sources[_currentSourceIndex] = source;
        }

        // FootArchives — تجهيز الشوط من جهاز العرض نفسه.
        if (_isCatalogSource && FootArchivesStreamResolver.IsSupportedUrl(source.StreamUrl, _settingsService.GetCurrentSettings().FootArchivesHosts))
        {
            StatusMessage = "جاري تجهيز الشوط من جهازك...";
            var footResult = await _footArchivesResolver.ResolveAsync(source.StreamUrl, source.Playback.UserAgent, resolveToken, _settingsService.GetCurrentSettings().FootArchivesHosts);
            // A failure here also moves on to the next source on the main thread.
            if (footResult is null)
            {
                MainThreadInvoke(TryNextSourceOrFail);
                return;
            }

            source = source with
            {
                StreamUrl = footResult.MediaUrl,
                StreamType = footResult.StreamType,
                Playback = source.Playback with
                {
                    UserAgent = footResult.UserAgent,
                    Referer = footResult.Referer,
                    Origin = footResult.Origin,
                    CustomHeadersJson = !string.IsNullOrEmpty(footResult.CookieHeader)
                        ? JsonSerializer.Serialize(new Dictionary<string, string> { ["Cookie"] = footResult.CookieHeader })
                        : source.Playback.CustomHeadersJson,
                },
            };
            Sources[_currentSourceIndex] = source;
        }

        // CimaLight watch pages need their embedded stream resolved phone-side.
        if (_isCatalogSource && CimaLightStreamResolver.IsWatchPageUrl(source.StreamUrl, _settingsService.GetCurrentSettings().CimaLightHosts))
        {
            var cimaLightStream = await _cimaLightResolver.ResolveAsync(source.StreamUrl, source.Playback.UserAgent, _settingsService.GetCurrentSettings().CimaLightHosts).WaitAsync(resolveToken);
            if (cimaLightStream is not null)
            {
                source = source with
                {
                    StreamUrl = cimaLightStream.MediaUrl,
                    StreamType = "mp4",
                    Playback = source.Playback with
                    {
                        Referer = cimaLightStream.Referer,
                        UserAgent = cimaLightStream.UserAgent
                    },
                };
                Sources[_currentSourceIndex] = source;
            }
        }

        if (_isCatalogSource && DaddyLiveStreamResolver.IsSupportedUrl(source.StreamUrl))
        {
            var daddyliveStream = await _daddyLiveResolver.ResolveAsync(
                source.StreamUrl,
                source.Playback.UserAgent,
                source.Playback.Referer,
                source.Playback.Origin,
                null,
                resolveToken);
            if (daddyliveStream is not null)
            {
                source = source with
                {
                    StreamUrl = daddyliveStream.MediaUrl,
                    StreamType = daddyliveStream.StreamType,
                    Playback = source.Playback with
                    {
                        Referer = daddyliveStream.Referer,
                        Origin = daddyliveStream.Origin,
                        UserAgent = daddyliveStream.UserAgent,
                    },
                };
                Sources[_currentSourceIndex] = source;
            }
        }

        if (_isCatalogSource && EpiEmbedsStreamResolver.IsSupportedUrl(source.StreamUrl, _settingsService.GetCurrentSettings().EpiEmbedsHosts))
        {
            var epiEmbedsStream = await _epiEmbedsResolver.ResolveAsync(source.StreamUrl, source.Playback.UserAgent, resolveToken, _settingsService.GetCurrentSettings().EpiEmbedsHosts);
            if (epiEmbedsStream is not null)
            {
                source = source with
                {
                    StreamUrl = epiEmbedsStream.MediaUrl,
                    StreamType = epiEmbedsStream.StreamType,
                    Playback = source.Playback with
                    {
                        Referer = epiEmbedsStream.Referer,
                        Origin = epiEmbedsStream.Origin,
                        UserAgent = epiEmbedsStream.UserAgent,
                    },
                };
                Sources[_currentSourceIndex] = source;
            }
        }

        if (_isCatalogSource && VideoCdnStreamResolver.IsSupportedUrl(source.StreamUrl))
        {
            var videoCdnStream = await _videoCdnResolver.ResolveAsync(source.StreamUrl, source.Playback.UserAgent, resolveToken);
            if (videoCdnStream is not null)
            {
                source = source with
                {
                    StreamUrl = videoCdnStream.MediaUrl,
                    StreamType = videoCdnStream.StreamType,
                    Playback = source.Playback with
                    {
                        Referer = videoCdnStream.Referer,
                        Origin = videoCdnStream.Origin,
                        UserAgent = videoCdnStream.UserAgent,
                    },
                };
                Sources[_currentSourceIndex] = source;
            }
        }

        // GomStream watch pages use a dedicated resolver.
        if (_isCatalogSource && GomStreamStreamResolver.IsSupportedUrl(source.StreamUrl, _settingsService.GetCurrentSettings().GomStreamHosts))
        {
            StatusMessage = "جاري استخراج رابط البث...";
            var gomStream = await _gomStreamResolver.ResolveAsync(source.StreamUrl, source.Playback.UserAgent, resolveToken, _settingsService.GetCurrentSettings().GomStreamHosts);
            if (gomStream is not null)
            {
                source = source with
                {
                    StreamUrl = gomStream.MediaUrl,
                    StreamType = gomStream.StreamType,
                    Playback = source.Playback with
                    {
                        Referer = gomStream.Referer,
                        Origin = gomStream.Origin,
                        UserAgent = gomStream.UserAgent,
                    },
                };
                Sources[_currentSourceIndex] = source;
            }
        }

        // Drama4All
        if (_isCatalogSource && Drama4AllStreamResolver.IsSupportedUrl(source.StreamUrl, _settingsService.GetCurrentSettings().Drama4AllHosts))
        {
            var drama4AllStream = await _drama4AllResolver.ResolveAsync(source.StreamUrl, source.Playback.UserAgent, resolveToken, _settingsService.GetCurrentSettings().Drama4AllHosts);
            if (drama4AllStream is not null)
            {
                source = source with
                {
                    StreamUrl = drama4AllStream.MediaUrl,
                    StreamType = "hls",
                    Playback = source.Playback with
                    {
                        Referer = drama4AllStream.Referer,
                        UserAgent = drama4AllStream.UserAgent,
                    },
                };
                Sources[_currentSourceIndex] = source;
            }
        }

        // econfig، وإن فشل فمحلّل xstream
        if (_isCatalogSource && EconfigStreamResolver.IsSupportedUrl(source.StreamUrl))
        {
            var econfigStream = await _econfigResolver.ResolveAsync(source.StreamUrl, source.Playback.UserAgent, resolveToken);
            if (econfigStream is not null)
            {
                source = source with
                {
                    StreamUrl = econfigStream.MediaUrl,
                    StreamType = "hls",
                    Playback = source.Playback with
                    {
                        Referer = econfigStream.Referer,
                        Origin = econfigStream.Origin,
                        UserAgent = econfigStream.UserAgent,
                    },
                };
                Sources[_currentSourceIndex] = source;
            }
            else if (await _xstreamEmbedResolver.ResolveAsync(source.StreamUrl, source.Playback.UserAgent).WaitAsync(resolveToken) is { } xstreamStream)
            {
                source = source with
                {
                    StreamUrl = xstreamStream.MediaUrl,
                    StreamType = "hls",
                    Playback = source.Playback with
                    {
                        Referer = xstreamStream.Referer,
                        UserAgent = xstreamStream.UserAgent,
                    },
                };
                Sources[_currentSourceIndex] = source;
            }
        }

        if (_isCatalogSource && EgyDeadStreamResolver.IsSupportedUrl(source.StreamUrl, _settingsService.GetCurrentSettings().EgyDeadHosts))
        {
            var egyDeadStream = await _egyDeadResolver.ResolveAsync(source.StreamUrl, source.Playback.UserAgent, resolveToken, _settingsService.GetCurrentSettings().EgyDeadHosts);
            if (egyDeadStream is not null)
            {
                source = source with
                {
                    StreamUrl = egyDeadStream.MediaUrl,
                    StreamType = egyDeadStream.StreamType,
                    Playback = source.Playback with
                    {
                        Referer = egyDeadStream.Referer,
                        UserAgent = egyDeadStream.UserAgent,
                    },
                };
                Sources[_currentSourceIndex] = source;
            }
        }

        if (_isCatalogSource && RuyasStreamResolver.IsSupportedUrl(source.StreamUrl))
        {
            StatusMessage = "جاري الاتصال بالقناة...";
            var ruyasSettings = _settingsService.GetCurrentSettings();
            var ruyasStream = await _ruyasResolver.ResolveAsync(
                source.StreamUrl,
                source.Playback.UserAgent,
                resolveToken,
                ruyasSettings.RuyasBaseUrl,
                ruyasSettings.RuyasKey,
                msg => MainThreadInvoke(() => StatusMessage = msg));
            if (ruyasStream is not null)
            {
                source = source with
                {
                    StreamUrl = ruyasStream.MediaUrl,
                    StreamType = "m3u8",
                    Playback = source.Playback with
                    {
                        UserAgent = ruyasStream.UserAgent,
                    },
                };
                Sources[_currentSourceIndex] = source;
            }
        }

        // Generic "/live/verify" pages — see GeneralTvStreamResolver
        if (_isCatalogSource && GeneralTvStreamResolver.IsSupportedUrl(source.StreamUrl))
        {
            StatusMessage = "جاري الاتصال بسيرفر البث...";
            var generalTvStream = await _generalTvResolver.ResolveAsync(source.StreamUrl, source.Playback.UserAgent, source.Playback.Referer, resolveToken);
            if (generalTvStream is not null)
            {
                source = source with
                {
                    StreamUrl = generalTvStream.MediaUrl,
                    StreamType = generalTvStream.StreamType ?? "m3u8",
                    DrmClearKeyJson = generalTvStream.DrmClearKeyJson ?? source.DrmClearKeyJson,
                    Playback = source.Playback with
                    {
                        UserAgent = generalTvStream.UserAgent,
                        Referer = generalTvStream.Referer,
                    },
                };
                Sources[_currentSourceIndex] = source;
            }
        }

        // Elahmad — رابط Glarb المباشر
        if (_isCatalogSource && ElahmadStreamResolver.IsGlarbUrl(source.StreamUrl))
        {
            var glarbPlayable = await _elahmadResolver.ResolveMasterUrlAsync(
                source.StreamUrl, source.Playback.UserAgent, source.Playback.Referer).WaitAsync(resolveToken);
            if (glarbPlayable is not null)
            {
                source = source with { StreamUrl = glarbPlayable, StreamType = "hls" };
                Sources[_currentSourceIndex] = source;
            }
        }

        // EmbedSeek — see EmbedSeekStreamResolver.
        if (_isCatalogSource && EmbedSeekStreamResolver.IsSupportedUrl(source.StreamUrl, _settingsService.GetCurrentSettings().EmbedSeekHosts))
        {
            var embedSeekStream = await _embedSeekResolver.ResolveAsync(source.StreamUrl, resolveToken, _settingsService.GetCurrentSettings().EmbedSeekHosts);
            if (embedSeekStream is not null)
            {
                source = source with
                {
                    StreamUrl = embedSeekStream.MediaUrl,
                    StreamType = embedSeekStream.StreamType,
                    Playback = source.Playback with
                    {
                        Referer = embedSeekStream.Referer,
                        UserAgent = embedSeekStream.UserAgent,
                    },
                };
                Sources[_currentSourceIndex] = source;
            }
        }

        // Filemoon
        if (_isCatalogSource && FilemoonStreamResolver.IsSupportedUrl(source.StreamUrl, _settingsService.GetCurrentSettings().FilemoonHosts))
        {
            var filemoonStream = await _filemoonResolver.ResolveAsync(source.StreamUrl, source.Playback.UserAgent, _settingsService.GetCurrentSettings().FilemoonHosts).WaitAsync(resolveToken);
            if (filemoonStream is not null)
            {
                source = source with
                {
                    StreamUrl = filemoonStream.MediaUrl,
                    StreamType = "hls",
                    Playback = source.Playback with
                    {
                        Referer = filemoonStream.Referer,
                        UserAgent = filemoonStream.UserAgent,
                    },
                };
                Sources[_currentSourceIndex] = source;
            }
        }

        // GoSport Live — first server from the resolved list.
        if (_isCatalogSource && GoSportStreamResolver.IsSupportedUrl(source.StreamUrl, _settingsService.GetCurrentSettings().GoSportHosts))
        {
            var goSportServers = await _goSportResolver.ResolveAsync(source.StreamUrl, source.Playback.UserAgent, resolveToken, _settingsService.GetCurrentSettings().GoSportHosts);
            // The first server in the list is used. Only URL and type change; headers stay as they
            // were.
            var firstServer = goSportServers.FirstOrDefault();
            if (firstServer is not null)
            {
                source = source with
                {
                    StreamUrl = firstServer.MediaUrl,
                    StreamType = "hls",
                };
                Sources[_currentSourceIndex] = source;
            }
        }

        // Govid Live
        if (_isCatalogSource && GovidLiveStreamResolver.IsSupportedUrl(source.StreamUrl, _settingsService.GetCurrentSettings().GovidLiveHosts))
        {
            var govidStream = await _govidLiveResolver.ResolveAsync(source.StreamUrl, source.Playback.UserAgent, resolveToken, _settingsService.GetCurrentSettings().GovidLiveHosts);
            if (govidStream is not null)
            {
                source = source with
                {
                    StreamUrl = govidStream.MediaUrl,
                    StreamType = "hls",
                    Playback = source.Playback with
                    {
                        Referer = govidStream.Referer,
                        UserAgent = govidStream.UserAgent,
                    },
                };
                Sources[_currentSourceIndex] = source;
            }
        }

        // HyperWatching: try the listed streams in order, first working stream wins.
        if (_isCatalogSource && HyperWatchingStreamResolver.IsSupportedUrl(source.StreamUrl, _settingsService.GetCurrentSettings().HyperWatchingHosts))
        {
            var hyperResults = await _hyperWatchingResolver.ResolveAsync(source.StreamUrl, source.Playback.UserAgent, resolveToken, _settingsService.GetCurrentSettings().HyperWatchingHosts);
            // Candidate pages are tried in order, and the loop breaks on the first one the generic
            // resolver turns into a stream. If none works, the source stays unchanged.
            foreach (var hyperStream in hyperResults)
            {
                var genericHyper = await _genericM3u8Resolver.ResolveAsync(hyperStream.PageUrl, source.Playback.UserAgent, resolveToken);
                if (genericHyper is not null)
                {
                    source = source with
                    {
                        StreamUrl = genericHyper.MediaUrl,
                        StreamType = genericHyper.StreamType,
                        Playback = source.Playback with { UserAgent = genericHyper.UserAgent, Referer = genericHyper.Referer, Origin = genericHyper.Origin },
                    };
                    Sources[_currentSourceIndex] = source;
                    break;
                }
            }
        }

        // Kick
        if (_isCatalogSource && KickStreamResolver.IsSupportedUrl(source.StreamUrl))
        {
            var kickResult = await _kickResolver.ResolveAsync(source.StreamUrl, source.Playback.UserAgent, resolveToken);
            if (kickResult is not null)
            {
                source = source with
                {
                    StreamUrl = kickResult.MediaUrl,
                    StreamType = kickResult.StreamType,
                    Playback = source.Playback with
                    {
                        Referer = kickResult.Referer,
                        UserAgent = kickResult.UserAgent,
                    },
                };
                Sources[_currentSourceIndex] = source;
            }
        }

        // Known embed pages — see KnownEmbedStreamResolver.
        if (_isCatalogSource && KnownEmbedStreamResolver.IsSupportedUrl(source.StreamUrl, _settingsService.GetCurrentSettings().KnownEmbedHosts))
        {
            var knownEmbedStream = await _knownEmbedResolver.ResolveAsync(source.StreamUrl, source.Playback.UserAgent, source.Playback.Referer, resolveToken, _settingsService.GetCurrentSettings().KnownEmbedHosts);
            if (knownEmbedStream is not null)
            {
                source = source with
                {
                    StreamUrl = knownEmbedStream.MediaUrl,
                    StreamType = knownEmbedStream.StreamType,
                    Playback = source.Playback with
                    {
                        Referer = knownEmbedStream.Referer,
                        UserAgent = knownEmbedStream.UserAgent
                    }
                };
                Sources[_currentSourceIndex] = source;
            }
        }

        // KoraPlus
        if (_isCatalogSource && KoraPlusStreamResolver.IsSupportedUrl(source.StreamUrl, _settingsService.GetCurrentSettings().KoraPlusHosts))
        {
            var koraPlusStream = await _koraPlusResolver.ResolveAsync(source.StreamUrl, 1, null, resolveToken);
            if (koraPlusStream is not null)
            {
                source = source with
                {
                    StreamUrl = koraPlusStream.MediaUrl,
                    StreamType = "hls"
                };
                Sources[_currentSourceIndex] = source;
            }
        }

        // LockPop
        if (_isCatalogSource && LockpopStreamResolver.IsSupportedUrl(source.StreamUrl, _settingsService.GetCurrentSettings().LockpopHosts))
        {
            var lockpopStream = await _lockpopResolver.ResolveAsync(source.StreamUrl, source.Playback.UserAgent, _settingsService.GetCurrentSettings().LockpopHosts).WaitAsync(resolveToken);
            if (lockpopStream is not null)
            {
                source = source with
                {
                    StreamUrl = lockpopStream.MediaUrl,
                    StreamType = "hls",
                    Playback = source.Playback with
                    {
                        Referer = lockpopStream.Referer,
                        UserAgent = lockpopStream.UserAgent
                    }
                };
                Sources[_currentSourceIndex] = source;
            }
        }

        // Mp4Upload
        if (_isCatalogSource && Mp4UploadStreamResolver.IsSupportedUrl(source.StreamUrl, _settingsService.GetCurrentSettings().Mp4UploadHosts))
        {
            var mp4Stream = await _mp4UploadResolver.ResolveAsync(source.StreamUrl, source.Playback.UserAgent, resolveToken, _settingsService.GetCurrentSettings().Mp4UploadHosts);
            if (mp4Stream is not null)
            {
                source = source with
                {
                    StreamUrl = mp4Stream.MediaUrl,
                    StreamType = "mp4",
                    Playback = source.Playback with
                    {
                        Referer = mp4Stream.Referer,
                        UserAgent = mp4Stream.UserAgent
                    }
                };
                Sources[_currentSourceIndex] = source;
            }
        }

        // GozoWatch
        if (_isCatalogSource && GozoWatchStreamResolver.IsSupportedUrl(source.StreamUrl, _settingsService.GetCurrentSettings().GozoWatchHosts))
        {
            var gozoWatchStream = await _gozoWatchResolver.ResolveAsync(source.StreamUrl, source.Playback.UserAgent, resolveToken, _settingsService.GetCurrentSettings().GozoWatchHosts);
            if (gozoWatchStream is not null)
            {
                source = source with
                {
                    StreamUrl = gozoWatchStream.MediaUrl,
                    StreamType = "hls",
                    Playback = source.Playback with
                    {
                        Referer = gozoWatchStream.Referer,
                        UserAgent = gozoWatchStream.UserAgent
                    }
                };
                Sources[_currentSourceIndex] = source;
            }
        }

        // OK.ru — first stream of the resolved list.
        if (_isCatalogSource && OkRuStreamResolver.IsSupportedUrl(source.StreamUrl))
        {
            var okruResult = await _okRuResolver.ResolveAsync(source.StreamUrl, source.Playback.UserAgent, resolveToken);
            // The first listed stream is used. Both the result and its stream must be non-null,
            // since the list can be empty.
            var okruStream = okruResult?.AlternateSources.FirstOrDefault();
            if (okruResult is not null && okruStream is not null)
            {
                source = source with
                {
                    StreamUrl = okruStream.MediaUrl,
                    StreamType = okruStream.StreamType,
                    Playback = source.Playback with
                    {
                        Referer = okruResult.Referer,
                        UserAgent = okruResult.UserAgent
                    }
                };
                Sources[_currentSourceIndex] = source;
            }
        }

        // PackedHls
        if (_isCatalogSource && PackedHlsStreamResolver.IsSupportedUrl(source.StreamUrl, _settingsService.GetCurrentSettings().PackedHlsHosts))
        {
            var packedHlsStream = await _packedHlsResolver.ResolveAsync(source.StreamUrl, source.Playback.UserAgent, source.Playback.Referer, resolveToken, _settingsService.GetCurrentSettings().PackedHlsHosts);
            if (packedHlsStream is not null)
            {
                source = source with
                {
                    StreamUrl = packedHlsStream.MediaUrl,
                    StreamType = packedHlsStream.StreamType,
                    Playback = source.Playback with
                    {
                        Referer = packedHlsStream.Referer,
                        UserAgent = packedHlsStream.UserAgent
                    }
                };
                Sources[_currentSourceIndex] = source;
            }
        }

        // ParsaTV — extract now and ship the resolved URL.
        if (_isCatalogSource && ParsaTvStreamResolver.IsChannelPageUrl(source.StreamUrl, _settingsService.GetCurrentSettings().ParsaTvHosts))
        {
            var parsaTvUrl = await _parsaTvResolver.ResolveAsync(source.StreamUrl, source.Playback.UserAgent, _settingsService.GetCurrentSettings().ParsaTvHosts).WaitAsync(resolveToken);
            if (parsaTvUrl is not null)
            {
                source = source with
                {
                    StreamUrl = parsaTvUrl,
                    StreamType = "hls"
                };
                Sources[_currentSourceIndex] = source;
            }
        }

        // Playmate
        if (_isCatalogSource && PlaymateStreamResolver.IsSupportedUrl(source.StreamUrl, _settingsService.GetCurrentSettings().PlaymateHosts))
        {
            var playmateStream = await _playmateResolver.ResolveAsync(source.StreamUrl, resolveToken);
            if (playmateStream is not null)
            {
                source = source with
                {
                    StreamUrl = playmateStream.MediaUrl,
                    StreamType = "hls",
                    Playback = source.Playback with
                    {
                        Referer = playmateStream.Referer,
                    }
                };
                Sources[_currentSourceIndex] = source;
            }
        }

        // QanwatLive channel pages
        if (_isCatalogSource && QanwatLiveStreamResolver.IsChannelPageUrl(source.StreamUrl, _settingsService.GetCurrentSettings().QanwatLiveHosts))
        {
            var qanwatResolved = await _qanwatLiveResolver.ResolvePageAsync(source.StreamUrl, source.Playback.UserAgent, _settingsService.GetCurrentSettings().QanwatLiveHosts).WaitAsync(resolveToken);
            if (qanwatResolved is not null)
            {
                source = source with
                {
                    StreamUrl = qanwatResolved.MediaUrl,
                    StreamType = "hls",
                    Playback = source.Playback with
                    {
                        Referer = qanwatResolved.Referer,
                        UserAgent = source.Playback.UserAgent,
                    },
                };
                Sources[_currentSourceIndex] = source;
            }
        }

        // Qfilm watch pages
        if (_isCatalogSource && QfilmStreamResolver.IsWatchPageUrl(source.StreamUrl, _settingsService.GetCurrentSettings().QfilmHosts))
        {
            var qfilmStream = await _qfilmResolver.ResolveAsync(source.StreamUrl, source.Playback.UserAgent, _settingsService.GetCurrentSettings().QfilmHosts).WaitAsync(resolveToken);
            if (qfilmStream is not null)
            {
                source = source with
                {
                    StreamUrl = qfilmStream.MediaUrl,
                    StreamType = "mp4",
                    Playback = source.Playback with
                    {
                        Referer = qfilmStream.Referer,
                        UserAgent = qfilmStream.UserAgent,
                    },
                };
                Sources[_currentSourceIndex] = source;
            }
        }

        if (_isCatalogSource && QuotarevivalStreamResolver.IsSupportedUrl(source.StreamUrl, _settingsService.GetCurrentSettings().QuotarevivalHosts))
        {
            var quotaStream = await _quotarevivalResolver.ResolveAsync(source.StreamUrl, source.Playback.UserAgent, _settingsService.GetCurrentSettings().QuotarevivalHosts).WaitAsync(resolveToken);
            if (quotaStream is not null)
            {
                source = source with
                {
                    StreamUrl = quotaStream.MediaUrl,
                    StreamType = "hls",
                    Playback = source.Playback with
                    {
                        Referer = quotaStream.Referer,
                        UserAgent = quotaStream.UserAgent,
                    },
                };
                Sources[_currentSourceIndex] = source;
            }
        }

        // Save Files — direct-CDN MP4s.
        if (_isCatalogSource && SaveFilesStreamResolver.IsSupportedUrl(source.StreamUrl, _settingsService.GetCurrentSettings().SaveFilesHosts))
        {
            var saveFilesStream = await _saveFilesResolver.ResolveAsync(source.StreamUrl, source.Playback.UserAgent, resolveToken);
            if (saveFilesStream is not null)
            {
                source = source with
                {
                    StreamUrl = saveFilesStream.MediaUrl,
                    StreamType = "mp4",
                    Playback = source.Playback with
                    {
                        Referer = saveFilesStream.Referer,
                        UserAgent = saveFilesStream.UserAgent,
                    },
                };
                Sources[_currentSourceIndex] = source;
            }
        }

        // TikTok
        if (_isCatalogSource && TikTokStreamResolver.IsSupportedUrl(source.StreamUrl))
        {
            var tikTok = await _tikTokResolver.ResolveAsync(source.StreamUrl, source.Playback.UserAgent, resolveToken);
            if (tikTok is not null)
            {
                source = source with
                {
                    StreamUrl = tikTok.MediaUrl,
                    StreamType = tikTok.StreamType,
                    Playback = source.Playback with
                    {
                        Referer = tikTok.Referer,
                        UserAgent = tikTok.UserAgent
                    }
                };
                Sources[_currentSourceIndex] = source;
            }
        }

        if (_isCatalogSource && TwitchStreamResolver.IsSupportedUrl(source.StreamUrl))
        {
            var twitch = await _twitchResolver.ResolveAsync(source.StreamUrl, source.Playback.UserAgent, resolveToken);
            if (twitch is not null)
            {
                source = source with
                {
                    StreamUrl = twitch.MediaUrl,
                    StreamType = twitch.StreamType,
                    Playback = source.Playback with { Referer = twitch.Referer, UserAgent = twitch.UserAgent }
                };
                Sources[_currentSourceIndex] = source;
            }
        }

        if (_isCatalogSource && VidaraaStreamResolver.IsSupportedUrl(source.StreamUrl, _settingsService.GetCurrentSettings().VidaraaHosts))
        {
            var vidaraaStream = await _vidaraaResolver.ResolveAsync(source.StreamUrl, source.Playback.UserAgent, source.Playback.Referer, resolveToken, _settingsService.GetCurrentSettings().VidaraaHosts);
            if (vidaraaStream is not null)
            {
                source = source with
                {
                    StreamUrl = vidaraaStream.MediaUrl,
                    StreamType = "hls",
                    Playback = source.Playback with { Referer = vidaraaStream.Referer, UserAgent = vidaraaStream.UserAgent }
                };
                Sources[_currentSourceIndex] = source;
            }
        }

        if (_isCatalogSource && VidmolyStreamResolver.IsSupportedUrl(source.StreamUrl, _settingsService.GetCurrentSettings().VidmolyHosts))
        {
            var vidmolyStream = await _vidmolyResolver.ResolveAsync(source.StreamUrl, source.Playback.UserAgent, source.Playback.Referer, resolveToken, _settingsService.GetCurrentSettings().VidmolyHosts);
            if (vidmolyStream is not null)
            {
                source = source with
                {
                    StreamUrl = vidmolyStream.MediaUrl,
                    StreamType = "hls",
                    Playback = source.Playback with { Referer = vidmolyStream.Referer, UserAgent = vidmolyStream.UserAgent }
                };
                Sources[_currentSourceIndex] = source;
            }
        }

        // VK Video — first stream of the resolved list.
        if (_isCatalogSource && VkStreamResolver.IsSupportedUrl(source.StreamUrl))
        {
            var vkResult = await _vkResolver.ResolveAsync(source.StreamUrl, source.Playback.UserAgent, resolveToken);
            var vkStream = vkResult?.AlternateSources.FirstOrDefault();
            if (vkResult is not null && vkStream is not null)
            {
                source = source with
                {
                    StreamUrl = vkStream.MediaUrl,
                    StreamType = vkStream.StreamType,
                    Playback = source.Playback with { Referer = vkResult.Referer, UserAgent = vkResult.UserAgent }
                };
                Sources[_currentSourceIndex] = source;
            }
        }

        // Wecima watch pages
        if (_isCatalogSource && WecimaStreamResolver.IsWatchPageUrl(source.StreamUrl, _settingsService.GetCurrentSettings().WecimaHosts))
        {
            var wecimaStream = await _wecimaResolver.ResolvePageAsync(source.StreamUrl, source.Playback.UserAgent, _settingsService.GetCurrentSettings().WecimaHosts).WaitAsync(resolveToken);
            if (wecimaStream is not null)
            {
                source = source with
                {
                    StreamUrl = wecimaStream.MediaUrl,
                    StreamType = "hls",
                    Playback = source.Playback with
                    {
                        Referer = wecimaStream.Referer,
                        UserAgent = source.Playback.UserAgent,
                    },
                };
                Sources[_currentSourceIndex] = source;
            }
        }

        // WorldsTv mobile channel pages
        if (_isCatalogSource && WorldsTvMobileStreamResolver.IsChannelPageUrl(source.StreamUrl, _settingsService.GetCurrentSettings().WorldsTvMobileHosts))
        {
            var worldsTvStream = await _worldsTvMobileResolver.ResolveAsync(source.StreamUrl, _settingsService.GetCurrentSettings().WorldsTvMobileHosts).WaitAsync(resolveToken);
            if (worldsTvStream is not null)
            {
                source = source with
                {
                    StreamUrl = worldsTvStream.MediaUrl,
                    StreamType = "hls",
                    Playback = source.Playback with
                    {
                        Referer = worldsTvStream.Referer ?? source.Playback.Referer,
                        UserAgent = worldsTvStream.UserAgent ?? source.Playback.UserAgent,
                    },
                };
                Sources[_currentSourceIndex] = source;
            }
        }

        // Wristpray live
        if (_isCatalogSource && WristprayStreamResolver.IsSupportedUrl(source.StreamUrl, _settingsService.GetCurrentSettings().WristprayHosts))
        {
            var wristpray = await _wristprayResolver.ResolveAsync(source.StreamUrl, source.Playback.UserAgent, _settingsService.GetCurrentSettings().WristprayHosts).WaitAsync(resolveToken);
            if (wristpray is not null)
            {
                source = source with
                {
                    StreamUrl = wristpray.MediaUrl,
                    StreamType = "hls",
                    Playback = source.Playback with { Referer = wristpray.Referer, UserAgent = wristpray.UserAgent }
                };
                Sources[_currentSourceIndex] = source;
            }
        }

        // Aflaam — اختيار أعلى جودة من قائمة الجودات.
        if (_isCatalogSource && AflaamStreamResolver.IsSupportedPageUrl(source.StreamUrl, _settingsService.GetCurrentSettings().AflaamHosts))
        {
            var aflaamPage = await _aflaamResolver.ResolveAsync(source.StreamUrl, source.Playback.UserAgent, _settingsService.GetCurrentSettings().AflaamHosts).WaitAsync(resolveToken);
            // The variant with the greatest Height wins. A null page or an empty variant list
            // leaves the source unchanged.
            var bestVariant = aflaamPage?.AlternateSources.OrderByDescending(variant => variant.Height).FirstOrDefault();
            if (aflaamPage is not null && bestVariant is not null)
            {
                source = source with
                {
                    StreamUrl = bestVariant.MediaUrl,
                    StreamType = "mp4",
                    Playback = source.Playback with
                    {
                        Referer = aflaamPage.Referer,
                        UserAgent = aflaamPage.UserAgent,
                    },
                };
                Sources[_currentSourceIndex] = source;
            }
        }

        // Aflam4You
        if (_isCatalogSource && Aflam4YouStreamResolver.IsSupportedUrl(source.StreamUrl, _settingsService.GetCurrentSettings().Aflam4YouHosts))
        {
            var aflam4YouResult = await _aflam4YouResolver.ResolveAsync(source.StreamUrl, source.Playback.UserAgent, resolveToken, _settingsService.GetCurrentSettings().Aflam4YouHosts);
            if (aflam4YouResult is not null)
            {
                source = source with
                {
                    StreamUrl = aflam4YouResult.MediaUrl,
                    StreamType = "hls",
                    Playback = source.Playback with
                    {
                        Referer = aflam4YouResult.Referer,
                        Origin = aflam4YouResult.Origin,
                        UserAgent = aflam4YouResult.UserAgent,
                    },
                };
                Sources[_currentSourceIndex] = source;
            }
        }

        // AlooyTv: رابط التحميل يُفك محلياً، وصفحة المشاهدة تُحلّ من الهاتف
        if (_isCatalogSource && AlooyTvStreamResolver.IsDownloadLinkUrl(source.StreamUrl, _settingsService.GetCurrentSettings().AlooyTvHosts))
        {
            var alooyDownloadUrl = AlooyTvStreamResolver.TryDecodeDownloadLink(source.StreamUrl, _settingsService.GetCurrentSettings().AlooyTvHosts);
            if (alooyDownloadUrl is not null)
            {
                source = source with { StreamUrl = alooyDownloadUrl, StreamType = "mp4" };
                Sources[_currentSourceIndex] = source;
            }
        }
        else if (_isCatalogSource && AlooyTvStreamResolver.IsWatchPageUrl(source.StreamUrl, _settingsService.GetCurrentSettings().AlooyTvHosts))
        {
            var alooyWatchUrl = await _alooyTvResolver.ResolveAsync(source.StreamUrl, source.Playback.UserAgent, _settingsService.GetCurrentSettings().AlooyTvHosts).WaitAsync(resolveToken);
            if (alooyWatchUrl is not null)
            {
                source = source with { StreamUrl = alooyWatchUrl, StreamType = "hls" };
                Sources[_currentSourceIndex] = source;
            }
        }

        // CdnLiveTv
        if (_isCatalogSource && CdnLiveTvStreamResolver.IsSupportedUrl(source.StreamUrl, _settingsService.GetCurrentSettings().CdnLiveTvHosts))
        {
            var cdnLiveTvStream = await _cdnLiveTvResolver.ResolveAsync(source.StreamUrl, resolveToken, _settingsService.GetCurrentSettings().CdnLiveTvHosts);
            if (cdnLiveTvStream is not null)
            {
                source = source with
                {
                    StreamUrl = cdnLiveTvStream.MediaUrl,
                    StreamType = "hls",
                    Playback = source.Playback with
                    {
                        UserAgent = cdnLiveTvStream.UserAgent,
                        Referer = cdnLiveTvStream.Referer,
                        Origin = cdnLiveTvStream.Origin,
                    },
                };
                Sources[_currentSourceIndex] = source;
            }
        }

        // Non-catalog pages: universal iframe resolver first, then the generic m3u8 page resolver.
        if (!_isCatalogSource && GenericM3u8PageResolver.IsSupportedUrl(source.StreamUrl))
        {
            var iframeStream = await _universalIframeResolver.ResolveAsync(source.StreamUrl, source.Playback.UserAgent, source.Playback.Referer, source.Playback.Origin, resolveToken);
            if (iframeStream is not null)
            {
                source = source with
                {
                    StreamUrl = iframeStream.MediaUrl,
                    StreamType = "hls",
                    Playback = source.Playback with
                    {
                        UserAgent = iframeStream.UserAgent,
                        Referer = iframeStream.Referer,
                        Origin = iframeStream.Origin,
                        CustomHeadersJson = !string.IsNullOrEmpty(iframeStream.CookieHeader)
                            ? JsonSerializer.Serialize(new Dictionary<string, string> { ["Cookie"] = iframeStream.CookieHeader })
                            : source.Playback.CustomHeadersJson,
                    },
                };
                Sources[_currentSourceIndex] = source;
            }
        }

        if (!_isCatalogSource && GenericM3u8PageResolver.IsSupportedUrl(source.StreamUrl))
        {
            var genericStream = await _genericM3u8Resolver.ResolveAsync(source.StreamUrl, source.Playback.UserAgent, resolveToken);
            if (genericStream is not null)
            {
                source = source with
                {
                    StreamUrl = genericStream.MediaUrl,
                    StreamType = genericStream.StreamType,
                    Playback = source.Playback with
                    {
                        UserAgent = genericStream.UserAgent,
                        Referer = genericStream.Referer,
                        Origin = genericStream.Origin,
                    },
                };
            }
        }

        // ForaFile: اختيار أولي = دقة أخيرة (الأعلى للأفلام)؛ مسار بث من عدة دقات → ABR تلقائي
        if (ForaFilePlayerLinkParser.IsSupportedUrl(source.StreamUrl))
        {
            var fileVariants = ForaFilePlayerLinkParser.Parse(source.StreamUrl);
            // An empty parse leaves the source and quality state as reset at the top.
            if (fileVariants.Count > 0)
            {
                _currentVariants = fileVariants;
                // The last parsed variant is the initial pick. The parser's order decides which
                // variant that is.
                var selectedVariant = fileVariants[^1];
                var playbackUrl = await ResolveVariantPlaybackUrlAsync(selectedVariant.Url, resolveToken);
                source = source with { StreamUrl = playbackUrl, StreamType = "mp4" };
                Sources[_currentSourceIndex] = source;

                _currentPlayingVariant = selectedVariant;
                _autoQualityMode = true;
                // The switch time is recorded when playback starts, so automatic quality changes
                // measure their spacing from here.
                _lastAutoQualitySwitchAt = DateTime.UtcNow;

                // Auto always comes first, followed by every variant label in parsed order.
                QualityOptions =
                [
                    "Auto",
                    ..fileVariants.Select(v => v.Label)
                ];
                CurrentQualityLabel = $"Auto ({selectedVariant.Label})";

                // The remaining variants are prefetched without awaiting. The prefetch token
                // cancelled at the top is what stops this work when the next source starts.
                PrefetchRemainingVariantsAsync(fileVariants, selectedVariant.Url);
            }
        }

        // Clearing the message here removes any progress text left by the resolvers before
        // playback starts.
        StatusMessage = null;

        RefreshDownloadAvailability(source);
        // The logged URL is cut to its first 80 characters; Math.Min keeps Substring in range for
        // shorter URLs.
        Android.Util.Log.Info("JalvoZo", $"engine.Play: idx={_currentSourceIndex} url={source.StreamUrl.Substring(0, Math.Min(80, source.StreamUrl.Length))} type={source.StreamType}");

        // The start position is clamped to int.MaxValue milliseconds (about 24.8 days) before the
        // int cast, so very large values cannot wrap to negative. The live flag is true only when
        // the request's content type is exactly Channel.
        _engine.Play(
            source,
            (int)Math.Min(startMs, int.MaxValue),
            _tokenRequest?.ContentType == "Channel",
            true);
        // The fallback position is used once. Clearing it after handing over means a later source
        // does not reuse this start point unless the position is saved again.
        _fallbackPositionMs = 0L;
    }
}

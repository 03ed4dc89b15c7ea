// Stand-in for the third-party sites that the player's stream resolvers read: each site
// answers on its own loopback host, taken from the settings' *Hosts values (seed/settings.json) or,
// for resolvers without a host list, from seed/sites.json. Pages have the shape each resolver reads
// and lead to media served here too (/media/NAME.m3u8 playlists and their .ts segments, mp4 bytes);
// /media/missing.* and unknown pages answer 404, which is the failing source.
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace AlveRex.Backend;

public static class ThirdPartySites
{
    /// <summary>Pages per site key ("METHOD /path" or "/path" for GET). {H} is the site's own base URL,
    /// «B64:text» base64 text, «PACK:js» the script packed with the p,a,c,k,e,d packer.</summary>
    private static readonly Dictionary<string, Dictionary<string, string>> Sites = new()
    {
        ["aloulaHosts"] = new() { ["/live/sbc"] = "<div id='player' data-channel='sbc'></div>", ["/api/v1/channels/sbc/player"] = """{"streams":{"hls":"{H}/media/aloula.m3u8"}}""" },
        ["voeHosts"] = new() { ["/e/voe1"] = "<script>window.location.href = '{H}/e/voe1x';</script>", ["/e/voe1x"] = "<script>var sources = {'hls': '«B64:{H}/media/voe.m3u8»', 'video_height': 720};</script>" },
        ["snrtLiveHosts"] = new() { ["/fr/al-aoula"] = "<div class='player' data-stream='{H}/media/snrt.m3u8'></div>" },
        ["akwamHosts"] = new() { ["/movie/7/film"] = "<a href='{H}/watch/7/film'>مشاهدة</a>", ["/watch/7/film"] = "<video><source src='{H}/media/akwam-480.mp4' type='video/mp4' size='480'><source src='{H}/media/akwam-1080.mp4' type='video/mp4' size='1080'></video>" },
        ["btolatHosts"] = new() { ["/match/3"] = "<button data-url='{H}/server/1'>1</button><button data-url='{H}/server/2'>2</button>", ["/server/2"] = "<script>player.setup({file:\"{H}/media/btolat.m3u8\"});</script>" },
        ["man1tedHosts"] = new() { ["/ch/1"] = "<iframe src='{H}/player?ch=1&amp;token=abc'></iframe>", ["/player"] = "<script>var src = \"{H}/media/man1ted.m3u8?token=abc\";</script>" },
        ["wideIptvHosts"] = new() { ["/channel/9"] = "<h1>WideIPTV</h1>", ["/api/channel/9"] = """{"stream_url":"{H}/media/wide.m3u8","headers":{"User-Agent":"WideIPTV/2.1","Referer":"{H}/","Origin":"{H}"}}""" },
        ["myElitepHosts"] = new() { ["/video/5"] = "<video controls><source src='{H}/media/myelitep.mp4' type='video/mp4'></video>" },
        ["foraFileHosts"] = new() { ["/abc123"] = "<form method='POST' action=''><input type='hidden' name='op' value='download2'><input type='hidden' name='id' value='abc123'><button>تحميل</button></form>", ["POST /abc123"] = "<a href='{H}/media/forafile-720.mp4'>Direct link</a>" },
        ["yacineApiBaseUrl"] = new() { ["/api/channel/77"] = "XOR:" + """{"data":[{"name":"Server 1","url":"{H}/media/yacine.m3u8","user_agent":"YacineTV/3.0","referer":"{H}/"}]}""" },
        ["footArchivesHosts"] = new() { ["/match/12"] = "<a class='half' data-embed='{H}/embed/12-1'>الشوط الأول</a><a class='half' data-embed='{H}/embed/12-2'>الشوط الثاني</a>", ["/embed/12-1"] = "<script>var player = {file: \"{H}/media/foot-1.m3u8\"};</script>" },
        ["cimaLightHosts"] = new() { ["/watch/film-1"] = "<ul><li data-embed='{H}/embed/dead'>1</li><li data-embed='{H}/embed/1'>2</li></ul>", ["/embed/1"] = "<video src='{H}/media/cimalight.mp4'></video>" },
        ["epiEmbedsHosts"] = new() { ["/v/ep1"] = "<div id='player'></div>", ["POST /api/source/ep1"] = """{"success":true,"data":[{"file":"{H}/media/epi-480.mp4","label":"480p","type":"mp4"},{"file":"{H}/media/epi-720.mp4","label":"720p","type":"mp4"}]}""" },
        ["gomStreamHosts"] = new() { ["/watch.php"] = "<div id='player'></div>", ["/api/get-link.php"] = """{"link":"{H}/media/gom.m3u8"}""" },
        ["drama4AllHosts"] = new() { ["/episode/1"] = "<ul id='playeroptionsul'><li class='dooplay_player_option' data-type='tv' data-post='101' data-nume='1'>سيرفر 1</li></ul>", ["POST /wp-admin/admin-ajax.php"] = """{"embed_url":"<iframe src='{H}/embed/101'></iframe>","type":"iframe"}""", ["/embed/101"] = "<script>var hls = \"{H}/media/drama.m3u8\";</script>" },
        ["egyDeadHosts"] = new() { ["/watch/film"] = "<form method='POST'><input type='hidden' name='View' value='1'><button>مشاهدة</button></form>", ["POST /watch/film"] = "<ul class='serversList'><li data-link='{H}/embed/e1'>سيرفر</li></ul>", ["/embed/e1"] = "<script>sources: [{file:\"{H}/media/egydead.m3u8\"}]</script>" },
        ["ruyasBaseUrl"] = new() { ["/api/channels/5/stream"] = """{"url":"{H}/media/ruyas.m3u8","user_agent":"Ruyas/1.0"}""" },
        ["embedSeekHosts"] = new() { ["/e/s1"] = "<script>«PACK:jwplayer(\"vplayer\").setup({sources:[{file:\"{H}/media/embedseek.m3u8\"}]});»</script>" },
        ["filemoonHosts"] = new() { ["/e/fm1"] = "<iframe src='{H}/player/fm1'></iframe>", ["/player/fm1"] = "<script>«PACK:jwplayer(\"vplayer\").setup({sources:[{file:\"{H}/media/filemoon.m3u8\"}]});»</script>" },
        ["goSportHosts"] = new() { ["/match/4"] = "<div id='servers'></div>", ["/api/match/4/servers"] = """[{"name":"سيرفر 1","url":"{H}/media/gosport-1.m3u8"},{"name":"سيرفر 2","url":"{H}/media/gosport-2.m3u8"}]""" },
        ["govidLiveHosts"] = new() { ["/live/bein1"] = "<div id='player' data-id='bein1'></div>", ["/embed.php"] = "<script>hls.loadSource(\"{H}/media/govid.m3u8\");</script>" },
        ["hyperWatchingHosts"] = new() { ["/match/8"] = "<a class='server' href='{H}/stream/dead'>1</a><a class='server' href='{H}/stream/2'>2</a>", ["/stream/2"] = "<script>var source = \"{H}/media/hyper.m3u8\";</script>" },
        ["knownEmbedHosts"] = new() { ["/e/dd1"] = "<script>$.get('/pass_md5/dd1/tok123', function(d){ play(d); });</script>", ["/pass_md5/dd1/tok123"] = "{H}/media/known~" },
        ["koraPlusHosts"] = new() { ["/albaplayer/match"] = "<iframe src='{H}/player/k1'></iframe>", ["/player/k1"] = "<script>var src=\"{H}/media/koraplus.m3u8\";</script>" },
        ["lockpopHosts"] = new() { ["/live/1"] = "<form method='POST'><input type='hidden' name='continue' value='1'><button>متابعة</button></form>", ["POST /live/1"] = "<script>var src = atob(\"«B64:{H}/media/lockpop.m3u8»\");</script>" },
        ["mp4UploadHosts"] = new() { ["/embed-mu1.html"] = "<script>player.src({type: \"video/mp4\", src: \"{H}/media/mp4upload.mp4\"});</script>" },
        ["gozoWatchHosts"] = new() { ["/channel/1"] = "<iframe src='{H}/player/1'></iframe>", ["/player/1"] = "<script>var o = {file: \"{H}/media/gozo.m3u8\"};</script>" },
        ["packedHlsHosts"] = new() { ["/embed/p1"] = "<script>«PACK:var player=new Clappr.Player({source:\"{H}/media/packed.m3u8\"});»</script>" },
        ["parsaTvHosts"] = new() { ["/channel/news"] = "<video id='live' data-src='{H}/media/parsa.m3u8'></video>" },
        ["playmateHosts"] = new() { ["/watch/pm1"] = "<div id='player'></div>", ["/api/stream/pm1"] = """{"hls":"{H}/media/playmate.m3u8"}""" },
        ["qanwatLiveHosts"] = new() { ["/channel/q1"] = "<iframe src='{H}/player/q1'></iframe>", ["/player/q1"] = "<script>var o = {source: \"{H}/media/qanwat.m3u8\"};</script>" },
        ["qfilmHosts"] = new() { ["/watch/f1"] = "<ul><li data-src='{H}/server/f1'>سيرفر</li></ul>", ["/server/f1"] = "<video src='{H}/media/qfilm.mp4'></video>" },
        ["quotarevivalHosts"] = new() { ["/live/1"] = "<iframe src='{H}/embed/1'></iframe>", ["/embed/1"] = "<script>var hls = \"{H}/media/quota.m3u8\";</script>" },
        ["saveFilesHosts"] = new() { ["/e/sf1"] = "<script>var o = {sources: [{file:\"{H}/media/savefiles.mp4\"}]};</script>" },
        ["vidaraaHosts"] = new() { ["/e/va1"] = "<script>«PACK:jwplayer().setup({file:\"{H}/media/vidaraa.m3u8\"});»</script>" },
        ["vidmolyHosts"] = new() { ["/embed-vm1.html"] = "<script>var o = {sources: [{file:\"{H}/media/vidmoly.m3u8\"}]};</script>" },
        ["wecimaHosts"] = new() { ["/watch/w1"] = "<ul class='WatchServersList'><li><btn data-url='{H}/server/w1'>سيرفر</btn></li></ul>", ["/server/w1"] = "<script>var o = {file:\"{H}/media/wecima.m3u8\"};</script>" },
        ["worldsTvMobileHosts"] = new() { ["/channel/1"] = "<video><source src='{H}/media/worlds.m3u8' type='application/x-mpegURL'></video>" },
        ["wristprayHosts"] = new() { ["/live/1"] = "<script>fetch('/token.php?ch=1').then(r => r.json()).then(play);</script>", ["/token.php"] = """{"url":"{H}/media/wristpray.m3u8?sig=1"}""" },
        ["aflaamHosts"] = new() { ["/film/1"] = "<video><source src='{H}/media/aflaam-480.mp4' size='480'><source src='{H}/media/aflaam-1080.mp4' size='1080'><source src='{H}/media/aflaam-720.mp4' size='720'></video>" },
        ["aflam4YouHosts"] = new() { ["/film/1"] = "<iframe src='{H}/player/1'></iframe>", ["/player/1"] = "<script>var file = \"{H}/media/aflam4you.m3u8\";</script>" },
        ["alooyTvHosts"] = new() { ["/watch/1"] = "<script>var hls = \"{H}/media/alooy.m3u8\";</script>" },
        ["cdnLiveTvHosts"] = new() { ["/api/v1/channels/player/"] = "<script>var o = {src: \"{H}/media/cdnlive.m3u8\"};</script>" },
        ["generalTv"] = new() { ["/live/verify"] = """{"url":"{H}/media/generaltv.m3u8","type":"m3u8","referer":"{H}/"}""" },
        ["yasirTv"] = new() { ["/api/channel/y1"] = """{"servers":[{"name":"Yasir 1","url":"{H}/media/yasir-1.m3u8"},{"name":"Yasir 2","url":"{H}/media/yasir-2.m3u8"},{"name":"Yasir 3","url":"{H}/media/yasir-3.m3u8"}],"user_agent":"YasirTV/1.0"}""" },
        ["directVideo"] = new() { ["/files/clip.mp4.html"] = "<video controls src='{H}/media/direct.mp4'></video>" },
        ["webPages"] = new()
        {
            ["/live/page"] = "<script>var src = \"{H}/media/generic.m3u8\";</script>",
            ["/framed"] = "<iframe src='{H}/frame/1'></iframe>", ["/frame/1"] = "<iframe src='{H}/frame/2'></iframe>",
            ["/frame/2"] = "<script>hls.loadSource(\"{H}/media/iframe.m3u8\");</script>",
        },
    };

    /// <summary>The API address plus one address per site host (the IPs in the seed), same port.</summary>
    public static string[] ListenUrls(string apiUrl)
    {
        var dir = Path.Combine(AppContext.BaseDirectory, "seed");
        var port = new Uri(apiUrl).Port;
        var hosts = SiteHosts(JsonNode.Parse(File.ReadAllText(Path.Combine(dir, "settings.json")))!, JsonNode.Parse(File.ReadAllText(Path.Combine(dir, "sites.json")))!);
        return [apiUrl, .. hosts.Keys.Where(h => IPAddress.TryParse(h, out _) && h != new Uri(apiUrl).Host).Select(h => $"http://{h}:{port}")];
    }

    public static void Map(WebApplication app, Seed seed)
    {
        var settings = seed.Node("settings");
        var byHost = SiteHosts(settings, seed.Node("sites"));
        app.Use(async (ctx, next) =>
        {
            if (!byHost.TryGetValue(ctx.Request.Host.Host, out var site)) { await next(); return; }
            await Serve(ctx, site, settings);
        });
    }

    private static Dictionary<string, string> SiteHosts(JsonNode settings, JsonNode sites)
    {
        var map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        foreach (var key in Sites.Keys)
            foreach (var entry in ((settings[key] ?? sites[key])?.GetValue<string>() ?? "").Split([',', ';', ' ', '\n', '\r', '\t'], StringSplitOptions.RemoveEmptyEntries))
                map[Uri.TryCreate(entry, UriKind.Absolute, out var u) && entry.Contains("://") ? u.Host : entry.Split("://")[^1].Split('/')[0].Split(':')[0]] = key;
        return map;
    }

    private static async Task Serve(HttpContext ctx, string site, JsonNode settings)
    {
        var req = ctx.Request;
        var self = $"{req.Scheme}://{req.Host}";
        ctx.Response.Headers.Append("Set-Cookie", $"site={site.Replace("Hosts", "")}; Path=/");
        if (req.Path.StartsWithSegments("/media"))
        {
            await ServeMedia(ctx, req.Path.Value!);
            return;
        }
        if (!Sites[site].TryGetValue($"{req.Method} {req.Path}", out var body) && !(HttpMethods.IsGet(req.Method) && Sites[site].TryGetValue(req.Path, out body)))
        {
            ctx.Response.StatusCode = 404;
            return;
        }
        if (site == "ruyasBaseUrl" && req.Query["key"] != settings["ruyasKey"]?.GetValue<string>())
        {
            ctx.Response.StatusCode = 403;
            return;
        }
        body = body.Replace("{H}", self);
        body = Regex.Replace(body, "«B64:(.*?)»", m => Convert.ToBase64String(Encoding.UTF8.GetBytes(m.Groups[1].Value)), RegexOptions.Singleline);
        body = Regex.Replace(body, "«PACK:(.*?)»", m => Pack(m.Groups[1].Value), RegexOptions.Singleline);
        if (body.StartsWith("XOR:"))
        {
            var key = Encoding.UTF8.GetBytes(settings["yacineSecretKey"]?.GetValue<string>() ?? "");
            var raw = Encoding.UTF8.GetBytes(body[4..]);
            body = Convert.ToBase64String(key.Length == 0 ? raw : raw.Select((b, i) => (byte)(b ^ key[i % key.Length])).ToArray());
        }
        ctx.Response.ContentType = body.TrimStart() switch
        {
            var b when b.StartsWith('{') || b.StartsWith('[') => "application/json; charset=utf-8",
            var b when b.StartsWith('<') => "text/html; charset=utf-8",
            _ => "text/plain; charset=utf-8",
        };
        await ctx.Response.WriteAsync(body);
    }

    /// <summary>HLS playlists of two 4-second segments, MPEG-TS segments and mp4 files, by extension.</summary>
    private static async Task ServeMedia(HttpContext ctx, string path)
    {
        var name = Path.GetFileNameWithoutExtension(path);
        if (name.StartsWith("missing"))
        {
            ctx.Response.StatusCode = 404;
            return;
        }
        if (path.EndsWith(".m3u8"))
        {
            ctx.Response.ContentType = "application/vnd.apple.mpegurl";
            // The playlist ends with EXT-X-ENDLIST, which under HLS marks it finished. So even the
            // live channel pages here lead to a two-segment recording, unlike a live playlist that
            // keeps growing.
            await ctx.Response.WriteAsync($"#EXTM3U\n#EXT-X-VERSION:3\n#EXT-X-TARGETDURATION:4\n#EXT-X-MEDIA-SEQUENCE:0\n#EXTINF:4.0,\n{name}-0.ts\n#EXTINF:4.0,\n{name}-1.ts\n#EXT-X-ENDLIST\n");
            return;
        }
        var ts = path.EndsWith(".ts");
        ctx.Response.ContentType = ts ? "video/mp2t" : "video/mp4";
        byte[] bytes = ts
            ? [.. Enumerable.Range(0, 4).SelectMany(_ => new byte[] { 0x47, 0x1F, 0xFF, 0x10 }.Concat(Enumerable.Repeat((byte)0xFF, 184)))]
            : [0, 0, 0, 0x18, .. "ftypisom"u8, 0, 0, 2, 0, .. "isommp41"u8, 0, 0, 0, 8, .. "free"u8];
        await ctx.Response.Body.WriteAsync(bytes);
    }

    /// <summary>Dean Edwards' packer (radix 36): every word of the script replaced by its index in the word list.</summary>
    private static string Pack(string js)
    {
        // Words are numbered in the order they first appear, whereas Dean Edwards' packer sorts
        // them by how often they occur. The unpacking function in the output restores the script
        // either way.
        var words = Regex.Matches(js, @"\b\w+\b").Select(m => m.Value).Distinct().ToList();
        static string Base36(int n) => n < 36 ? "0123456789abcdefghijklmnopqrstuvwxyz"[n].ToString() : Base36(n / 36) + Base36(n % 36);
        var p = Regex.Replace(js, @"\b\w+\b", m => Base36(words.IndexOf(m.Value))).Replace("'", "\\'");
        return $"eval(function(p,a,c,k,e,d){{e=function(c){{return c.toString(36)}};if(!''.replace(/^/,String)){{while(c--){{d[c.toString(a)]=k[c]||c.toString(a)}}k=[function(e){{return d[e]}}];e=function(){{return'\\\\w+'}};c=1}};while(c--){{if(k[c]){{p=p.replace(new RegExp('\\\\b'+e(c)+'\\\\b','g'),k[c])}}}}return p}}('{p}',36,{words.Count},'{string.Join("|", words)}'.split('|'),0,{{}}))";
    }
}

// Stand-in for the product's backend API (not in the first commit) and for the outside servers the
// apps call: serves the endpoints the apps' services use from the JSON files in seed/.
using AlveRex.Backend;

var builder = WebApplication.CreateBuilder(args);
builder.WebHost.UseUrls(ThirdPartySites.ListenUrls(AlveRex.Shared.ApiConstants.BaseUrl.TrimEnd('/')));
builder.Logging.SetMinimumLevel(LogLevel.Warning);
var app = builder.Build();
var seed = new Seed(Path.Combine(AppContext.BaseDirectory, "seed"));

SharedApi.Map(app, seed);
CatalogApi.Map(app, seed);
PlayerApi.Map(app, seed);
ThirdPartySites.Map(app, seed);

app.Run();

// Stands in for AndroidX.Media3.DataSource.IDataSourceFactory and DefaultHttpDataSource.Factory (the HTTP request
// properties used to fetch the media).
namespace AndroidX.Media3.DataSource;

public interface IDataSourceFactory { }

public class DefaultHttpDataSource
{
    /// <summary>Headers sent with every media request; the user agent goes out as User-Agent.</summary>
    public sealed class Factory : IDataSourceFactory
    {
        public string? UserAgent { get; private set; }
        public bool AllowCrossProtocolRedirects { get; private set; }
        public IReadOnlyDictionary<string, string> DefaultRequestProperties { get; private set; } = new Dictionary<string, string>();

        public Factory SetUserAgent(string? userAgent) { UserAgent = userAgent; return this; }
        public Factory SetAllowCrossProtocolRedirects(bool allow) { AllowCrossProtocolRedirects = allow; return this; }
        public Factory SetDefaultRequestProperties(IDictionary<string, string> properties)
        {
            DefaultRequestProperties = new Dictionary<string, string>(properties, StringComparer.OrdinalIgnoreCase);
            return this;
        }
    }
}

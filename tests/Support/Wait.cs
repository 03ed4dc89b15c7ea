namespace AlveRex.Tests.Support;

/// <summary>Polls for a state that arrives asynchronously, instead of sleeping.</summary>
public static class Wait
{
    public static async Task<T> Until<T>(Func<T?> probe, int timeoutMs = 10000, string? what = null)
    {
        var until = DateTime.UtcNow.AddMilliseconds(timeoutMs);
        while (true)
        {
            T? value;
            try { value = probe(); }
            catch (InvalidOperationException) { value = default; } // read while the app was changing it
            if (value is not null && value is not false) return value;
            if (DateTime.UtcNow > until) throw new TimeoutException("Timed out waiting for " + (what ?? "the state"));
            await Task.Delay(15);
        }
    }
}

// Stands in for Android.Content.Intent: action, data URI and categories of a delivered intent.
namespace Android.Content;

/// <summary>An intent as the system hands it to an activity.</summary>
public class Intent
{
    public const string ActionMain = "android.intent.action.MAIN";
    public const string ActionView = "android.intent.action.VIEW";
    public const string CategoryDefault = "android.intent.category.DEFAULT";
    public const string CategoryBrowsable = "android.intent.category.BROWSABLE";

    public Intent() { }
    public Intent(string? action) => Action = action;
    public Intent(string? action, Android.Net.Uri? uri) : this(action) => Data = uri;

    public string? Action { get; set; }
    public Android.Net.Uri? Data { get; set; }
    public string? DataString => Data?.ToString();
    public ICollection<string> Categories { get; } = new List<string>();

    public Intent AddCategory(string category) { Categories.Add(category); return this; }
}

// Stand-in for the screen: reads what the current page would show (title, visible labels, buttons
// and list items realised from their templates), since no renderer draws it here.
using System.Collections;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace AlveRex.MauiHost;

/// <summary>
/// Turns the current page into text lines instead of drawing it: its title, then the visible
/// labels, buttons and entries found depth-first, and at most 30 list items (30 per group), each
/// built from its template and joined onto one line.
/// </summary>
public static class PageText
{
    public static Page? Current(Window window) =>
        window.Page is Shell shell ? shell.CurrentPage : Top(window.Page);

    private static Page? Top(Page? page) => page switch
    {
        NavigationPage nav => nav.CurrentPage,
        _ when page?.Navigation.ModalStack.Count > 0 => page.Navigation.ModalStack[^1],
        _ => page,
    };

    /// <summary>The page's title and the texts a user would see, one per line.</summary>
    public static List<string> Describe(Page? page)
    {
        var lines = new List<string>();
        if (page is null) return lines;
        lines.Add($"# {page.GetType().Name}: {page.Title}");
        Walk(page, lines, 0);
        return lines;
    }

    private static void Walk(Element element, List<string> lines, int depth)
    {
        if (depth > 40 || element is VisualElement { IsVisible: false }) return;
        switch (element)
        {
            case Label l when !string.IsNullOrWhiteSpace(l.Text ?? l.FormattedText?.ToString()):
                lines.Add(l.Text ?? l.FormattedText!.ToString()); return;
            case Button b when !string.IsNullOrWhiteSpace(b.Text):
                lines.Add($"[{b.Text}]"); return;
            case InputView i when !string.IsNullOrWhiteSpace(i.Text):
                lines.Add($"<{i.Text}>"); return;
            case ItemsView items:
                Items(items, lines, depth); return;
        }
        foreach (var child in ((IVisualTreeElement)element).GetVisualChildren().OfType<Element>())
            Walk(child, lines, depth + 1);
    }

    private static void Items(ItemsView view, List<string> lines, int depth)
    {
        if (view.ItemsSource is not IEnumerable source) return;
        foreach (var item in source.Cast<object>().Take(30))
        {
            if (item is IEnumerable group and not string && view is GroupableItemsView { IsGrouped: true })
            {
                lines.Add($"== {item}");
                foreach (var inner in group.Cast<object>().Take(30)) Item(view, inner, lines, depth);
            }
            else Item(view, item, lines, depth);
        }
    }

    private static void Item(ItemsView view, object item, List<string> lines, int depth)
    {
        var template = view.ItemTemplate is DataTemplateSelector s ? s.SelectTemplate(item, view) : view.ItemTemplate;
        if (template?.CreateContent() is not Element content) { lines.Add("- " + item); return; }
        if (content is BindableObject bo) bo.BindingContext = item;
        var itemLines = new List<string>();
        Walk(content, itemLines, depth + 1);
        lines.Add("- " + string.Join(" · ", itemLines));
    }
}

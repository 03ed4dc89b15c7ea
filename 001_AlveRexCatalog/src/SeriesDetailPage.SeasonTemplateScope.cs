/*
 * Builds the season pill's item template in code: a Border with a Label bound to the item's Title,
 * plus a tap gesture that sends the item to SelectSeasonCommand on the enclosing ContentPage's
 * BindingContext. Styles are looked up the way a StaticResource would be. The search goes through
 * the elements being built, then the parent scopes given to the constructor, then application
 * resources. A key that is found nowhere throws KeyNotFoundException.
 */
using System.Collections.Generic;
using AlveRex.Catalog.ViewModels;
using Microsoft.Maui.Controls;

namespace AlveRex.Catalog
{
    public partial class SeriesDetailPage : ContentPage, IQueryAttributable
    {
        private sealed partial class SeasonTemplateScope
        {
            /// <summary>The scopes around the template (the page first), searched for resources.</summary>
            private readonly object[] parentValues;

            internal SeasonTemplateScope (params object[] parentValues) => this.parentValues = parentValues;

            internal object LoadDataTemplate ()
            {
                var border = new Border ();
                border.SetValue (VisualElement.StyleProperty, FindStaticResource ("SeasonPillStyle", border));

                var tapGestureRecognizer = new TapGestureRecognizer ();
                // The template's BindingContext is the item itself, so the command is reached by
                // walking up to the ContentPage ancestor and reading its BindingContext.
                tapGestureRecognizer.SetBinding (TapGestureRecognizer.CommandProperty, new Binding ("BindingContext.SelectSeasonCommand",
                    source: new RelativeBindingSource (RelativeBindingSourceMode.FindAncestor, typeof(ContentPage))));
                // The "." path passes the whole bound item as the command parameter.
                tapGestureRecognizer.SetBinding (TapGestureRecognizer.CommandParameterProperty, new Binding ("."));
                border.GestureRecognizers.Add (tapGestureRecognizer);

                var label = new Label ();
                label.SetBinding (Label.TextProperty, new Binding (nameof(SeasonPillVm.Title)));
                // The label is searched before its border, innermost first, so a style defined
                // closer to the label wins.
                label.SetValue (VisualElement.StyleProperty, FindStaticResource ("SeasonPillLabelStyle", label, border));

                border.Content = label;
                return border;
            }

            private object FindStaticResource (string key, params object[] elements)
            {
                foreach (var element in elements)
                {
                    if (TryGetResource (element, key, out var value))
                        return value;
                }

                // Array order decides precedence: the first scope holding the key wins.
                foreach (var parent in parentValues)
                {
                    if (TryGetResource (parent, key, out var value))
                        return value;
                }

                // When Application.Current is null, the application level is skipped and the
                // lookup throws.
                if (Application.Current != null && Application.Current.Resources.TryGetValue (key, out var applicationValue))
                    return applicationValue;

                throw new KeyNotFoundException ($"StaticResource not found for key {key}");
            }

            private static bool TryGetResource (object element, string key, out object value)
            {
                // IResourcesProvider (and its IsResourcesCreated) is internal to MAUI, so the
                // element's public Resources is read; elements that have none get an empty one.
                if (element is VisualElement visual && visual.Resources.TryGetValue (key, out value))
                    return true;

                // Elements that are not VisualElements, including nulls, never match.
                value = null;
                return false;
            }
        }
    }
}

/*
 * Fills a TextBlock with contact content: one line per model line, shown as a clickable link or as
 * plain text, then a blank line and a row of icon links whose images are decoded from the icon
 * list. It only appends, so repeated calls repeat the content.
 */
using Microsoft.Extensions.Logging;
using IxveNor.Setup.Controls.Extensions;
using IxveNor.Setup.Controls.Factory.Interfaces;
using IxveNor.Setup.Controls.SocialIcons;
using IxveNor.Setup.Models;
using IxveNor.Setup.Models.Configuration.Sidebar;
using IxveNor.Setup.Models.Extensions;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace IxveNor.Setup.Controls.Factory
{
    public class ContactFactory : IContactFactory
    {
        private ILogger Logger { get; }
        public ContactFactory(ILogger logger)
        {
            Logger = logger;
        }

        public void CreateContact(TextBlock textBlock, Sidebar model, List<Icon> icons)
        {
            foreach (var line in model.Lines)
            {
                // new Uri throws UriFormatException for a relative or malformed Url, which ends
                // the method with only the earlier lines added.
                if (!String.IsNullOrEmpty(line.Url))
                {
                    var link = new Hyperlink()
                    {
                        Foreground = new SolidColorBrush(Colors.White),
                        NavigateUri = new Uri(line.Url),
                        Inlines = { line.Text },
                    };
                    // Opening goes through StringExtensions.OpenInBrowserWhenUrl; a failure is
                    // logged with the URI, and Handled is set in either case.
                    link.RequestNavigate += (s, e) =>
                    {
                        try
                        {
                            StringExtensions.OpenInBrowserWhenUrl(e.Uri.AbsoluteUri);
                        }
                        catch (Exception exception)
                        {
                            Logger.LogError(exception, "Fehler beim Erstellen eines URL-Links. Geplante URL: '{uri}'", e.Uri.AbsoluteUri);
                        }
                        e.Handled = true;
                    };

                    textBlock.Inlines.Add(link);
                    textBlock.Inlines.Add(new LineBreak());
                }
                else
                {
                    // A plain line becomes a Label with zero padding, which the TextBlock hosts in
                    // an InlineUIContainer.
                    textBlock.Inlines.Add(new Label()
                    {
                        Padding = new Thickness(0),
                        Foreground = new SolidColorBrush(Colors.White),
                        Content = line.Text
                    });
                    textBlock.Inlines.Add(new LineBreak());
                }
            }
            // Leaves an empty line before the icon row.
            textBlock.Inlines.Add(new LineBreak());
            foreach (var icon in model.Icons)
            {
                // A path with no matching icon gives an empty bitmap, but icon.Url must still be
                // an absolute URI.
                var iconLink = new SocialIconHyperlink
                {
                    LinkUrl = new Uri(icon.Url),
                    BildUrl = icons.GetBitmapWithPath(icon.Path),
                    BildHoverUrl = icons.GetBitmapWithPath(icon.HoverPath)
                };
                textBlock.Inlines.Add(iconLink);
            }
        }
    }
}

/*
 * Installation page. Three Loaded handlers run interleaved on the UI thread, each resuming after
 * its awaits: a slideshow, the installation itself, and progress refreshing. The installation
 * handler stops the slideshow by clearing PlaySlideShowBoolean, then navigates to the canceled
 * page (after reverting) or the success page. The slideshow alternates two Image controls:
 * SetImage loads the next slide into the hidden one, then fade storyboards swap them.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Extensions.Logging;
using IxveNor.Setup.Models.Extensions;
using IxveNor.Setup.Wpf.ViewModels.Pages;

namespace IxveNor.Setup.Wpf.Views.Installation;

/// <summary>
/// Interaktionslogik für InstallationProcess.xaml
/// </summary>
public partial class InstallationProcess : UserControl
{
    /// <summary>
    /// Position in vm.SlideShowElements of the slide last loaded; wraps to 0 after the last slide.
    /// </summary>
    private int SlideShowIndex { get; set; } = 0;
    /// <summary>
    /// Index, 0 or 1, into SlideShowImageControls of the control that receives the next slide.
    /// </summary>
    private int NextSlideShowIndex { get; set; } = 0;
    private Image[] SlideShowImageControls { get; set; }
    /// <summary>
    /// Loop condition of PlaySlideShow; cleared once the installation ends either way.
    /// </summary>
    private bool PlaySlideShowBoolean { get; set; } = true;

    public InstallationProcess()
    {
        App.Resolve<ILogger>().LogDebug("Öffne '{name}' Ansicht", nameof(InstallationProcess));
        InitializeComponent();
        Loaded += async (s, e) =>
        {
            if (DataContext is InstallationProcessViewModel vm)
            {
                await vm.InitSlideshow();
                SlideShowIndex = 0;
                NextSlideShowIndex = 0;
                SlideShowImageControls = new Image[] { Slide1, Slide2 };
                // Both indexes are 0 here, so the first slide goes into Slide1 before the loop
                // starts waiting.
                SetImage(vm);
                await PlaySlideShow(vm);
            }
        };

        Loaded += async (s, e) =>
        {
            if (DataContext is InstallationProcessViewModel vm)
            {
                await vm.StartInstallation();
                // After a cancel, the installation is reverted before leaving the page.
                if (vm.InstallationWasCanceled())
                {
                    //Installation wurde abgebrochen. Rücknahme... und dann deinstallieren...
                    await vm.RevertInstallation();
                    PlaySlideShowBoolean = false;
                    App.NavigateTo<InstallationCanceledViewModel>();
                    return;
                }

                PlaySlideShowBoolean = false;
                App.NavigateTo<InstallationSuccessViewModel>();
            }
        };

        Loaded += async (s, e) =>
        {
            if (DataContext is InstallationProcessViewModel vm)
            {
                await vm.RefreshActualProgress();
            }
        };
    }


    /// <summary>
    /// Each pass waits 8 s, swaps slides, then waits 8 s more, so slides change about every 16 s.
    /// The flag is rechecked only after both waits. Trace: start with control index 0; the first
    /// pass shows 0, sets next to 1, loads slide 1 into Slide2, fades Slide1 out and Slide2 in.
    /// </summary>
    async Task<bool> PlaySlideShow(InstallationProcessViewModel vm)
    {
        while (PlaySlideShowBoolean)
        {
            await Task.Delay(8000);
            try
            {
                var display = NextSlideShowIndex;
                NextSlideShowIndex = (NextSlideShowIndex + 1) % 2;


                SlideShowIndex += 1;
                // With three slides the index runs 1, 2, 0. With an empty list, Count-1 is -1, so
                // it stays 0 and SetImage returns at once.
                if (SlideShowIndex > vm.SlideShowElements.Count-1)
                {
                    SlideShowIndex = 0;
                }
                var displayImage = SlideShowImageControls[display];
                var replaceImage = SlideShowImageControls[NextSlideShowIndex];

                SetImage(vm);

                // The storyboards come from the SlideShow element's resources; a missing one is
                // skipped by the null-conditional call.
                var fadeOut = SlideShow.Resources["FadeOut"] as Storyboard;
                fadeOut?.Clone().Begin(displayImage);
                var fadeIn = SlideShow.Resources["FadeIn"] as Storyboard;
                fadeIn?.Begin(replaceImage);
            }
            catch (Exception ex)
            {
            }


            await Task.Delay(8000);
        }

        return true;
    }

    /// <summary>
    /// Writes slide SlideShowIndex into control NextSlideShowIndex, so callers must set both
    /// indexes first. The cursor becomes a hand only when the slide has a non-blank link.
    /// </summary>
    void SetImage(InstallationProcessViewModel vm)
    {
        if (!vm.SlideShowElements.Any())
        {
            return;
        }

        try
        {
            var contentControl = SlideShowImageControls[NextSlideShowIndex];
            var content = vm.SlideShowElements.ElementAt(SlideShowIndex);
            contentControl.Source = content.Value.Source;
            contentControl.Cursor = String.IsNullOrWhiteSpace(content.Key.Link) ? Cursors.Arrow : Cursors.Hand;
        }
        catch
        {
        }
    }


    /// <summary>
    /// Uses SlideShowIndex, the slide loaded last, so the link belongs to the image faded in. A
    /// null or empty link does nothing.
    /// </summary>
    void ImageOnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        if (DataContext is InstallationProcessViewModel vm)
        {
            var url = vm.SlideShowElements.ElementAt(SlideShowIndex).Key?.Link;
            if (!String.IsNullOrEmpty(url))
            {
                try
                {
                    url.OpenInBrowserWhenUrl();
                }
                catch
                {
                }
            }
        }
    }

    void ToggleContent(object sender, MouseButtonEventArgs e)
    {
        if (DataContext is InstallationProcessViewModel vm)
        {
            vm.ToggleContent();
        }
    }
}

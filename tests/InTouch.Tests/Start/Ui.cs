using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using Android.App;
using InTouchServer;
using InTouchStart;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.Rest;
using Pelbevio.InTouch.InTouchService.Contracts.Rest.Models;
using Pelbevio.InTouch.XForms.AppResources.Properties;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Utils.Effects;
using Pelbevio.InTouch.XForms.Utils.Effects.Touch;
using Pelbevio.InTouch.XForms.Utils.Views;
using Pelbevio.InTouch.XForms.Views;
using Pelbevio.InTouch.XForms.Views.Customs;
using SkiaSharp;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace InTouch.Tests.Start
{
    /// <summary>What a user does on the app's pages: wait for a page, type into a field, tap a button.</summary>
    internal static class Ui
    {
        /// <summary>Logs in as a user on the login pages (company id and PIN, then driver, vehicle and PIN) of the seed's company.</summary>
        public static void LogIn(string vehicle = "T1", string driver = "D100", string vehiclePin = "1111")
        {
            LogInCompany("1234");
            LogInVehicle(vehicle, driver, vehiclePin);
        }

        public static void LogInCompany(string pin)
        {
            var company = WaitFor<CompanyLoginPage>(page => true);
            Type(company, Strings.CompanyLogOn_CompanyIDLabel, "4711");
            Type(company, Strings.CompanyLogOn_CompanyPinLabel, pin);
            Tap(company, Strings.CompanyLogOn_LogonLabel);
        }

        public static void LogInVehicle(string vehicle = "T1", string driver = "D100", string vehiclePin = "1111")
        {
            var login = WaitFor<VehicleLoginPage>(page => true);
            Type(login, Strings.LogOn_DriverNumberLabel, driver);
            Type(login, Strings.LogOn_VehicleIDLabel, vehicle);
            Type(login, Strings.LogOn_DriverPinLabel, vehiclePin);
            Tap(login, Strings.LogOn_LogonLabel);
        }

        public static T WaitFor<T>(Func<T, bool> ready) where T : Page
        {
            T shown = null;
            RunningApp.WaitUntil(() => (shown = AppStart.CurrentPage() as T) != null && ready(shown), typeof(T).Name + " not shown");
            return shown;
        }

        private static readonly ConditionalWeakTable<ItemsView, Dictionary<object, View>> Realized = new ConditionalWeakTable<ItemsView, Dictionary<object, View>>();

        /// <summary>The element's children and theirs, with a list view's header and footer and a collection's views.</summary>
        public static IEnumerable<Element> Descendants(Element element)
        {
            if (element is ItemsView items)
                Realize(items);
            return ((IElementController)element).LogicalChildren.Concat(element is IListViewController list ? new[] { list.HeaderElement, list.FooterElement }.Where(e => e != null) : Enumerable.Empty<Element>())
                .ToList().SelectMany(child => Descendants(child).Prepend(child));
        }

        /// <summary>A collection's items; those of its groups if it is grouped.</summary>
        private static IEnumerable<object> Items(ItemsView list) =>
            list is GroupableItemsView { IsGrouped: true } ? list.ItemsSource?.Cast<IEnumerable>().SelectMany(g => g.Cast<object>()) ?? Enumerable.Empty<object>() : list.ItemsSource?.Cast<object>() ?? Enumerable.Empty<object>();

        /// <summary>Makes a collection's header, footer and item views as its platform renderer does when it shows them.</summary>
        private static void Realize(ItemsView list)
        {
            foreach (var view in new[] { (list as StructuredItemsView)?.Header, (list as StructuredItemsView)?.Footer }.OfType<View>().Where(v => v.Parent == null))
                list.AddLogicalChild(view);
            var shown = Realized.GetOrCreateValue(list);
            var items = Items(list).ToList();
            foreach (var gone in shown.Keys.Except(items).ToList())
            {
                list.RemoveLogicalChild(shown[gone]);
                shown.Remove(gone);
            }

            foreach (var item in items.Where(i => !shown.ContainsKey(i)))
            {
                var template = list.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, list) : list.ItemTemplate;
                if (template?.CreateContent() is View view)
                {
                    view.BindingContext = item;
                    list.AddLogicalChild(view);
                    shown[item] = view;
                }
            }
        }

        public static void Type(Page page, string placeholder, string text) =>
            AndroidHost.Invoke(() => Field(page, placeholder).Text = text);

        public static Entry Field(Page page, string placeholder) => Descendants(page).OfType<Entry>().Single(e => e.Placeholder == placeholder);

        /// <summary>Whether the page shows a label with the text.</summary>
        public static bool Shows(Page page, string text) => Descendants(page).OfType<Label>().Any(l => l.Text == text && Shown(l));

        /// <summary>Taps the shown button with the label (null: the icon button) on the page or in one of its views once it is shown and responds (its command is not still busy).</summary>
        public static void Tap(Element view, string label)
        {
            Button button = null;
            RunningApp.WaitUntil(() => (button = Descendants(view).OfType<Button>().SingleOrDefault(b => b.Text == label && Shown(b))) != null && (button.Command?.CanExecute(button.CommandParameter) ?? true), label + " does not respond");
            AndroidHost.Invoke(() => ((IButtonController)button).SendClicked());
        }

        /// <summary>Taps the shown icon button (no label) that runs its view model's command of that name.</summary>
        public static void TapIcon(Element view, string command)
        {
            Button button = null;
            RunningApp.WaitUntil(() => (button = Descendants(view).OfType<Button>().SingleOrDefault(b => b.Text == null && Shown(b) && b.IsEnabled && b.Command != null
                && b.Command == b.BindingContext?.GetType().GetProperty(command)?.GetValue(b.BindingContext))) != null && button.Command.CanExecute(button.CommandParameter), command + " does not respond");
            AndroidHost.Invoke(() => ((IButtonController)button).SendClicked());
        }

        /// <summary>Holds a finger on the view (its touch effect) for the time, then lets go.</summary>
        public static void Press(View view, TimeSpan hold)
        {
            void Touch(TouchActionType type) => AndroidHost.Invoke(() => view.Effects.OfType<TouchEffect>().Single().OnTouchAction(view, new TouchActionEventArgs(1, type, new Point(10, 10), type != TouchActionType.Released)));
            Touch(TouchActionType.Pressed);
            Touch(TouchActionType.Entered);
            Thread.Sleep(hold);
            Touch(TouchActionType.Released);
        }

        /// <summary>Taps the visible text where it reacts to a tap: a tab, a radio button, a tappable label.</summary>
        public static void TapText(Page page, string text) =>
            TapView(AndroidHost.Invoke(() => Descendants(page).OfType<Label>().First(l => l.IsVisible && (l.Text ?? l.FormattedText?.ToString()) == text)));

        /// <summary>Taps the view where it (or what holds it) reacts to a tap.</summary>
        public static void TapView(Element shown) => AndroidHost.Invoke(() =>
        {
            for (; shown is View view; shown = shown.Parent)
            {
                if (view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is { } tap)
                {
                    tap.SendTapped(view);
                    return;
                }
            }

            throw new InvalidOperationException("nothing reacts to a tap");
        });

        /// <summary>Chooses the item with the text from the page's title bar (shown there or in its overflow menu).</summary>
        public static void ToolbarItem(Page page, string text) => ToolbarItem(page, i => i.Text == text, text);

        /// <summary>Chooses the item (an icon: the one running the command) from the page's title bar.</summary>
        public static void ToolbarItem(Page page, Func<CustomToolbarItem, bool> which, string what = "the icon")
        {
            var item = AndroidHost.Invoke(() => ((CustomTitleView)NavigationPage.GetTitleView(page)).ToolbarItems.Single(which));
            RunningApp.WaitUntil(() => item.Command?.CanExecute(item.CommandParameter) == true, what + " is not offered");
            AndroidHost.Invoke(() => item.Command.Execute(item.CommandParameter));
        }

        /// <summary>Taps the main menu's tab with the title and returns the page it shows.</summary>
        public static Page Tab(string title)
        {
            Page tab = null;
            RunningApp.WaitUntil(() => (tab = (Xamarin.Forms.Application.Current.MainPage as MainMenuPage)?.Children.SingleOrDefault(p => p.Title == title)) != null, "no tab " + title);
            return AndroidHost.Invoke(() => ((MainMenuPage)tab.Parent).CurrentPage = tab);
        }

        /// <summary>Swipes the page's carousel to the next card (or the previous one).</summary>
        public static void Swipe(Page page, bool next = true) => AndroidHost.Invoke(() => Descendants(page).OfType<PanCardView.CardsView>().Single()
            .OnUserInteracted(new PanCardView.EventArgs.UserInteractedEventArgs(0, next ? -100 : 100, PanCardView.Enums.UserInteractionStatus.Ended)));

        /// <summary>Waits until a snackbar with the text is shown.</summary>
        public static void Snackbar(string text) =>
            RunningApp.WaitUntil(() => Google.Android.Material.Snackbar.Snackbar.Shown.Any(s => s.Text == text), "no snackbar: " + text);

        /// <summary>Reads the code with the device's scanner (a Honeywell device: RunningApp's manufacturer).</summary>
        public static void Scan(string code) =>
            RunningApp.WaitUntil(() => Com.Honeywell.Aidc.BarcodeReader.Scan(code), "the scanner does not read " + code);

        /// <summary>Installs another app whose activity handles the action for the MIME type (e.g. a files app, a viewer).</summary>
        public static void InstallApp(string package, string action, string mimeType)
        {
            var filter = new Android.Content.IntentFilter(action, mimeType);
            filter.AddCategory(Android.Content.Intent.CategoryDefault);
            AndroidHost.InstallApp(package, package, filter);
        }

        /// <summary>Puts a picture (drawn on a white sheet of the size) before the camera; the next photo taken is it.</summary>
        public static void Photograph(int width, int height, Action<SKCanvas> draw)
        {
            var path = Path.Combine(Directory.CreateTempSubdirectory("camera").FullName, "photo.jpg");
            using (var surface = SKSurface.Create(new SKImageInfo(width, height)))
            {
                surface.Canvas.Clear(SKColors.White);
                draw(surface.Canvas);
                using var data = surface.Snapshot().Encode(SKEncodedImageFormat.Jpeg, 90);
                File.WriteAllBytes(path, data.ToArray());
            }

            Plugin.Media.CrossMedia.CameraImages.Enqueue(path);
        }

        /// <summary>Does what asks for a file (ask) and picks the file in the device's file app that answers.</summary>
        public static void PickFile(string path, Action ask)
        {
            var filter = new Android.Content.IntentFilter(Android.Content.Intent.ActionGetContent, "*/*");
            filter.AddCategory(Android.Content.Intent.CategoryDefault);
            AndroidHost.InstallApp("com.android.documentsui", "Files", filter);
            ask();
            ExternalActivity picker = null;
            RunningApp.WaitUntil(() => (picker = AndroidHost.ExternalActivities.FirstOrDefault(a => a.Intent.Action == Android.Content.Intent.ActionGetContent)) != null, "no file app asked");
            picker.Finish(Result.Ok, new Android.Content.Intent().SetData(Android.Net.Uri.Parse("file://" + path)));
        }

        /// <summary>Draws a stroke (or a dot) with a finger on the pad, laid out at a phone's size as the page is not.</summary>
        public static void Draw(SketchPad pad, params Point[] points) => AndroidHost.Invoke(() =>
        {
            if (pad.Width <= 0)
                pad.Layout(new Rectangle(0, 0, 540, 270));
            var touch = pad.Effects.OfType<TouchEffect>().Single();
            for (var i = 0; i < points.Length; i++)
            {
                var type = i == 0 ? TouchActionType.Pressed : i == points.Length - 1 ? TouchActionType.Released : TouchActionType.Moved;
                touch.OnTouchAction(pad, new TouchActionEventArgs(1, type, points[i], true));
                if (points.Length == 1)
                    touch.OnTouchAction(pad, new TouchActionEventArgs(1, TouchActionType.Released, points[i], false));
            }
        });

        /// <summary>Taps the first item of the page's list (list or collection view) that matches, once the list shows it.</summary>
        public static void Select<T>(Page page, Func<T, bool> item) where T : class
        {
            RunningApp.WaitUntil(() => Descendants(page).Any(v => v is ListView l ? Pick(l.ItemsSource?.Cast<object>(), item, i => l.SelectedItem = i) : v is SelectableItemsView c && Pick(Items(c), item, i => c.SelectedItem = i)), typeof(T).Name + " not listed");

            static bool Pick(IEnumerable<object> items, Func<T, bool> match, Action<object> select)
            {
                var found = items?.OfType<T>().FirstOrDefault(match);
                if (found != null)
                    select(found);
                return found != null;
            }
        }

        /// <summary>Drags the list's row to another place, as the platform's drag of a sortable list moves it in the list's items.</summary>
        public static void Drag(ListView list, int from, int to) => AndroidHost.Invoke(() =>
        {
            Assert.True(Sorting.GetIsSortable(list), "the list is not sortable");
            list.ItemsSource.GetType().GetMethod("Move").Invoke(list.ItemsSource, new object[] { from, to });
        });

        /// <summary>True if the element and all that hold it are visible.</summary>
        public static bool Shown(Element element) => element is not VisualElement v || v.IsVisible && (v.Parent == null || Shown(v.Parent));

        /// <summary>Waits for the action sheet with the title and taps the button with the text.</summary>
        public static void Choose(string title, string button)
        {
            Xamarin.Forms.Internals.ActionSheetArguments sheet = null;
            RunningApp.WaitUntil(() => (sheet = PlatformDialogs.ActionSheets.FirstOrDefault(a => a.Title == title)) != null, "action sheet " + title + " not shown");
            AndroidHost.Invoke(() => PlatformDialogs.Answer(sheet, button));
        }

        /// <summary>Opens the tour from the tour list and starts it, filling the seed's tour start checklist.</summary>
        public static TourPage StartTour(int tour)
        {
            Select<IToursListElementViewModel>(WaitFor<ToursListPage>(p => true), t => t.Tour.Id == tour);
            return StartTour(WaitFor<TourPage>(p => p.BindingContext != null));
        }

        /// <summary>Starts the tour shown, filling the seed's tour start checklist.</summary>
        public static TourPage StartTour(TourPage tour)
        {
            Tap(tour, Strings.StationList_StartTourButton);
            var checklist = WaitFor<ChecklistPage>(p => Descendants(p).OfType<Switch>().Any());
            AndroidHost.Invoke(() => Descendants(checklist).OfType<Switch>().Single().IsToggled = true);
            Type(checklist, "Mileage (km) *", "123456");
            Tap(checklist, Strings.Checklist_Done);
            Answer(Strings.Dialog_Checklist_Done_Caption, true);
            return WaitFor<TourPage>(p => !((ITourDetailsViewModel)p.BindingContext).IsTourStartVisible);
        }

        /// <summary>Opens the tour from the tour list, then the stop from the tour page.</summary>
        public static StopsPage OpenStop(int tour, int stop)
        {
            Select<IToursListElementViewModel>(WaitFor<ToursListPage>(p => true), t => t.Tour.Id == tour);
            return OpenStop(WaitFor<TourPage>(p => p.BindingContext != null), stop);
        }

        /// <summary>Opens the stop from the tour page, and marks it arrived from the stop page's menu if asked to.</summary>
        public static StopsPage OpenStop(TourPage tour, int stop, bool arrive = false)
        {
            Select<IStopListElementViewModel>(tour, s => s.Stop.Id == stop);
            var page = WaitFor<StopsPage>(p => ((IStopCarouselViewModel)p.BindingContext).ActiveStopViewModel?.Station?.Id == stop);
            if (arrive)
            {
                ToolbarItem(page, Strings.Functions_Status);
                Choose(Strings.StationDetails_StatusSelectionTitle, Strings.StationStatusView_ActionMarkAsArrived);
                RunningApp.WaitUntil(() => ((IStopCarouselViewModel)page.BindingContext).ActiveStopViewModel.Station.Status != StationStatus.NotarrivedYet, "the stop is not arrived");
            }

            return page;
        }

        /// <summary>Waits for the alert with the title and taps its accept (true) or cancel button.</summary>
        public static void Answer(string title, bool accept)
        {
            Xamarin.Forms.Internals.AlertArguments alert = null;
            RunningApp.WaitUntil(() => (alert = PlatformDialogs.Alerts.FirstOrDefault(a => a.Title == title)) != null, "alert " + title + " not shown");
            Thread.Sleep(300); // the user reads it (a command tapped just before takes no tap for 100 ms)
            AndroidHost.Invoke(() => PlatformDialogs.Answer(alert, accept));
        }

        /// <summary>The content of a file the app uploaded, from the server's blob storage (the app's "customer" container).</summary>
        public static byte[] Blob(InTouchServerHost server, string name)
        {
            var uri = new UriBuilder(server.State.BlobConnection);
            uri.Path += "/customer/" + name;
            using var client = new System.Net.Http.HttpClient();
            return client.GetByteArrayAsync(uri.Uri).GetAwaiter().GetResult();
        }

        /// <summary>The file's content in blob storage, once the app has told the server its upload finished.</summary>
        public static byte[] Uploaded(InTouchServerHost server, FileDto file) =>
            Blob(server, Received<UploadFileFinishedDto>(server, Routes.UploadFileFinished, u => u.Guid == file.Guid).Url);

        /// <summary>Waits until the server has received a call on the route whose body matches (the app sends on its sync timer).</summary>
        public static T Received<T>(InTouchServerHost server, string route, Func<T, bool> match = null) where T : class
        {
            var end = DateTime.UtcNow.AddSeconds(150);
            while (true)
            {
                lock (server.State)
                {
                    var body = server.State.Received.Where(r => r.Route == route).Select(r => r.Body).OfType<T>().FirstOrDefault(b => match?.Invoke(b) ?? true);
                    if (body != null)
                        return body;
                }

                if (DateTime.UtcNow > end)
                    throw new TimeoutException("the server received no " + route, AndroidHost.Crash);
                Thread.Sleep(200);
            }
        }
    }
}

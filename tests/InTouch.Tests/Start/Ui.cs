using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using InTouchStart;
using Pelbevio.InTouch.XForms.AppResources.Properties;
using Pelbevio.InTouch.XForms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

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

        public static IEnumerable<Element> Descendants(Element element) =>
            ((IElementController)element).LogicalChildren.SelectMany(child => Descendants(child).Prepend(child));

        public static void Type(Page page, string placeholder, string text) =>
            AndroidHost.Invoke(() => Field(page, placeholder).Text = text);

        public static Entry Field(Page page, string placeholder) => Descendants(page).OfType<Entry>().Single(e => e.Placeholder == placeholder);

        /// <summary>Whether the page shows a label with the text (on a visible path).</summary>
        public static bool Shows(Page page, string text) =>
            Descendants(page).OfType<Label>().Any(l => l.Text == text && Visible(l));

        /// <summary>Waits for an alert with the title and taps its accept (true) or cancel button.</summary>
        public static void Answer(string title, bool accept)
        {
            Xamarin.Forms.Internals.AlertArguments alert = null;
            RunningApp.WaitUntil(() => (alert = PlatformDialogs.Alerts.LastOrDefault(a => a.Title == title)) != null, "no alert " + title);
            System.Threading.Thread.Sleep(300); // the user reads it
            PlatformDialogs.Answer(alert, accept);
        }

        /// <summary>Selects the main menu's tab with the title; returns the page it shows.</summary>
        public static Page SelectTab(string title)
        {
            var menu = WaitFor<Page>(page => page.Parent?.Parent is MainMenuPage).Parent.Parent as MainMenuPage;
            AndroidHost.Invoke(() => menu.CurrentPage = menu.Children.Single(c => c.Title == title));
            return AppStart.CurrentPage();
        }

        /// <summary>Taps the visible view (label, image...) that shows the text, as its tap gesture takes it.</summary>
        public static void TapText(Page page, string text) => AndroidHost.Invoke(() =>
        {
            var view = Descendants(page).OfType<Label>().First(l => l.Text == text && Visible(l));
            var tapped = view.AncestorsAndSelf().OfType<View>().First(v => v.GestureRecognizers.OfType<TapGestureRecognizer>().Any());
            tapped.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(tapped);
        });

        private static IEnumerable<Element> AncestorsAndSelf(this Element element)
        {
            for (; element != null; element = element.Parent)
                yield return element;
        }

        private static bool Visible(Element element) =>
            element == null || element is Page || ((element as VisualElement)?.IsVisible != false && Visible(element.Parent));

        /// <summary>Taps the visible button with the label once it takes taps (enabled, its command not busy).</summary>
        public static void Tap(Page page, string label)
        {
            Button button = null;
            RunningApp.WaitUntil(() => (button = Descendants(page).OfType<Button>().Single(b => b.Text == label && b.IsVisible)).IsEnabled
                && button.Command?.CanExecute(button.CommandParameter) != false, label + " does not take taps");
            AndroidHost.Invoke(((IButtonController)button).SendClicked);
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using InTouchStart;
using Pelbevio.InTouch.XForms.AppResources.Properties;
using Pelbevio.InTouch.XForms.Views;
using Xamarin.Forms;

namespace InTouch.Tests.Start
{
    /// <summary>What a user does on the app's pages: wait for a page, type into a field, tap a button.</summary>
    internal static class Ui
    {
        /// <summary>Logs in as a user on the login pages (company id and PIN, then driver, vehicle and PIN) of the seed's company.</summary>
        public static void LogIn(string vehicle = "T1", string driver = "D100", string vehiclePin = "1111")
        {
            var company = WaitFor<CompanyLoginPage>(page => true);
            Type(company, Strings.CompanyLogOn_CompanyIDLabel, "4711");
            Type(company, Strings.CompanyLogOn_CompanyPinLabel, "1234");
            Tap(company, Strings.CompanyLogOn_LogonLabel);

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
            AndroidHost.Invoke(() => Descendants(page).OfType<Entry>().Single(e => e.Placeholder == placeholder).Text = text);

        public static void Tap(Page page, string label) =>
            AndroidHost.Invoke(() => ((IButtonController)Descendants(page).OfType<Button>().Single(b => b.Text == label && b.IsVisible)).SendClicked());
    }
}

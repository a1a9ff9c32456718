/*
 * Backs a page that shows a web address. UpdateAsync accepts a (title, Uri) tuple and sets the
 * source and the title, falling back to the URI text when no title is given. The back command
 * navigates back, and the refresh command reloads the WebView it receives as its parameter.
 */
namespace Pelbevio.InTouch.XForms.ViewModels.ViewModels
{
    using System;
    using System.Threading.Tasks;
    using Pelbevio.InTouch.XForms.Contracts.Interfaces;
    using Pelbevio.InTouch.XForms.Utils.Input;
    using Pelbevio.InTouch.XForms.Utils.Interfaces;
    using Xamarin.Forms;

    public class WebViewModel : ViewModelBase, IWebViewModel
    {
        private string source;

        public WebViewModel(IViewModelContext viewModelContext)
            : base(viewModelContext)
        {
            this.BackCommand = new CustomCommand(() => this.ViewModelContext.NavigationService.BackAsync());
            this.RefreshCommand = new CustomCommand<WebView>(webView => webView.Reload());
        }

        public string Source
        {
            get { return this.source; }

            private set { this.SetValue(ref this.source, value); }
        }

        public ICustomCommand BackCommand { get; }

        public ICustomCommand RefreshCommand { get; }

        public override async Task UpdateAsync(object data)
        {
            await base.UpdateAsync(data);

            // Both values are cleared before the type check, so a payload that is not such a tuple
            // leaves them empty instead of showing the previous page.
            this.Title = string.Empty;
            this.Source = string.Empty;

            if (data is ValueTuple<string, Uri> dataTuple)
            {
                // A null, empty or whitespace title such as " " falls back to the URI text. Item2
                // is dereferenced here, so the Uri must be non-null.
                this.Title = !string.IsNullOrWhiteSpace(dataTuple.Item1) ? dataTuple.Item1 : dataTuple.Item2.ToString();
                this.Source = dataTuple.Item2.ToString();
            }            
        }
    }
}

using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using CartoonArt.Properties;

namespace CartoonArt
{
    /// <summary>
    /// Signs in to Facebook through its OAuth dialog and keeps the access token that Share posts with.
    /// Each ShowDialog opens a new window, so a cancelled login can be tried again.
    /// </summary>
    public class FacebookLogin
    {
        private const string RedirectUri = "https://www.facebook.com/connect/login_success.html";

        public bool IsLoggedIn { get; private set; }

        public string AccessToken { get; private set; }

        public void ShowDialog()
        {
            var browser = new WebBrowser();
            var window = new Window { Title = "Log in to Facebook", Width = 600, Height = 650, Content = browser, Owner = Application.Current.MainWindow, WindowStartupLocation = WindowStartupLocation.CenterOwner };
            browser.Navigated += (sender, e) =>
            {
                if (!e.Uri.AbsoluteUri.StartsWith(RedirectUri, StringComparison.OrdinalIgnoreCase))
                    return;
                var token = Regex.Match(e.Uri.Fragment, "access_token=([^&]+)");
                if (token.Success)
                {
                    this.AccessToken = Uri.UnescapeDataString(token.Groups[1].Value);
                    this.IsLoggedIn = true;
                }
                window.Close();
            };
            window.Closed += (sender, e) => browser.Dispose();
            browser.Navigate(new Uri("https://www.facebook.com/dialog/oauth?client_id=" + Uri.EscapeDataString(Settings.Default.FacebookAppId)
                + "&redirect_uri=" + Uri.EscapeDataString(RedirectUri) + "&response_type=token"));
            window.ShowDialog();
        }
    }
}

/*
 * Signs a player in or registers a new one. It then checks on a 500 ms timer until the shared
 * engine has both a name and a server id, and opens the games page. The engine comes from the
 * application state under "gE", so it must already be stored there when this page opens.
 */
using System;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace Meme2
{
    public partial class LoginPage : PhoneApplicationPage
    {
        private GameEngine gE;
        private PhoneApplicationService phoneAppService = PhoneApplicationService.Current;
        private System.Windows.Threading.DispatcherTimer dt;

        // Constructor
        public LoginPage()
        {
            dt = new System.Windows.Threading.DispatcherTimer();
            dt.Interval = new TimeSpan(0, 0, 0, 0, 500);
            dt.Tick += new EventHandler(LoadScreen);
            InitializeComponent();
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            // With the back stack cleared, Back from the login page has no earlier page to return
            // to.
            while (NavigationService.CanGoBack)
            {
                NavigationService.RemoveBackEntry();
            }

            if (phoneAppService.State.ContainsKey("gE"))
            {
                object obj;
                if (phoneAppService.State.TryGetValue("gE", out obj))
                {
                    gE = (GameEngine)obj;
                    if (gE.isLoggedIn())
                    {
                        // The back stack is empty now, so the games page is opened anew.
                        NavigationService.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
                    }
                }
            }
            base.OnNavigatedTo(e);
        }

        private void Login_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            gE.LoginUser(UsernameBox1.Text);
            // LoginUser first resets the id to -1, so the timer waits for a fresh reply instead of
            // seeing an old id.
            dt.Start();
        }

        private void CreateUser_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            gE.createUser(UsernameBox2.Text, PasswordBox2.Text, EmailBox2.Text);
            dt.Start();
        }

        private void LoadScreen(object sender, EventArgs e)
        {
            if (gE.isLoggedIn())
            {
                // Stopping the timer before navigating keeps later ticks from navigating again.
                // After a rejected login the id stays -1 and the checking continues.
                dt.Stop();
                NavigationService.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
            }
        }
    }
}

using System.Windows;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;

namespace Meme2
{
    public partial class App : Application
    {
        public PhoneApplicationFrame RootFrame { get; private set; }

        public App()
        {
            InitializeComponent();

            RootFrame = new PhoneApplicationFrame();
            RootFrame.Navigated += CompleteInitializePhoneApplication;

            // MainPage reads the saved login from the local database on its first visit.
            using (ToDoDataContext db = new ToDoDataContext(ToDoDataContext.DBConnectionString))
            {
                if (!db.DatabaseExists())
                {
                    db.CreateDatabase();
                }
            }
        }

        /// <summary>
        /// The frame is shown once the start page (MainPage.xaml, see WMAppManifest.xml) has loaded.
        /// </summary>
        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            RootVisual = RootFrame;
            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }
    }
}

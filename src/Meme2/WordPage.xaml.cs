using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows.Threading;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace Meme2
{
    /// <summary>
    /// Opened by MainPage for a new game and for a game in which this player is to draw: the
    /// player picks the language unless the game has one, then one of the suggested words.
    /// </summary>
    public partial class WordPage : PhoneApplicationPage
    {
        private GameEngine gE;
        private Game game;
        private PhoneApplicationService phoneAppService = PhoneApplicationService.Current;
        private DispatcherTimer dt;

        public WordPage()
        {
            InitializeComponent();
            dt = new DispatcherTimer();
            dt.Interval = new TimeSpan(0, 0, 0, 0, 500);
            dt.Tick += new EventHandler(dt_Tick);
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            object obj;
            if (phoneAppService.State.TryGetValue("gE", out obj))
            {
                gE = (GameEngine)obj;
                game = GameEngine.activeGame;
                if (game.LanguageSet())
                {
                    LoadWords();
                }
                else
                {
                    LanguagePanel.Visibility = Visibility.Visible;
                }
            }
            base.OnNavigatedTo(e);
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            phoneAppService.State["gE"] = gE;
            dt.Stop();
            base.OnNavigatedFrom(e);
        }

        private void Language_Click(object sender, RoutedEventArgs e)
        {
            game.language = int.Parse((string)((Button)sender).Tag);
            LanguagePanel.Visibility = Visibility.Collapsed;
            LoadWords();
        }

        /// <summary>
        /// A new game is saved first; the words are listed once it has its id and they have come.
        /// </summary>
        private void LoadWords()
        {
            if (!game.HasLoaded())
            {
                gE.SaveActiveGame(game.language);
            }
            gE.GetWord(game.language);
            LoadingText.Visibility = Visibility.Visible;
            dt.Start();
        }

        void dt_Tick(object sender, EventArgs e)
        {
            if (game.HasLoaded() && gE.HasSuggestedWords())
            {
                dt.Stop();
                LoadingText.Visibility = Visibility.Collapsed;
                WordList.ItemsSource = gE.GetSuggestedWords();
            }
        }

        private void WordList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                gE.SetWordActiveGame((string)e.AddedItems[0]);
                // Dropped so that the next game waits for words of its own.
                gE.RemoveSuggestedWords();
                NavigationService.Navigate(new Uri("/DrawPage.xaml", UriKind.Relative));
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using System.Windows.Threading;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Meme2;
using DrawAndGuess.GameClasses;

namespace DrawAndGuess
{
    public partial class Statistics : PhoneApplicationPage
    {
        private GameEngine gE;
        private Game game;
        private PhoneApplicationService phoneAppService = PhoneApplicationService.Current;
        private DispatcherTimer dt;
        private GameClasses.Network.History shown;

        /// <summary>
        /// Opened by GuessPage after a guess or a pass; shows the active game's rounds.
        /// </summary>
        public Statistics()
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
                dt.Start();
            }
            base.OnNavigatedTo(e);
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            phoneAppService.State["gE"] = gE;
            dt.Stop();
            base.OnNavigatedFrom(e);
        }

        /// <summary>
        /// StatisticsListener gives the game a new history when the server answers, which may be
        /// after this page has opened; the list is refilled whenever the history changes.
        /// </summary>
        void dt_Tick(object sender, EventArgs e)
        {
            if (game.history != shown)
            {
                shown = game.history;
                List<string> rounds = new List<string>();
                foreach (List<string> round in shown)
                {
                    rounds.Add(round[0] + ": " + round[1]);
                }
                HistoryList.ItemsSource = rounds;
            }
        }

        private void BackToGames_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
        }
    }
}

/*
 * Lists the player's games, builds a new game from searched players and opens the right page for a
 * chosen game. The login is kept in the local database as two rows, username then player id; on
 * arrival the page restores the engine's login from them, sends the player to the login page, or
 * rewrites them from the engine's login. Once started, a timer rebinds the game list every 2 s
 * until the engine reports games loaded, then every 10 s. Leaving saves the engine to phone state
 * and submits database changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Collections.ObjectModel;
using System.Data.Linq;
using Microsoft.Advertising.Mobile.UI;

namespace Meme2
{
    public partial class MainPage : PhoneApplicationPage, System.ComponentModel.INotifyPropertyChanged
    {
        protected GameEngine gE; 
        private System.Windows.Threading.DispatcherTimer dt; 
        private ObservableCollection<ToDoItem> _toDoItems;
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public ObservableCollection<ToDoItem> ToDoItems
        {
            get
            {
                return _toDoItems;
            }
            set
            {
                // Notifies only when a different collection is assigned; items added to the same
                // collection rely on ObservableCollection's own change events.
                if (_toDoItems != value)
                {
                    _toDoItems = value;
                    NotifyPropertyChanged("ToDoItems");
                }
            }
        }

        
        PhoneApplicationService phoneAppService = PhoneApplicationService.Current;

        private void NotifyPropertyChanged(string propertyName)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// The game being assembled from search results; OnNavigatedTo replaces it on each arrival,
        /// dropping players picked before leaving.
        /// </summary>
        Game newGame = new Game();
        ProgressBar bar = new ProgressBar();

        // Constructor
        public MainPage()
        {
            InitializeComponent();
            //Creating Ad
            var _banner = new Microsoft.Advertising.Mobile.UI.AdControl("YOUR_APPLICATION_ID",
                   "YOUR_AD_UNIT_ID", true);
            _banner.Width = 480;
            _banner.Height = 80;
            AdPanel.Children.Add(_banner);
            

            dt = new System.Windows.Threading.DispatcherTimer();
            dt.Interval = new TimeSpan(0, 0, 0, 0, 2000);
            dt.Tick += new EventHandler(dt_Tick);
            gE = new GameEngine(new ToDoDataContext(ToDoDataContext.DBConnectionString));
            progress();
            SearchList.ItemsSource = gE.getUsers();
            ActivePlayerList.ItemsSource = gE.getActivePlayers();
            // No selection at start, so the first tap on any game raises SelectionChanged.
            GameList.SelectedIndex = -1;

            // Set the data context of the listbox control to the sample data
            DataContext = this;
        }

        void dt_Tick(object sender, EventArgs e)
        {
            GameList.ItemsSource = gE.getGames();
            if (GameEngine.gamesLoaded)
            {
                RemoveProgressBar();
                dt.Interval = new TimeSpan(0, 0, 0, 0, 10000);
            }
        }

        private void ListBox_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Selects the game stored in the tapped list's Tag, which routes the choice through
            // GameList_SelectionChanged.
            GameList.SelectedItem = ((ListBox)sender).Tag;
        }

        private void GameList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                Game game = (Game)e.AddedItems[0];
                GameEngine.activeGame = game;
                // Clearing the selection at once lets the same game be tapped again after coming
                // back.
                GameList.SelectedIndex = -1;
                // An already answered game opens nothing, one being played opens the word page and
                // any other opens the guess page.
                if (game.hasAnswered == true)
                {
                }
                else if (game.curPlaying == true)
                {
                    NavigationService.Navigate(new Uri("/WordPage.xaml", UriKind.Relative));
                }
                else
                {
                    NavigationService.Navigate(new Uri("/GuessPage.xaml", UriKind.Relative));
                }
            }
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            phoneAppService.State["gE"] = gE;
            dt.Stop();
            base.OnNavigatedFrom(e);
            gE.ToDoDB.SubmitChanges();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // Rows are read unsorted in table order: row 0 is taken as the username and row 1 as
            // the player id.
            IQueryable<ToDoItem> tempToDoItemList = from ToDoItem todo in gE.ToDoDB.ToDoItems
                   select todo;
            ToDoItems = new ObservableCollection<ToDoItem>(tempToDoItemList);
            if (!gE.isLoggedIn())
            {
                // Fewer than two rows means no saved login; extra rows are ignored. Rows
                // ("player1", "42") log in player1 with id 42, and int.Parse throws
                // FormatException if row 1 is not a whole number.
                if (ToDoItems.Count > 1)
                {
                    gE.setUsername(ToDoItems[0].ItemName);
                    gE.SetPlayerId(int.Parse(ToDoItems[1].ItemName));
                    dt.Start();
                }
                else
                {
                    NavigationService.Navigate(new Uri("/LoginPage.xaml", UriKind.Relative));
                }
            }
            else
            {
                //REMOVE LOCAL ID FROM DB AND INSERT FROM EXTERNAL
                gE.ToDoDB.ToDoItems.DeleteAllOnSubmit(ToDoItems);
                // Deletes are submitted before the inserts, so the table ends with only the two
                // new rows.
                gE.ToDoDB.SubmitChanges();
                ToDoItem todo = new ToDoItem { ItemName = GameEngine.player };
                ToDoItems.Add(todo);
                ToDoItem todo2 = new ToDoItem { ItemName = GameEngine.playerId + "" };
                ToDoItems.Add(todo2);
                gE.ToDoDB.ToDoItems.InsertOnSubmit(todo);
                gE.ToDoDB.ToDoItems.InsertOnSubmit(todo2);
                gE.ToDoDB.SubmitChanges();
            }

            // Emptying the back stack makes this page the root, so Back from here leaves the app
            // instead of returning to login or a game page.
            while (NavigationService.CanGoBack)
                NavigationService.RemoveBackEntry();

            object obj;
            // A saved engine means a return from another page: the timer restarts, getGames runs
            // on the saved engine and the active game is cleared.
            if (phoneAppService.State.ContainsKey("gE") && phoneAppService.State.TryGetValue("gE", out obj))
            {
                dt.Start();
                ((GameEngine)obj).getGames();
                GameEngine.activeGame = null;
            }
            newGame = new Game();
            ActivePlayerList.ItemsSource = newGame.GetPlayers();
            GameList.ItemsSource = gE.getGames();
            base.OnNavigatedTo(e);
        }

        private void SearchList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Adds a tapped result only while fewer than four players are picked, so through this
            // list a new game holds at most four.
            if (e.AddedItems.Count > 0 && newGame.GetPlayers().Count() < 4)
            {
                GameClasses.Player player = (GameClasses.Player)e.AddedItems[0];
                newGame.AddPlayer(player);
                ActivePlayerList.ItemsSource = newGame.GetPlayers();
                gE.clearSearchList();
                Search.Text = "";
            }
        }

        private void ActivePlayer_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                RemoveActivePlayer((GameClasses.Player)e.AddedItems[0]);
                Search.Text = "";
            }
        }

        private void RemoveActivePlayer(GameClasses.Player player)
        {
            newGame.RemovePlayer(player);
            ActivePlayerList.ItemsSource = newGame.GetPlayers();
            gE.clearSearchList();
        }

        private void Search_GotFocus(object sender, RoutedEventArgs e)
        {
            gE.SearchUser(Search.Text);
        }
        /// <summary>
        /// Clears results and text together, so a search never carries over to the next focus.
        /// </summary>
        private void Search_LostFocus(object sender, RoutedEventArgs e)
        {
            gE.clearSearchList();
            Search.Text = "";
        }

        /// <summary>
        /// Searches again on each key event the box raises, so results follow the text as it is
        /// typed.
        /// </summary>
        private void SearchUser(object sender, System.Windows.Input.KeyEventArgs e)
        {
            gE.SearchUser(Search.Text);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            gE.SearchUser(Search.Text);
        }

        private void ActivePlayersButton_Click(object sender, RoutedEventArgs e)
        {
            GameClasses.Player player = (GameClasses.Player)(sender as Button).Tag;
            RemoveActivePlayer(player);
        }

        /// <summary>
        /// Hands the assembled game to the word page through the static activeGame.
        /// </summary>
        private void Play_SaveGame_Click(object sender, RoutedEventArgs e)
        {
            GameEngine.activeGame = newGame;
            NavigationService.Navigate(new Uri("/WordPage.xaml", UriKind.Relative));
        }

       


        /// <summary>
        /// Logs the engine out and deletes every saved login row, so the next arrival here cannot
        /// restore the old login from the database.
        /// </summary>
        private void Log_out(object sender, RoutedEventArgs e) {
            gE.LogOutUser();
            IQueryable<ToDoItem> tempToDoItemList = from ToDoItem todo in gE.ToDoDB.ToDoItems
                   select todo;
            ToDoItems = new ObservableCollection<ToDoItem>(tempToDoItemList);
            gE.ToDoDB.ToDoItems.DeleteAllOnSubmit(ToDoItems);
            gE.ToDoDB.SubmitChanges();

            if (!gE.isLoggedIn())
            {
                NavigationService.Navigate(new Uri("/LoginPage.xaml", UriKind.Relative));
            }
        }

        #region ProgressBar
        private void progress()
        {
            // Throws InvalidOperationException from the constructor if the PerformanceProgressBar
            // style is missing from app resources.
            Style StyleProgressBar = Application.Current.Resources["PerformanceProgressBar"] as Style;
            if (StyleProgressBar == null)
            {
                throw new InvalidOperationException("The style was not found.");
            }
            bar = new ProgressBar
            {
                IsIndeterminate = true,
                Style = StyleProgressBar
            };
            GameListPanel.Children.Add(bar);
        }

        private void RemoveProgressBar()
        {

            // The catch makes repeat calls harmless: dt_Tick calls this on every tick once games
            // are loaded, and after the first call bar is null.
            try
            {
                bar.IsIndeterminate = false;
                bar.Visibility = Visibility.Collapsed;
                GameListPanel.Children.Remove(bar);
                bar = null;
            }
            catch (Exception) { }
        }

        #endregion
    }
}

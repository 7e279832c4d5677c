/*
 * Replays a received drawing segment by segment so the player can guess its word. On arrival the
 * page takes the GameEngine from phone state, sets the active game's drawings to null and asks the
 * engine to load them; a 25 ms timer waits for drawings to become non-null, then hides the spinner
 * and draws one segment per tick. A typed exact match or the button reports to GuessDone and opens
 * the statistics page; leaving saves the engine back to state and stops the timer.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Windows.Navigation;
using System.Windows.Threading;

namespace Meme2
{
    public partial class GuessPage : PhoneApplicationPage
    {
        GameEngine gE;
        Game game;
        PhoneApplicationService phoneAppService = PhoneApplicationService.Current;
        Drawing currentDrawing;
        DispatcherTimer dt;
        ProgressBar bar;
        
        // Constructor
        public GuessPage()
        {
            InitializeComponent();
            AddProgressBar();
            dt = new DispatcherTimer();
            // At one segment per 25 ms tick, a drawing of 200 segments replays in about 5 seconds.
            dt.Interval = new TimeSpan(0, 0, 0, 0, 25);
            dt.Tick += new EventHandler(dt_Tick);
            dt.Start();
            currentDrawing = new Drawing();

        }

        void dt_Tick(object sender, EventArgs e)
        {
            // OnNavigatedTo nulls drawings before requesting them, so a non-null value means data
            // has arrived since.
            if (game.drawings != null)
            {
                // Runs on every tick after that; from the second call bar is null and the catch in
                // RemoveProgressBar absorbs the exception.
                RemoveProgressBar();
                GuessText.Text = "Guess the word (" + game.Language() + ")";
                PaintLine tempLine = GameEngine.activeGame.GetNextDrawLine();
                if (tempLine != null)
                {
                    DrawLine(tempLine);
                }
            }
        }

        private void DrawLine(PaintLine pLine)
        {
            Line tempLine = new Line { X1 = pLine.startPos.X, Y1 = pLine.startPos.Y, X2 = pLine.endPos.X, Y2 = pLine.endPos.Y };
            tempLine.Stroke = ColorIdToBrush(pLine.color);
            tempLine.StrokeThickness = pLine.size;
            DrawCanvas.Children.Add(tempLine);

            // A filled circle at each segment's start rounds the joins between segments. For size
            // 10 starting at (100, 50), it spans x 95 to 105 and y 45 to 55.
            Ellipse ellipse = new Ellipse();
            ellipse.SetValue(Canvas.LeftProperty, pLine.startPos.X - pLine.size / 2);
            ellipse.SetValue(Canvas.TopProperty, pLine.startPos.Y - pLine.size / 2);
            ellipse.Width = pLine.size;
            ellipse.Height = pLine.size;
            ellipse.IsHitTestVisible = false;
            ellipse.Stroke = ColorIdToBrush(pLine.color);
            ellipse.Fill = ColorIdToBrush(pLine.color);
            DrawCanvas.Children.Add(ellipse);
        }

        /// <summary>
        /// Ids 1 to 6 give red, green, yellow, blue, white and black; any other id also gives
        /// black. Each call makes a new brush.
        /// </summary>
        private SolidColorBrush ColorIdToBrush(int number)
        {
            if (number == 1)
            {
                return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Red);
            }
            else if (number == 2)
            {
                return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Green);
            }
            else if (number == 3)
            {
                return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Yellow);
            }
            else if (number == 4)
            {
                return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Blue);
            }
            else if (number == 5)
            {
                return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
            }
            else if (number == 6)
            {
                return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black);
            }
            else
            {
                return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black);
            }
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            object obj;
            if (phoneAppService.State.ContainsKey("gE") && phoneAppService.State.TryGetValue("gE", out obj))
            {
                gE = obj as GameEngine;
                game = GameEngine.activeGame;

                // Nulling drawings first keeps dt_Tick from drawing anything until they are filled
                // in again.
                game.drawings = null;
                gE.LoadDrawData();
                // Restarts the replay that OnNavigatedFrom stopped, e.g. on coming back from the
                // result page.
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

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Passes true to GuessDone, where a correct typed guess passes false; unlike that
            // path, the back stack is kept.
            gE.GuessDone(true);
            NavigationService.Navigate(new Uri("/Statistics.xaml", UriKind.Relative));
        }

        private void Guess_Key(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Checked on each key event with an exact, case-sensitive comparison, so only the word
            // as stored matches.
            if (Guess.Text == game.word)
            {
                gE.GuessDone(false);
                // Emptying the back stack keeps Back on the statistics page from returning to this
                // solved guess.
                while (NavigationService.CanGoBack)
                    NavigationService.RemoveBackEntry();
                NavigationService.Navigate(new Uri("/Statistics.xaml", UriKind.Relative));
            }
        }

        #region ProgressBar
        private void AddProgressBar()
        {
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
            LoadingPanel.Children.Add(bar);
        }

        private void RemoveProgressBar()
        {
            try
            {
                bar.IsIndeterminate = false;
                LoadingPanel.Visibility = Visibility.Collapsed;
                LoadingPanel.Children.Remove(bar);
                LoadingPanel.Children.Clear();
                bar = null;
            }
            catch (Exception) { }
        }

        #endregion
    }
}

/*
 * Lets the player draw the active game's word with a finger. Each touch point is joined to the
 * previous one by a line and a round dot. Both go on the canvas, and the segment is also recorded
 * in a Drawing with its numeric color code and size. The color rectangles and the slider change
 * only the brush and thickness of segments drawn after them. Done adds the drawing to the active
 * game, sends it through GameEngine.DrawDone and opens a fresh games page.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Microsoft.Phone.Controls;
using Meme2.GameClasses;
using Microsoft.Phone.Shell;
using DrawAndGuess.GameClasses;

namespace Meme2
{
    public partial class DrawPage : PhoneApplicationPage
    {
        System.Windows.Point currentPoint;
        /// <summary>
        /// The previous touch point. Each segment runs from here to the new point. It is reset on
        /// every touch-down, so a new stroke does not join the end of the last one.
        /// </summary>
        System.Windows.Point oldPoint;
        private GameEngine gE;
        private Game game;
        Drawing currentDrawing;
        private PhoneApplicationService phoneAppService = PhoneApplicationService.Current;

        public DrawPage()
        {
            InitializeComponent();
            this.DrawCanvas.MouseMove += new MouseEventHandler(DrawCanvas_MouseMove);
            this.DrawCanvas.MouseLeftButtonDown += new MouseButtonEventHandler(DrawCanvas_MouseLeftButtonDown);
            // One Drawing per page instance collects every stroke until Done is pressed. It also
            // holds the current brush, color code and size.
            currentDrawing = new Drawing();
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            if (phoneAppService.State.ContainsKey("gE"))
            {
                object obj;
                if (phoneAppService.State.TryGetValue("gE", out obj))
                {
                    gE = (GameEngine)obj;
                    // The game comes from the static GameEngine.activeGame, not from the engine
                    // object read out of the application state.
                    this.game = GameEngine.activeGame;
                    WordText.Text = "Draw: " + game.word;
                }
            }
            base.OnNavigatedTo(e);
        }

        private void DrawCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Setting oldPoint to the touch point first keeps the new segment from starting at the
            // end of the previous stroke.
            currentPoint = e.GetPosition(DrawCanvas);
            oldPoint = currentPoint;
            // The 2-pixel offset gives a plain tap a visible mark. A touch at (100,50) draws from
            // (102,52) to (100,50), and oldPoint then becomes (102,52).
            this.DrawLine(new System.Windows.Point(currentPoint.X + 2, currentPoint.Y + 2));
        }

        private void DrawCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            this.DrawLine(e.GetPosition(DrawCanvas));
        }

        /// <summary>
        /// The parameter shadows the currentPoint field, so only the position passed in is used
        /// here.
        /// </summary>
        private void DrawLine(System.Windows.Point currentPoint)
        {
            Line line = new Line()
            {
                X1 = currentPoint.X,
                Y1 = currentPoint.Y,
                X2 = oldPoint.X,
                Y2 = oldPoint.Y,
                Stroke = currentDrawing.brush,
                StrokeThickness = currentDrawing.size
            };
            DrawCanvas.Children.Add(line);

            Ellipse ellipse = new Ellipse();
            // Subtracting half the size centers the dot on the point, which rounds the joint
            // between this segment and the next one.
            ellipse.SetValue(Canvas.LeftProperty, currentPoint.X - currentDrawing.size / 2);
            ellipse.SetValue(Canvas.TopProperty, currentPoint.Y - currentDrawing.size / 2);
            ellipse.Width = currentDrawing.size;
            ellipse.Height = currentDrawing.size;
            ellipse.IsHitTestVisible = false;
            ellipse.Stroke = currentDrawing.brush;
            ellipse.Fill = currentDrawing.brush;
            DrawCanvas.Children.Add(ellipse);
            // The same segment is stored with its color code and size, so Game.DataToString can
            // later turn it into text for the server.
            currentDrawing.addLine(currentPoint, oldPoint, currentDrawing.color, currentDrawing.size);
            // The end of this segment becomes the start of the next one.
            oldPoint = currentPoint;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Disabling Done first stops a second tap from adding the same drawing twice.
            Done.IsEnabled = false;
            // The drawing must be in the game before DrawDone runs, because DrawDone sends
            // activeGame with its drawings.
            game.addDrawing(currentDrawing);
            gE.DrawDone();
            // Emptying the back stack stops Back on the games page from returning to this drawing.
            while (NavigationService.CanGoBack)
            {
                NavigationService.RemoveBackEntry();
            }
            NavigationService.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
        }

        private void Color_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Each rectangle name maps to a brush for the screen and a code from 1 to 6 for the
            // stored lines. A name outside this list leaves both unchanged.
            if (((Rectangle)sender).Name == "Red")
            {
                this.currentDrawing.brush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Red);
                currentDrawing.color = 1;
            }
            if (((Rectangle)sender).Name == "Green")
            {
                this.currentDrawing.brush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Green);
                currentDrawing.color = 2;
            }
            if (((Rectangle)sender).Name == "Yellow")
            {
                this.currentDrawing.brush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Yellow);
                currentDrawing.color = 3;
            }
            if (((Rectangle)sender).Name == "Blue")
            {
                this.currentDrawing.brush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Blue);
                currentDrawing.color = 4;
            }
            if (((Rectangle)sender).Name == "White")
            {
                this.currentDrawing.brush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
                currentDrawing.color = 5;
            }
            if (((Rectangle)sender).Name == "Black")
            {
                this.currentDrawing.brush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black);
                currentDrawing.color = 6;
            }
        }

        private void slider1_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            // The slider value is cast to int, which drops any fraction: 7.8 becomes 7. It is read
            // only when the manipulation ends.
            currentDrawing.size = (int)((Slider)sender).Value;
        }
    }
}

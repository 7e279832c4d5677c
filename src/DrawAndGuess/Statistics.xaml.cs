using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Meme2;
using DrawAndGuess.GameClasses;

namespace DrawAndGuess
{
    public partial class Statistics : PhoneApplicationPage
    {

        /// <summary>
        /// The page holds only its XAML content; no state is loaded here.
        /// </summary>
        public Statistics()
        {
            InitializeComponent();
        }
    }
}

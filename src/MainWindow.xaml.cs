/*
 * Startup window: it builds itself, picks the display for the timer windows, then hides itself and
 * opens the RoundsData window.
 */
using System.Windows;
using System.Windows.Controls;


namespace BridgeTimer
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {// starting point
            InitializeComponent();
            MyData.setData();
            MyData.secondaryScreen = MyData.CurrentScreen(this);

            this.Hide();
            RoundsData roundsData = new RoundsData();
            roundsData.Show();
        }
    }
}

/*
 * Window shown between rounds. It counts down the transition time once a second and shows the time
 * left as m:ss along with the round number. It then opens a CounterWindow for the next round,
 * either when the time runs out or when a button is pressed. Closing it any other way shuts down
 * the whole application.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace BridgeTimer
{
    /// <summary>
    /// Interaction logic for Transition.xaml
    /// </summary>
    public partial class Transition : Window
    {
        /// <summary>
        /// Its Counter1 text holds the remaining time; the window's transitionCounter element uses
        /// it as its DataContext.
        /// </summary>
        MyCounter runningTransition = new MyCounter();

        MyCounter nextRoundNumber = new MyCounter();


        public DispatcherTimer dispatcherTransitionTimer;

        /// <summary>
        /// Set only in StartGameCounter, so that Window_Closing can tell a hand-over to the next
        /// round from the user closing the window.
        /// </summary>
        bool normalClose = false;

        public Transition()
        {
            InitializeComponent();
            ApplyDisplayLanguage();

            float[] dpi = MyData.DPI.GetDpi();

            WindowStartupLocation = WindowStartupLocation.Manual;
            System.Drawing.Rectangle workingRectangle = MyData.secondaryScreen.WorkingArea;

            if (!MyData.screenSecond)
            {

                Top = workingRectangle.Top;
                Left = workingRectangle.Left;
                Width = SystemParameters.WorkArea.Width;
                    Height =  SystemParameters.WorkArea.Height;
            }
            // On a second screen the pixel bounds are divided by the DPI factor: at 144 DPI a
            // working area 1920 pixels wide becomes 1280 units wide.
            if (MyData.screenSecond)
            {

                Application.Current.MainWindow = this;
                Top = MyData.secondaryScreen.WorkingArea.Top;
                Left = MyData.secondaryScreen.WorkingArea.Left / (dpi[0] / 96);
                Width = MyData.secondaryScreen.WorkingArea.Width / (dpi[0] / 96);
                Height = MyData.secondaryScreen.WorkingArea.Height / (dpi[0] / 96);
            }

            transitionCounter.DataContext = runningTransition;
            nextRound.DataContext = nextRoundNumber;

            // One tick's worth (1/60 minute) is added because each tick subtracts it before the
            // time is shown, so a 1-minute transition first reads 1:00.
            MyData.transitionCounter = MyData.TransitionTime + 1.0 / 60.0;

            dispatcherTransitionTimer = new DispatcherTimer();
            dispatcherTransitionTimer.Tick += new EventHandler(dispatcherTransitionTimer_Tick);
            // A one-second interval matches the 1/60-minute step in the tick handler.
            dispatcherTransitionTimer.Interval = new TimeSpan(0, 0, 1);
            dispatcherTransitionTimer.Start();

        }
        private void ApplyDisplayLanguage()
        {
            if (MyData.englishDisplay)
            {
                Title = "Move to the next round";
                moveNextText.Text = "Please move to the next round";
                addMinuteText.Text = "Add one minute";
            }
            else
            {
                Title = "מעבר לסיבוב הבא";
                moveNextText.Text = "נא לעבור לסיבוב הבא";
                addMinuteText.Text = "הוסף דקה לסיבוב";
            }
        }

        public void TransitionTimer(double counter)
        {
            // The whole part is minutes and the fraction times 60 is seconds with two digits, so
            // 0.5 shows as 0:30.
            runningTransition.Counter1 = Math.Truncate(counter).ToString() + ":" +
            ((int)((counter - Math.Truncate(counter)) * 60)).ToString("D2");

            nextRoundNumber.Counter1 = MyData.currentRound.ToString();

        }

        private void dispatcherTransitionTimer_Tick(object sender, EventArgs e)
        {
            MyData.transitionCounter = MyData.transitionCounter - (1.0 / 60.0);//1/60= one second

            if (MyData.transitionCounter > 0)
            {
                TransitionTimer(MyData.transitionCounter);
            }

            else
            {
                // When the counter reaches zero or below, the next round starts with the full
                // round length.
                StartGameCounter(MyData.MinutesPerRound);
            }

        }

        public void StartGameCounter(double startCounter)
        {
            // Picks the screen again so that the new CounterWindow uses the current screen choice.
            MyData.secondaryScreen = MyData.CurrentScreen(this);
            normalClose = true;
            MyData.inTransit = false;

            // The timer is stopped first so that a tick arriving later cannot call
            // StartGameCounter a second time.
            dispatcherTransitionTimer.Stop();
            dispatcherTransitionTimer.IsEnabled = false;
            MyData.CounterSet = startCounter;
            CounterWindow gameCounter = new CounterWindow();
            gameCounter.Show();
            // normalClose is already true here, so Window_Closing lets the application keep
            // running.
            Close();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            StartGameCounter(MyData.MinutesPerRound);


        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {

            if (normalClose == false) Application.Current.Shutdown();
        }

        private void addMinute_Click(object sender, RoutedEventArgs e)
        {
            // currentRound is moved back by one, then a counter of 1 − 1/60 minutes, which is 59
            // seconds, is started.
            MyData.currentRound -= 1;
            StartGameCounter(1.0 - 1.0 / 60.0);
        }
    }
}

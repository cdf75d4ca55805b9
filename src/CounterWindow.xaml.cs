/*
 * Runs the full-screen countdown display for a bridge tournament round, showing minutes left, the
 * board estimated to be in play, the round number and a wall clock. All tournament state lives in
 * static MyData fields: CounterSet is the minutes left, plus currentRound, Rounds, the inTransit
 * warning flag and countdownRunning. Those fields outlive this window and are read again by the
 * next window it opens. One DispatcherTimer refreshes the wall clock every second. The other
 * subtracts TimerResolutionInSeconds/60 minutes from CounterSet on each tick and redraws through
 * RunCounter. Buttons and the +/- keys stop that timer, change MyData, redraw through RunCounter
 * and then call ResumeClockIfRunning. When a non-final round runs out, the window opens a
 * Transition window and closes itself with normalClose set, so that Window_Closing does not shut
 * the application down.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Controls;
using System.Drawing;
using System.Media;

namespace BridgeTimer
{
    public partial class CounterWindow : Window
    {
        /// <summary>
        /// Countdown timer whose interval is TimerResolutionInSeconds; every manual time or round
        /// change stops it first and restarts it only when the clock is not paused.
        /// </summary>
        public DispatcherTimer dispatcherTimer;
        /// <summary>
        /// Refreshes DayClock every second whether or not the countdown is paused; Window_Closing
        /// stops it.
        /// </summary>
        private DispatcherTimer dayClockTimer;
        /// <summary>
        /// Alert style sets only a white foreground, which is meant to sit on the red background
        /// used in the warning period.
        /// </summary>
        public Style textBlockAlert;
        /// <summary>
        /// Normal style: green, extra bold, size 16, margin 10, plus the window's own
        /// LayoutTransform.
        /// </summary>
        public Style textBlockNormal;
        /// <summary>
        /// Set as DataContext of the counter text; RunCounter and SetRunningClock write the shown
        /// time into its Counter1.
        /// </summary>
        MyCounter runningCounter = new MyCounter();
        /// <summary>
        /// Holds the "board/boards" text, e.g. "2/3", for the board element.
        /// </summary>
        MyCounter runningBoard = new MyCounter();
        /// <summary>
        /// Holds the "round/rounds" text for the rounds element.
        /// </summary>
        MyCounter runningRound = new MyCounter();
        /// <summary>
        /// Stays null when the SoundPlayer cannot be built; TimeOutSound then plays nothing.
        /// </summary>
        private SoundPlayer simpleSound;
        /// <summary>
        /// Set just before every Close this window performs itself; any other close, such as the
        /// title bar, makes Window_Closing end the whole application.
        /// </summary>
        bool normalClose = false;
        /// <summary>
        /// Kept as the inverse of MyData.countdownRunning; dispatcherTimer_Tick does nothing while
        /// it is true.
        /// </summary>
        bool clockPaused = true;

        public CounterWindow()
        {
            InitializeComponent();
            // Re-fits the clock-only round line beside the caption whenever the time area changes
            // size.
            timeLeftHost.SizeChanged += (s, e) => MatchClockRoundToCaption();
            ApplyDisplayLanguage();
            // Falls back to 96 DPI, a scale factor of 1, if reading the DPI throws.
            float[] dpi = new float[] { 96, 96 };
            try
            {
                dpi = MyData.DPI.GetDpi();
            } catch 
            {}

            this.WindowStartupLocation = WindowStartupLocation.Manual;
            try
            {
                // Keeps a screen chosen earlier, so later windows open on the same monitor; a
                // failure here leaves it null and the primary screen is used instead.
                if (MyData.secondaryScreen == null)
                    MyData.secondaryScreen = MyData.CurrentScreen(this);
            }
            catch { }

            Rectangle workingRectangle = MyData.secondaryScreen != null ? MyData.secondaryScreen.WorkingArea : System.Windows.Forms.Screen.PrimaryScreen.WorkingArea;
            try
            {
                 simpleSound = new SoundPlayer(MyData.soundFile);
            }
            catch
            {
                simpleSound = null;
            }

            // Single-screen mode places the window at the working area's origin but sizes it from
            // WPF's WorkArea, which is already in device-independent units.
            if (MyData.screenSecond == false)
            {
                this.Top = workingRectangle.Top;
                this.Left = workingRectangle.Left;
                this.Width = System.Windows.SystemParameters.WorkArea.Width; 
                this.Height = System.Windows.SystemParameters.WorkArea.Height;
            }
            // Second-screen mode converts the screen's pixel values to device-independent units;
            // at 144 DPI the factor is 1.5, so a 1920-pixel-wide area becomes 1280. Top is not
            // divided.
            if (MyData.screenSecond == true)
            {
                System.Windows.Application.Current.MainWindow = this;
                this.Top = MyData.secondaryScreen.WorkingArea.Top;
                this.Left = MyData.secondaryScreen.WorkingArea.Left / (dpi[0] / 96);
                this.Width = MyData.secondaryScreen.WorkingArea.Width / (dpi[0] / 96);
                this.Height = MyData.secondaryScreen.WorkingArea.Height / (dpi[0] / 96);
            }

            Thickness t = new Thickness(10);
            this.textBlockNormal = new Style(typeof(System.Windows.Controls.TextBlock));
            // Each assignment inside these Setter arguments also sets the window's own Foreground,
            // FontWeight, FontSize and Margin to the same values.
            textBlockNormal.Setters.Add(new Setter(Control.ForegroundProperty, Foreground = System.Windows.Media.Brushes.Green));
            textBlockNormal.Setters.Add(new Setter(Control.FontWeightProperty, FontWeight = FontWeights.ExtraBold));
            textBlockNormal.Setters.Add(new Setter(Control.FontSizeProperty, FontSize = 16));
            textBlockNormal.Setters.Add(new Setter(Control.MarginProperty, Margin = t));
            textBlockNormal.Setters.Add(new Setter(Control.LayoutTransformProperty, this.LayoutTransform));

            this.textBlockAlert = new Style(typeof(System.Windows.Controls.TextBlock));
            textBlockAlert.Setters.Add(new Setter(Control.ForegroundProperty, System.Windows.Media.Brushes.White));
            this.counter.Style = textBlockNormal;
            this.board.Style = textBlockNormal;
            this.rounds.Style = textBlockNormal;
            this.DayClock.Style = textBlockNormal;

            // Each text element gets its own MyCounter, so RunCounter can update the time, board
            // and round independently.
            this.counter.DataContext = runningCounter;         
            this.board.DataContext = runningBoard;
            this.rounds.DataContext = runningRound;
            // Draws the current MyData state before any timer starts, so the first frame is
            // already correct.
            RunCounter(MyData.currentRound, MyData.Rounds, MyData.BoardsPerRound, MyData.CounterSet, MyData.MinutesPerRound);
            // Restores the running or paused state, so a window reopened after a Transition
            // continues the way the previous one left off.
            clockPaused = !MyData.countdownRunning;

            dayClockTimer = new DispatcherTimer();
            dayClockTimer.Tick += new EventHandler(dayClockTimer_Tick);
            dayClockTimer.Interval = new TimeSpan(0, 0, 1);
            dayClockTimer.Start();

            dispatcherTimer = new DispatcherTimer();
            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            dispatcherTimer.Interval = new TimeSpan(0, 0, MyData.TimerResolutionInSeconds);
            // The countdown starts only when it was running; the play/pause button starts it
            // otherwise.
            if (!clockPaused)
                dispatcherTimer.Start();
            UpdatePlayPauseButton();

            KeyDown += new KeyEventHandler(CounterWindow_KeyDown);
        }

        /// <summary>
        /// The plus and minus keys do the same work as add1_Click and subtract1_Click.
        /// </summary>
        private void CounterWindow_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.OemPlus || e.Key == Key.Add)
            {
                // Adds a minute only if that does not go past the round length; with
                // MinutesPerRound 8 and 7.5 minutes left, 8.5 > 8, so the key is ignored.
                if ((MyData.CounterSet + 1) <= MyData.MinutesPerRound)
                {
                    dispatcherTimer.Stop();
                    MyData.CounterSet++;
                    // Moving back above WarningTime leaves the warning look: normal styles and a
                    // white background.
                    if (MyData.inTransit == true && MyData.CounterSet > MyData.WarningTime)
                    {
                        MyData.inTransit = false;
                        this.counter.Style = textBlockNormal;
                        this.board.Style = textBlockNormal;
                        this.rounds.Style = textBlockNormal;
                        this.DayClock.Style = textBlockNormal;
                        this.Background = System.Windows.Media.Brushes.White;
                    }
                    RunCounter(MyData.currentRound, MyData.Rounds, MyData.BoardsPerRound, MyData.CounterSet, MyData.MinutesPerRound);
                    ResumeClockIfRunning();
                }
            }

            if (e.Key == Key.Subtract || e.Key == Key.OemMinus)
            {
                // Takes a minute off only if time stays above zero. At 1.2 minutes left the result
                // is 0.2; at 0.8 minutes left the round ends instead.
                if (MyData.CounterSet - 1 > 0)
                {
                    dispatcherTimer.Stop();
                    MyData.CounterSet--;
                    if (MyData.inTransit == false && MyData.CounterSet <= MyData.WarningTime)
                    {
                        this.Background = System.Windows.Media.Brushes.Red;
                        this.counter.Style = textBlockAlert;
                        this.board.Style = textBlockAlert;
                        this.rounds.Style = textBlockAlert;
                        this.DayClock.Style = textBlockAlert;
                        MyData.inTransit = true;
                    }
                    RunCounter(MyData.currentRound, MyData.Rounds, MyData.BoardsPerRound, MyData.CounterSet, MyData.MinutesPerRound);
                    ResumeClockIfRunning();
                }
                else
                {
                    // With less than a minute and a bit left, minus ends the round the same way
                    // the countdown reaching zero does.
                    dispatcherTimer.Stop();
                    if (MyData.currentRound < MyData.Rounds)
                    {
                        normalClose = true;
                        MyData.currentRound++;
                        TimeOutSound();
                        // Records the current monitor so the Transition window opens on the same
                        // screen.
                        MyData.secondaryScreen = MyData.CurrentScreen(this);
                        Transition transition = new Transition();
                        transition.Show();
                        this.Close();
                    }
                    else
                    {
                        // On the last round the clock is stopped and shown at zero instead of
                        // moving on.
                        FinishTournament();
                        TimeOutSound();
                        MyData.CounterSet = 0;
                        RunCounter(MyData.Rounds, MyData.Rounds, MyData.BoardsPerRound, 0, MyData.MinutesPerRound);
                    }
                }
            }
        }

        /// <summary>
        /// Shows or hides each board and round label together with its value and their host
        /// elements. When both are hidden, column 0 collapses to zero width so the clock takes the
        /// full row; otherwise column 0 gets 0.4 star.
        /// </summary>
        private void ApplyBoardRoundVisibility()
        {
            Visibility boardVis = MyData.showBoardParam ? Visibility.Visible : Visibility.Collapsed;
            Visibility roundVis = MyData.showRoundParam ? Visibility.Visible : Visibility.Collapsed;
            boardLabel.Visibility = boardVis;
            board.Visibility = boardVis;
            boardLabelHost.Visibility = boardVis;
            boardHost.Visibility = boardVis;
            roundLabel.Visibility = roundVis;
            rounds.Visibility = roundVis;
            roundLabelHost.Visibility = roundVis;
            roundsHost.Visibility = roundVis;
            if (!MyData.showBoardParam && !MyData.showRoundParam)
                counterLayout.ColumnDefinitions[0].Width = new GridLength(0);
            else
                counterLayout.ColumnDefinitions[0].Width = new GridLength(0.4, GridUnitType.Star);
        }

        /// <summary>Current-round countdown uses only time left this round (no account of board guidance).</summary>
        private void SetRunningClock(double counterSet, bool countWholeMinutesUp)
        {
            // Refreshing the wall clock on every redraw keeps it in step with manual changes
            // between day-clock ticks.
            DayClock.Text = DateTime.Now.ToString("h:mm tt");
            if (!MyData.showBoardParam && !MyData.showRoundParam)
            {
                // Clock-only mode always shows m:ss. For example, 2.5 minutes gives 150 s, shown
                // as "2:30". The +0.001 makes a float shortfall such as 299.9999 s count as 300,
                // and negative values show as "0:00".
                int rem = (int)Math.Floor(counterSet * 60 + 0.001);
                if (rem < 0)
                    rem = 0;
                runningCounter.Counter1 = (rem / 60).ToString() + ":" + (rem % 60).ToString("D2");
                counter.Margin = new Thickness(0, 0, 0, 0);
                return;
            }
            // With boards or rounds shown, the warning period switches to m:ss and a 150 margin;
            // 1.75 minutes shows as "1:45".
            if (counterSet <= MyData.WarningTime)
            {
                runningCounter.Counter1 = Math.Truncate(counterSet).ToString() + ":" + ((int)((counterSet - Math.Truncate(counterSet)) * 60)).ToString("D2");
                counter.Margin = new Thickness(150, 150, 150, 150);
            }
            else if (countWholeMinutesUp)
            {
                // Rounds up to the next whole minute, so 7.3 minutes shows "8"; exactly 7.0 also
                // shows "8".
                runningCounter.Counter1 = (Math.Truncate(counterSet) + 1).ToString();
                counter.Margin = new Thickness(0, 0, 0, 0);
            }
            else
            {
                // Used for a full round (8 shows "8") and for zero or less, where Truncate gives
                // "0".
                runningCounter.Counter1 = Math.Truncate(counterSet).ToString();
                counter.Margin = new Thickness(0, 0, 0, 0);
            }
        }

        /*Function Description: This function runs the counter clock, shows time left, playing board and current round.
        * Input: Current round, number of boards to play, total board number, time left, round duration.
        * Output: None.
        */
        public void RunCounter(int roundNumber, int totalRoundsData, int numberOfBoards, double counterSet, int totalRoundTime)
        {
            // Visibility is re-applied on every redraw, so the layout always follows the current
            // MyData options.
            ApplyBoardRoundVisibility();
            // Full-round branch: the integer part equals the round length. The board formula gives
            // (0/8 × boards) + 1 = 1 here, and the minutes are shown without rounding up.
            if ((int)counterSet == totalRoundTime)
            {
                SetRunningClock(counterSet, false);
                // Estimates the board in play from elapsed time: Truncate(elapsed/round × boards)
                // + 1, capped at BoardsPerRound. All callers pass MyData.BoardsPerRound as
                // numberOfBoards.
                if (Math.Truncate(((totalRoundTime - counterSet) / totalRoundTime * numberOfBoards) + 1) > MyData.BoardsPerRound)
                {
                    runningBoard.Counter1 = MyData.BoardsPerRound.ToString() + "/" + numberOfBoards.ToString();
                }
                else
                {
                    runningBoard.Counter1 = Math.Truncate(((totalRoundTime - counterSet) / totalRoundTime * numberOfBoards) + 1).ToString() + "/" + numberOfBoards.ToString();
                }
                runningRound.Counter1 = roundNumber.ToString() + "/" + totalRoundsData.ToString();
            }
            else if (counterSet > 0)
            {
                // Mid-round the minutes are rounded up. In an 8-minute, 3-board round with 5
                // minutes left, (3/8 × 3) + 1 = 2.125, which truncates to board "2/3".
                SetRunningClock(counterSet, true);
                if (Math.Truncate(((totalRoundTime - counterSet) / totalRoundTime * numberOfBoards) + 1) > MyData.BoardsPerRound)
                {
                    runningBoard.Counter1 = MyData.BoardsPerRound.ToString() + "/" + numberOfBoards.ToString();
                }
                else
                {
                    runningBoard.Counter1 = Math.Truncate(((totalRoundTime - counterSet) / totalRoundTime * numberOfBoards) + 1).ToString() + "/" + numberOfBoards.ToString();
                }
                runningRound.Counter1 = roundNumber.ToString() + "/" + totalRoundsData.ToString();

                // Enters the warning look the first time the remaining time reaches WarningTime
                // during normal ticking; inTransit keeps this from repeating on every tick.
                if (MyData.inTransit == false && counterSet <= MyData.WarningTime)
                {
                    this.Background = System.Windows.Media.Brushes.Red;
                    this.counter.Style = textBlockAlert;
                    this.board.Style = textBlockAlert;
                    this.rounds.Style = textBlockAlert;
                    this.DayClock.Style = textBlockAlert;
                    MyData.inTransit = true;
                }                
            }
            else
            {
                // Time is up: every board is shown as played.
                SetRunningClock(counterSet, false);
                runningBoard.Counter1 = numberOfBoards.ToString() + "/" + numberOfBoards.ToString();
                // On a non-final round this moves on by one round and refills MyData.CounterSet
                // with a full round, writing the new round back to MyData.currentRound.
                // Final-round callers pass Rounds, so nothing advances.
                if (roundNumber < MyData.Rounds)
                {
                    roundNumber++;
                    MyData.CounterSet = MyData.MinutesPerRound;
                }
                runningRound.Counter1 = roundNumber.ToString() + "/" + totalRoundsData.ToString();
                MyData.currentRound = roundNumber;
            }
            // The clock-only round line is refreshed on every redraw, including its colour for the
            // warning state.
            UpdateClockOnlyRound(roundNumber);
        }

        /// <summary>Slim top bar when only the clock is shown: round label; centered as a whole.</summary>
        private void UpdateClockOnlyRound(int roundNumber)
        {
            // The round bar appears only in clock-only mode and only when showClockRoundParam is
            // on.
            bool clockOnly = !MyData.showBoardParam && !MyData.showRoundParam;
            bool showRoundBar = clockOnly && MyData.showClockRoundParam;
            clockOnlyRoundHost.Visibility = showRoundBar ? Visibility.Visible : Visibility.Collapsed;
            if (clockOnly)
            {
                // In clock-only mode the time area spans both columns; otherwise it sits in column
                // 1 next to the board and round column.
                Grid.SetColumn(timeLeftHost, 0);
                Grid.SetColumnSpan(timeLeftHost, 2);
            }
            else
            {
                Grid.SetColumn(timeLeftHost, 1);
                Grid.SetColumnSpan(timeLeftHost, 1);
            }
            if (showRoundBar)
            {
                if (MyData.englishDisplay)
                {
                    clockOnlyRoundLine.FlowDirection = FlowDirection.LeftToRight;
                    clockOnlyRoundPrefix.Text = "Round: ";
                }
                else
                {
                    clockOnlyRoundLine.FlowDirection = FlowDirection.RightToLeft;
                    clockOnlyRoundPrefix.Text = "סיבוב: ";
                }
                clockOnlyRoundValue.Text = roundNumber.ToString();
                // White on the red warning background, green otherwise, matching the two TextBlock
                // styles.
                clockOnlyRoundValue.Foreground = MyData.inTransit ? System.Windows.Media.Brushes.White : System.Windows.Media.Brushes.Green;
                // Deferred to Loaded priority so layout has taken in the new text and visibility
                // before MatchClockRoundToCaption measures.
                Dispatcher.BeginInvoke(new Action(MatchClockRoundToCaption), System.Windows.Threading.DispatcherPriority.Loaded);
            }
        }

        /// <summary>Same size/scale for main time and round line: host height = fit in cell height; one viewbox = same height.
        /// Optional gap: only left margin on the main caption (RTL↔ round line), capped at a share of the host width.</summary>
        private void MatchClockRoundToCaption()
        {
            // With the round line hidden, the caption keeps no left margin.
            if (clockOnlyRoundHost.Visibility != Visibility.Visible)
            {
                timeLeftViewbox.Margin = new Thickness(0);
                return;
            }
            // Before the first layout pass the host has no size, so nothing can be fitted yet.
            if (timeLeftHost.ActualWidth <= 0 || timeLeftHost.ActualHeight <= 0)
                return;

            // Measuring with unlimited space gives each element's natural size, which is then
            // scaled.
            timeLeftLabel.Measure(new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity));
            clockOnlyRoundLine.Measure(new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity));
            double ws = timeLeftLabel.DesiredSize.Width;
            double hs = timeLeftLabel.DesiredSize.Height;
            double wr = clockOnlyRoundLine.DesiredSize.Width;
            double hr = clockOnlyRoundLine.DesiredSize.Height;
            if (ws <= 0 || hs <= 0 || wr <= 0 || hr <= 0)
                return;

            // Uses the uniform scale at which the caption fits the host. Host 1000×200 with
            // caption 400×50 gives min(2.5, 4) = 2.5, so H = 125.
            double scale = Math.Min(timeLeftHost.ActualWidth / ws, timeLeftHost.ActualHeight / hs);
            double H = hs * scale;
            // Giving the round host the caption's scaled height makes both lines render at the
            // same height.
            clockOnlyRoundHost.Height = H;
            // Width of the round line at height H; a 100×50 line scaled to 125 high becomes 250
            // wide.
            double wrPx = wr * (H / hr);
            const double GAP_PERCENTAGE = 0.45;
            // Gap between the two lines is 45% of H, about 56 in the example.
            double gap = H * GAP_PERCENTAGE;
            // Left offset = round host's own left margin + scaled round width + gap; in the
            // example 0 + 250 + 56.25 = 306.25.
            double gapLeft = clockOnlyRoundHost.Margin.Left + wrPx + gap;
            // Capped at 42% of the host width (420 in the example), so the caption always keeps
            // room.
            double maxGapKeepRoomForCaption = timeLeftHost.ActualWidth * 0.42;
            if (gapLeft > maxGapKeepRoomForCaption)
                gapLeft = maxGapKeepRoomForCaption;
            timeLeftViewbox.Margin = new Thickness(gapLeft, 0, 0, 0);
        }

        /*Function Description: Day clock refresh (updates once per second).
        * Input: None
        * Output: None
        */
        void dayClockTimer_Tick(object sender, EventArgs e)
        {
            DayClock.Text = DateTime.Now.ToString("h:mm tt");
        }

        void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            // Guards against a tick arriving after a pause.
            if (clockPaused)
                return;
            // 60.0 keeps the division in floating point; a 5-second resolution takes about 0.0833
            // minutes off per tick.
            MyData.CounterSet -= MyData.TimerResolutionInSeconds / 60.0;
            // Time ran out before the last round: advance the round, sound the alarm, hand over to
            // the Transition window and close without shutting the application down.
            if (MyData.CounterSet <= 0 && MyData.currentRound < MyData.Rounds)
            {
                normalClose = true;
                dispatcherTimer.Stop();
                MyData.currentRound++;
                MyData.secondaryScreen = MyData.CurrentScreen(this);
                TimeOutSound();
                Transition transition = new Transition();
                transition.Show();
                this.Close();
            }
            else if (MyData.CounterSet <= 0 && MyData.currentRound == MyData.Rounds)
            {
                FinishTournament();
                TimeOutSound();
                RunCounter(MyData.Rounds, MyData.Rounds, MyData.BoardsPerRound, 0, MyData.MinutesPerRound);
            }
            else
            {
                // Normal tick: redraw with the reduced time, which may switch on the warning look.
                RunCounter(MyData.currentRound, MyData.Rounds, MyData.BoardsPerRound, MyData.CounterSet, MyData.MinutesPerRound);
            }
        }

        private void setParameters_Click(object sender, RoutedEventArgs e)
        {
            // Saves the current monitor, marks the countdown stopped so a later window starts
            // paused, then opens the setup window and closes this one.
            MyData.secondaryScreen = MyData.CurrentScreen(this);
            normalClose = true;
            MyData.countdownRunning = false;
            dispatcherTimer.Stop();
            RoundsData roundsData = new RoundsData();
            roundsData.Show();
            this.Close();
        }

        private void nextRound_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing on the last round. Otherwise it loads the next round with full time,
            // clears the warning look, redraws, and resumes only if the clock was running.
            if (MyData.currentRound < MyData.Rounds)
            {
                dispatcherTimer.Stop();
                MyData.currentRound++;
                MyData.CounterSet = MyData.MinutesPerRound;
                MyData.inTransit = false;
                counter.Style = textBlockNormal;
                board.Style = textBlockNormal;
                rounds.Style = textBlockNormal;
                DayClock.Style = textBlockNormal;
                this.Background = System.Windows.Media.Brushes.White;
                RunCounter(MyData.currentRound, MyData.Rounds, MyData.BoardsPerRound, MyData.CounterSet, MyData.MinutesPerRound);
                ResumeClockIfRunning();
            }
        }

        private void lastRound_Click(object sender, RoutedEventArgs e)
        {
            // Goes back one round, never below round 1, with full time and the warning look
            // cleared.
            if (MyData.currentRound > 1)
            {
                dispatcherTimer.Stop();
                MyData.currentRound--;
                MyData.CounterSet = MyData.MinutesPerRound;
                MyData.inTransit = false;
                counter.Style = textBlockNormal;
                board.Style = textBlockNormal;
                rounds.Style = textBlockNormal;
                DayClock.Style = textBlockNormal;
                this.Background = System.Windows.Media.Brushes.White;
                RunCounter(MyData.currentRound, MyData.Rounds, MyData.BoardsPerRound, MyData.CounterSet, MyData.MinutesPerRound);
                ResumeClockIfRunning();
            }
        }

        /// <summary>
        /// Resets to round 1 with full time and always starts the countdown, whatever the previous
        /// pause state was.
        /// </summary>
        private void restart_Click(object sender, RoutedEventArgs e)
        {
            dispatcherTimer.Stop();
            MyData.currentRound = 1;
            MyData.CounterSet = MyData.MinutesPerRound;
            MyData.inTransit = false;
            counter.Style = textBlockNormal;
            board.Style = textBlockNormal;
            rounds.Style = textBlockNormal;
            DayClock.Style = textBlockNormal;
            this.Background = System.Windows.Media.Brushes.White;
            clockPaused = false;
            MyData.countdownRunning = true;
            RunCounter(MyData.currentRound, MyData.Rounds, MyData.BoardsPerRound, MyData.CounterSet, MyData.MinutesPerRound);
            dispatcherTimer.Start();
            UpdatePlayPauseButton();
        }

        private void add1_Click(object sender, RoutedEventArgs e)
        {
            // Same rules as the plus key: never more than the round length, and leaving the
            // warning period restores the normal look.
            if ((MyData.CounterSet + 1) <= MyData.MinutesPerRound)
            {
                dispatcherTimer.Stop();
                MyData.CounterSet++;
                if (MyData.inTransit == true && MyData.CounterSet > MyData.WarningTime)
                {
                    MyData.inTransit = false;
                    this.counter.Style = textBlockNormal;
                    this.board.Style = textBlockNormal;
                    this.rounds.Style = textBlockNormal;
                    this.DayClock.Style = textBlockNormal;
                    this.Background = System.Windows.Media.Brushes.White;
                }
                RunCounter(MyData.currentRound, MyData.Rounds, MyData.BoardsPerRound, MyData.CounterSet, MyData.MinutesPerRound);
                ResumeClockIfRunning();
            }
        }

        private void subtract1_Click(object sender, RoutedEventArgs e)
        {
            // Same rules as the minus key: when under a minute and a bit remains, the round ends,
            // or on the last round the tournament finishes.
            if (MyData.CounterSet - 1 > 0)
            {
                dispatcherTimer.Stop();
                MyData.CounterSet--;
                if (MyData.inTransit == false && MyData.CounterSet <= MyData.WarningTime)
                {
                    this.Background = System.Windows.Media.Brushes.Red;
                    this.counter.Style = textBlockAlert;
                    this.board.Style = textBlockAlert;
                    this.rounds.Style = textBlockAlert;
                    this.DayClock.Style = textBlockAlert;
                    MyData.inTransit = true;
                }
                RunCounter(MyData.currentRound, MyData.Rounds, MyData.BoardsPerRound, MyData.CounterSet, MyData.MinutesPerRound);
                ResumeClockIfRunning();
            }
            else
            {
                dispatcherTimer.Stop();
                if (MyData.currentRound < MyData.Rounds)
                {
                    normalClose = true;
                    MyData.currentRound++;
                    TimeOutSound();
                    MyData.secondaryScreen = MyData.CurrentScreen(this);
                    Transition transition = new Transition();
                    transition.Show();
                    this.Close();
                }
                else
                {
                    FinishTournament();
                    TimeOutSound();
                    MyData.CounterSet = 0;
                    RunCounter(MyData.Rounds, MyData.Rounds, MyData.BoardsPerRound, 0, MyData.MinutesPerRound);
                }
            }
        }

        private void pause_Click(object sender, RoutedEventArgs e)
        {
            // Ends the whole application rather than pausing.
            System.Windows.Application.Current.Shutdown();
        }

        private void playPause_Click(object sender, RoutedEventArgs e)
        {
            if (clockPaused)
            {
                // Will not start once the last round has reached zero, so a finished tournament
                // stays stopped.
                if (MyData.CounterSet <= 0 && MyData.currentRound >= MyData.Rounds)
                    return;
                clockPaused = false;
                // Stored in MyData as well, so the next CounterWindow opens in the same running or
                // paused state.
                MyData.countdownRunning = true;
                dispatcherTimer.Start();
            }
            else
            {
                clockPaused = true;
                MyData.countdownRunning = false;
                dispatcherTimer.Stop();
            }
            UpdatePlayPauseButton();
        }

        /// <summary>
        /// Pairs with the Stop at the start of each manual change, so a paused clock stays paused
        /// after the change.
        /// </summary>
        private void ResumeClockIfRunning()
        {
            if (!clockPaused)
                dispatcherTimer.Start();
        }

        /// <summary>Green + arrow while paused (tap to start/continue); red + pause bars while the clock is running.</summary>
        private void UpdatePlayPauseButton()
        {
            // Fresh brushes are built on each call. The paused state shows a green face with the
            // play icon; the running state shows a red face with the pause icon.
            if (clockPaused)
            {
                playPauseFace.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(11, 107, 22));
                playPauseFace.BorderBrush = new SolidColorBrush(System.Windows.Media.Color.FromRgb(6, 61, 12));
                playIcon.Fill = new SolidColorBrush(System.Windows.Media.Color.FromRgb(198, 255, 74));
                playIcon.Visibility = Visibility.Visible;
                pauseIcon.Visibility = Visibility.Collapsed;
            }
            else
            {
                playPauseFace.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(142, 0, 0));
                playPauseFace.BorderBrush = new SolidColorBrush(System.Windows.Media.Color.FromRgb(92, 0, 0));
                pauseIcon.Fill = new SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 77, 77));
                playIcon.Visibility = Visibility.Collapsed;
                pauseIcon.Visibility = Visibility.Visible;
            }
        }

        /// <summary>Display texts in English or Hebrew.</summary>
        private void ApplyDisplayLanguage()
        {
            // English texts use a left-to-right round line. The other branch uses Hebrew texts
            // with a right-to-left round line, which UpdateClockOnlyRound also sets again on each
            // redraw.
            if (MyData.englishDisplay)
            {
                this.Title = "Bridge tournament clock";
                this.timeLeftLabel.Text = "Time left this round";
                this.boardLabel.Text = " Board ";
                this.roundLabel.Text = "Round";
                clockOnlyRoundLine.FlowDirection = System.Windows.FlowDirection.LeftToRight;
                clockOnlyRoundPrefix.Text = "Round: ";
                this.setParametersText.Text = "Change setup";
                this.nextRoundText.Text = "Next round";
                this.lastRoundText.Text = "Previous round";
                this.restartText.Text = "Start again";
                this.changeTimeText.Text = "Change time";
                this.exitText.Text = "Exit";
            }
            else
            {
                this.Title = "שעון תחרות ברידג'";
                this.timeLeftLabel.Text = "זמן נותר לסיבוב הנוכחי";
                this.boardLabel.Text = " לוח ";
                this.roundLabel.Text = "סיבוב";
                clockOnlyRoundLine.FlowDirection = System.Windows.FlowDirection.RightToLeft;
                clockOnlyRoundPrefix.Text = "סיבוב: ";
                this.setParametersText.Text = "שנה פרמטרים";
                this.nextRoundText.Text = "הסיבוב הבא";
                this.lastRoundText.Text = "סיבוב קודם";
                this.restartText.Text = "התחל מחדש";
                this.changeTimeText.Text = "שנה זמן";
                this.exitText.Text = "צא מהתוכנית";
            }
        }

        private void FinishTournament()
        {
            // Clears the running flag in both places, so playPause_Click and later windows treat
            // the clock as stopped, and turns the button back to its play look.
            MyData.countdownRunning = false;
            clockPaused = true;
            dispatcherTimer.Stop();
            dispatcherTimer.IsEnabled = false;
            UpdatePlayPauseButton();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The day-clock timer is stopped on every close, so it no longer updates this window.
            if (dayClockTimer != null)
                dayClockTimer.Stop();
            // Any close not started by this window's own navigation ends the whole application.
            if (!normalClose)
            {
                System.Windows.Application.Current.Shutdown();
            }
        }

        private void TimeOutSound()
        {
            // Plays only when the sound option is on. Playback errors, such as a missing or
            // invalid file, are swallowed so the round change still goes ahead.
            if (MyData.timeOutSound)
            {
                try
                {
                    simpleSound?.Play();
                }
                catch { }
            }
        }
    }
}

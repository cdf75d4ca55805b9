/*
 * Holds the timer's shared settings and run state as static fields, which other windows read and
 * overwrite directly. It also reads the desktop DPI and picks the display that the timer windows
 * appear on. CurrentScreen records its choice in secondaryScreen, screenSecond and the screen
 * size, so later code must call it before reading those fields.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Forms = System.Windows.Forms;

namespace BridgeTimer
{
    public static class MyData
    {
        // set initial data, can be overwtritten by RoundsData
        public static int MinutesPerRound = 21;
        /// <summary>
        /// Length of the pause between rounds in minutes; fractions are allowed because the
        /// countdown subtracts 1/60 per second.
        /// </summary>
        public static double TransitionTime = 1;
        public static int TimerResolutionInSeconds = 1;
        public static int WarningTime = 3;
        public static int BoardsPerRound = 3;
        public static int Rounds = 8;
        public static int currentRound = 1;
        public static string filePath = Directory.GetCurrentDirectory();
        public static bool inTransit = false;
        public static bool countdownRunning = false;
        /// <summary>
        /// Round length in minutes; Transition.StartGameCounter stores it here just before it opens
        /// a CounterWindow.
        /// </summary>
        public static double CounterSet;
        /// <summary>
        /// Minutes left in the current transition; it drops by 1/60 on each one-second tick.
        /// </summary>
        public static double transitionCounter;
        public static bool timeOutSound = true;
        public static bool showBoardParam = true;
        public static bool showRoundParam = true;
        public static bool showClockRoundParam = true;
        public static bool englishDisplay = false;
        public static string soundFile = "Whistle3.wav";
        public static string TournamentLastUsed = "ברירת מחדל";
        /// <summary>
        /// The display picked by CurrentScreen; when no non-primary screen is found, it is set to
        /// the primary screen.
        /// </summary>
        public static Forms.Screen secondaryScreen;
        /// <summary>
        /// Set to true only when CurrentScreen picks a non-primary screen; screenWidth and
        /// screenHeight are filled in on that path only.
        /// </summary>
        public static bool screenSecond = false;
        public static int screenWidth;
        public static int screenHeight;
        public static string chosenScreenDeviceName;

        public class DPI //Check DPI settings
        {
            /// <summary>
            /// Returns the desktop's horizontal and vertical DPI as a two-element array. Transition
            /// divides pixel sizes by dpi/96 to turn them into WPF units, so 144 DPI gives a factor
            /// of 1.5.
            /// </summary>
            public static float[] GetDpi()
            {
                using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
                {
                    return new float[] { graphics.DpiX, graphics.DpiY };
                }
            }
        }

        public static void setData()
        {
            

        }

        // Extension method to get the current screen for a WPF window
        public static Forms.Screen CurrentScreen(this Window window)
        {
            var screens = Forms.Screen.AllScreens;

            // If more than two monitors exist and a preference is saved, use it
            if (screens.Length > 2 && !string.IsNullOrEmpty(MyData.chosenScreenDeviceName))
            {
                // Matches on DeviceName; if no screen has the saved name, the result is null and
                // the default choice below runs.
                var chosenScreen = screens.FirstOrDefault(s => s.DeviceName == MyData.chosenScreenDeviceName);
                if (chosenScreen != null)
                {
                    MyData.secondaryScreen = chosenScreen;
                    // A saved choice can be the primary screen, and then the code treats it as
                    // having no second monitor.
                    if (MyData.secondaryScreen.Primary)//no second monitor
                    {
                        MyData.screenSecond = false;
                    }
                    else
                    {
                        MyData.screenSecond = true;
                        MyData.screenHeight = MyData.secondaryScreen.Bounds.Height;
                        MyData.screenWidth = MyData.secondaryScreen.Bounds.Width;
                    }
                    return MyData.secondaryScreen;
                }
                // If the chosen screen is not found, fall back to default behavior
            }

            // Default behavior: choose the first non-primary screen, if any
            MyData.secondaryScreen = screens.Where(s => !s.Primary).FirstOrDefault();
            if(MyData.secondaryScreen == null)
            {
                // The primary screen is used as the fallback, so callers always get a non-null
                // screen.
                MyData.secondaryScreen = Forms.Screen.PrimaryScreen;//no second monitor
                
            }
            else
            {
                MyData.screenSecond = true;
                MyData.screenHeight = MyData.secondaryScreen.Bounds.Height;
                MyData.screenWidth = MyData.secondaryScreen.Bounds.Width;
            }
            return MyData.secondaryScreen;

        }


    }
}

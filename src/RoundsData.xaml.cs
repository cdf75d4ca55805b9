/*
 * Provides the setup window for a tournament timer: it keeps a list of named parameter sets in
 * ParameterData.xml beside the executable, fills the form from the set whose name matches the last
 * used tournament, and starts the counter window. The constructor creates the file from embedded
 * defaults when it is missing, loads every set into StoredParameters, drops the legacy entry and
 * duplicate names, and rewrites the file if anything was removed. Edits and selections flow into
 * the shared MyData fields and, for display options, into the selected set. On start, the form
 * values are merged into the list by name, the whole file is rewritten, and a display may be
 * picked before the counter window opens.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

using System.Text.RegularExpressions;
using System.Xml;

namespace BridgeTimer
{
    /// <summary>
    /// setting parameters for the Tournament timer
    /// </summary>

    public partial class RoundsData : Window
    {   
        /// <summary>
        /// Parameter sets in file order; entries are matched by TournamentStored, and after
        /// RemoveDuplicateParameterSets each name appears at most once.
        /// </summary>
        public List<SetupMembers> StoredParameters = new List<SetupMembers>();
        public XmlTextWriter writer;
        public XmlReader reader;
        public SetupMembers tempParameters;
        public SetupMembers tempParametersSet;
        /// <summary>
        /// Index into StoredParameters of the set shown in the form, or -1 when the tournament name
        /// matches no stored set.
        /// </summary>
        public int parameterSetIndex = -1;
        /// <summary>
        /// Set to true only just before this window closes itself to open the counter; any other
        /// close shuts the whole application down in Window_Closing.
        /// </summary>
        bool normalClose = false;
        /// <summary>
        /// True while setRoundDataWindowParameters fills the controls, so the change handlers do
        /// not write those values back into MyData or the selected set.
        /// </summary>
        bool applyingSavedParameters = false;
        /// <summary>
        /// True while the combo box is bound in the constructor, so binding and setting its first
        /// index do not re-run the selection handler.
        /// </summary>
        bool suppressTournamentSelection = false;
        /// <summary>
        /// Name of the legacy single entry that RemoveDuplicateParameterSets drops once any other
        /// set exists.
        /// </summary>
        const string LegacySingleEntryName = "ברירת מחדל";
        /// <summary>
        /// Written as ParameterData.xml when none exists; its Last_used_tournament_type equals the
        /// Tournament_type of the second set, so a first run opens with that set selected rather
        /// than index -1.
        /// </summary>
        const string DefaultParameterXml = @"<?xml version=""1.0"" encoding=""utf-8"" standalone=""yes""?>
<Bridge_Tournament_Timer_Parameters>
   <Last_used_tournament_type>12 סיבובים, 2 לוחות לסיבוב</Last_used_tournament_type>
   <Parameter_Set>
      <Tournament_type>8 סיבובים, 3 לוחות לסיבוב</Tournament_type>
      <Minuets_per_round>21</Minuets_per_round>
      <Transition_time>1</Transition_time>
      <Warning_time>3</Warning_time>
      <Boards_per_round>3</Boards_per_round>
      <Number_of_rounds>8</Number_of_rounds>
      <Sound>False</Sound>
      <ShowBoardParam>True</ShowBoardParam>
      <ShowRoundParam>True</ShowRoundParam>
      <ShowClockRoundParam>True</ShowClockRoundParam>
      <EnglishDisplay>False</EnglishDisplay>
   </Parameter_Set>
   <Parameter_Set>
      <Tournament_type>12 סיבובים, 2 לוחות לסיבוב</Tournament_type>
      <Minuets_per_round>14</Minuets_per_round>
      <Transition_time>1</Transition_time>
      <Warning_time>3</Warning_time>
      <Boards_per_round>2</Boards_per_round>
      <Number_of_rounds>12</Number_of_rounds>
      <Sound>False</Sound>
      <ShowBoardParam>True</ShowBoardParam>
      <ShowRoundParam>True</ShowRoundParam>
      <ShowClockRoundParam>True</ShowClockRoundParam>
      <EnglishDisplay>False</EnglishDisplay>
   </Parameter_Set>
   <Parameter_Set>
      <Tournament_type>2 סיבובים, 12 לוחות</Tournament_type>
      <Minuets_per_round>84</Minuets_per_round>
      <Transition_time>1</Transition_time>
      <Warning_time>3</Warning_time>
      <Boards_per_round>12</Boards_per_round>
      <Number_of_rounds>2</Number_of_rounds>
      <Sound>True</Sound>
      <ShowBoardParam>True</ShowBoardParam>
      <ShowRoundParam>True</ShowRoundParam>
      <ShowClockRoundParam>True</ShowClockRoundParam>
      <EnglishDisplay>False</EnglishDisplay>
   </Parameter_Set>
</Bridge_Tournament_Timer_Parameters>
";

        /// <summary>
        ///  read data from ParameterData.xml (keep items in a list)
        ///  set parameters in window
        /// </summary>

        public RoundsData()
        {
            // The designer check below needs the initialized controls; everything after it touches
            // the file system and MyData, which is skipped in design mode.
            InitializeComponent();
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
                return; // avoid running runtime code in the designer
            }

            // Open this window on the secondary (non-primary) screen, if present.
            this.WindowStartupLocation = WindowStartupLocation.Manual;
            // A failure reading the secondary screen is ignored so the window still opens.
            try
            {
                if (MyData.secondaryScreen != null)
                {
                    System.Drawing.Rectangle wa = MyData.secondaryScreen.WorkingArea;
                    this.Left = wa.Left;
                }
            }
            catch { /* fall back to startup-screen placement logic below */ }
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // The file must exist before the check below, so a first run reads the defaults just
            // written.
            EnsureDefaultParameterFile();
            if (System.IO.File.Exists(ParameterFilePath()))
              readXMLParameters();

            // Clean up the old single "default" profile that may already be
            // present in older ParameterData.xml files.
            if (RemoveDuplicateParameterSets())
                WriteStoredParameters();

            // Gives -1 when the file had no last-used element or its name matches no set; the form
            // is then filled from MyData instead.
            parameterSetIndex = StoredParameters.FindIndex(r => r.TournamentStored == MyData.TournamentLastUsed);

            setRoundDataWindowParameters(parameterSetIndex);
            // The combo box is bound only after the fields are filled, and the flag stays raised
            // across ItemsSource and SelectedIndex so these two assignments cannot re-enter
            // setRoundDataWindowParameters.
            suppressTournamentSelection = true;
            tournament.ItemsSource = StoredParameters;
            tournament.DisplayMemberPath = "TournamentStored";
            tournament.SelectedIndex = parameterSetIndex;
            suppressTournamentSelection = false;
        } //RoundsData

        /// <summary>
        /// read parameters from XML file into list
        /// </summary>

        private void readXMLParameters()
        {
            // Makes two passes over the file: first it collects every Parameter_Set, then it looks
            // for the last-used name.
            FileInfo f = new FileInfo(ParameterFilePath());
            // A file under five bytes is treated as holding no sets, so StoredParameters stays
            // empty and MyData.TournamentLastUsed is left unchanged.
            if (f.Length < 5)
                return; // empty file created   
            reader = XmlReader.Create(ParameterFilePath());                 // get list of parameters
            while (reader.Read())
            {
                XmlNodeType nType = reader.NodeType;
                if (nType == XmlNodeType.Element && reader.Name == "Parameter_Set")
                {
                    tempParameters = new SetupMembers();
                    // Defaults the three show flags to true, so a set written without those
                    // elements shows every field.
                    tempParameters.showBoardParam = true;
                    tempParameters.showRoundParam = true;
                    tempParameters.showClockRoundParam = true;
                    // ReadSubtree limits the inner loop to this Parameter_Set, so an element name
                    // that also appears elsewhere in the file cannot be read into this set.
                    XmlReader inner = reader.ReadSubtree();
                    while (inner.Read())
                    {
                        XmlNodeType innerType = inner.NodeType;
                        if (innerType == XmlNodeType.Element)
                         switch (inner.Name)
                         {
                             case "Tournament_type":
                                 tempParameters.TournamentStored = inner.ReadInnerXml();
                                 break;
                             case "Warning_time":
                                 tempParameters.WarningTimeStored = Convert.ToInt32(inner.ReadInnerXml());
                                 break;
                             case "Boards_per_round":
                                 tempParameters.BoardsPerRoundStored = Convert.ToInt32(inner.ReadInnerXml());
                                 break;
                             case "Number_of_rounds":
                                 tempParameters.RoundsStored = Convert.ToInt32(inner.ReadInnerXml());
                                 break;
                             case "Minuets_per_round":
                                 // The element name keeps the spelling Minuets_per_round, and
                                 // WriteStoredParameters writes that same spelling; the two must
                                 // be changed together.
                                 tempParameters.MinutesPerRoundStored = Convert.ToInt32(inner.ReadInnerXml());
                                 break;
                             case "Transition_time":
                                 // Only the transition time is read as a double, so a value such
                                 // as 0.5 minutes loads; the other numeric elements must hold
                                 // whole numbers for Convert.ToInt32 to parse them.
                                 tempParameters.TransitionTimeStored = Convert.ToDouble(inner.ReadInnerXml());
                                 break;
                             case "Sound":
                                 tempParameters.endRoundSound = Convert.ToBoolean(inner.ReadInnerXml());
                                 break;
                             case "ShowBoardParam":
                                 tempParameters.showBoardParam = Convert.ToBoolean(inner.ReadInnerXml());
                                 break;
                             case "ShowRoundParam":
                                 tempParameters.showRoundParam = Convert.ToBoolean(inner.ReadInnerXml());
                                 break;
                             case "ShowClockRoundParam":
                                 tempParameters.showClockRoundParam = Convert.ToBoolean(inner.ReadInnerXml());
                                 break;
                             case "EnglishDisplay":
                                 tempParameters.englishDisplay = Convert.ToBoolean(inner.ReadInnerXml());
                                 break;
                         }
                    }
                    if (tempParameters != null)
                        StoredParameters.Add(tempParameters);
                    inner.Close();
                }
            }
            reader.Close();

            // The second pass restarts from the top of the file; if more than one
            // Last_used_tournament_type element were present, the last one read would win.
            reader = XmlReader.Create(ParameterFilePath());                 // get last used parameter type
            while (reader.Read())
            {
                XmlNodeType nType = reader.NodeType;
                if (nType != XmlNodeType.Element)
                    continue;
                if (reader.Name == "Last_used_tournament_type")
                {
                    MyData.TournamentLastUsed = reader.ReadInnerXml();
                }
            }

            reader.Close();
        } // readXMLParameters

        /// <summary>
        /// Fills the form either from the stored set at index or, for index -1, from the current
        /// MyData values, and then refreshes the enabled state of the clock-round option.
        /// </summary>
        private void setRoundDataWindowParameters(int index)
        {
            // Raised for the whole fill so the display-option and language handlers ignore the
            // control changes made here.
            applyingSavedParameters = true;
            if (index >= 0)                                // tournament parameters already in XML (and in StoredParameters list)
            {
                tempParametersSet = StoredParameters[index];

                roundTime.Text = tempParametersSet.MinutesPerRoundStored.ToString();
                transitionTime.Text = tempParametersSet.TransitionTimeStored.ToString();
                warningTime.Text = tempParametersSet.WarningTimeStored.ToString();
                boardsPerRound.Text = tempParametersSet.BoardsPerRoundStored.ToString();
                roundsData.Text = tempParametersSet.RoundsStored.ToString();
                if (tempParametersSet.endRoundSound)
                {
                    sound.SetCurrentValue(CheckBox.IsCheckedProperty, true);
                }
                else
                {
                    sound.SetCurrentValue(CheckBox.IsCheckedProperty, false);
                }
                bool showBoard = tempParametersSet.showBoardParam;
                bool showRound = tempParametersSet.showRoundParam;
                bool showClockRound = tempParametersSet.showClockRoundParam;
                this.showBoard.IsChecked = showBoard;
                this.showRound.IsChecked = showRound;
                this.showClockRound.IsChecked = showClockRound;
                // Only a stored set pushes its display flags and language into MyData; the -1
                // branch reads them from MyData and leaves them unchanged.
                MyData.showBoardParam = showBoard;
                MyData.showRoundParam = showRound;
                MyData.showClockRoundParam = showClockRound;
                bool english = tempParametersSet.englishDisplay;
                this.displayLanguage.SelectedIndex = english ? 1 : 0;
                MyData.englishDisplay = english;
            }
            else
            {
                // With no matching set, the combo box text is set to the last-used name so that
                // name is kept when the user starts the counter.
                tournament.Text = MyData.TournamentLastUsed;
                roundTime.Text = MyData.MinutesPerRound.ToString();
                transitionTime.Text = MyData.TransitionTime.ToString();
                warningTime.Text = MyData.WarningTime.ToString();
                boardsPerRound.Text = MyData.BoardsPerRound.ToString();
                roundsData.Text = MyData.Rounds.ToString();
                if (MyData.timeOutSound)
                {
                    sound.SetCurrentValue(CheckBox.IsCheckedProperty, true);
                }
                else
                {
                    sound.SetCurrentValue(CheckBox.IsCheckedProperty, false);
                }
                bool showBoard = MyData.showBoardParam;
                bool showRound = MyData.showRoundParam;
                bool showClockRound = MyData.showClockRoundParam;
                this.showBoard.IsChecked = showBoard;
                this.showRound.IsChecked = showRound;
                this.showClockRound.IsChecked = showClockRound;
                this.displayLanguage.SelectedIndex = MyData.englishDisplay ? 1 : 0;
            }
            // Runs after all three check boxes are set, because the clock-round option is enabled
            // based on the board and round boxes.
            UpdateClockRoundOptionState();
            applyingSavedParameters = false;
        } // setRoundDataWindowParameters

        /// <summary>
        ///  get parameters from window and put in my stuff in XML file
        /// </summary>
        private void startCounter_Click(object sender, RoutedEventArgs e)
        {
            // Uses the numeric values already copied into MyData by roundTime_TextChanged; only
            // the name, display flags and language are read from the controls here.
            MyData.CounterSet = MyData.MinutesPerRound;
            MyData.countdownRunning = false;
            MyData.inTransit = false;
            MyData.TournamentLastUsed = tournament.Text;
            MyData.showBoardParam = this.showBoard.IsChecked.GetValueOrDefault();
            MyData.showRoundParam = this.showRound.IsChecked.GetValueOrDefault();
            MyData.showClockRoundParam = this.showClockRound.IsChecked.GetValueOrDefault();
            MyData.englishDisplay = displayLanguage.SelectedIndex == 1;
            // Looks the typed or selected name up in the list: a new name appends a set, while an
            // existing name has its values overwritten in place.
            parameterSetIndex = StoredParameters.FindIndex(r => r.TournamentStored == tournament.Text);
            if (parameterSetIndex < 0)
            {
                StoredParameters.Add(new SetupMembers { TournamentStored = tournament.Text
                 ,MinutesPerRoundStored = MyData.MinutesPerRound,TransitionTimeStored = MyData.TransitionTime
                 ,WarningTimeStored = MyData.WarningTime,BoardsPerRoundStored = MyData.BoardsPerRound,RoundsStored = MyData.Rounds
                 ,endRoundSound = MyData.timeOutSound,showBoardParam = MyData.showBoardParam,showRoundParam = MyData.showRoundParam,showClockRoundParam = MyData.showClockRoundParam,englishDisplay = MyData.englishDisplay });
            }
            else
            {
                StoredParameters[parameterSetIndex].MinutesPerRoundStored = MyData.MinutesPerRound;
                StoredParameters[parameterSetIndex].TransitionTimeStored = MyData.TransitionTime;
                StoredParameters[parameterSetIndex].WarningTimeStored = MyData.WarningTime;
                StoredParameters[parameterSetIndex].BoardsPerRoundStored = MyData.BoardsPerRound;
                StoredParameters[parameterSetIndex].RoundsStored = MyData.Rounds;
                StoredParameters[parameterSetIndex].endRoundSound = MyData.timeOutSound;
                StoredParameters[parameterSetIndex].showBoardParam = MyData.showBoardParam;
                StoredParameters[parameterSetIndex].showRoundParam = MyData.showRoundParam;
                StoredParameters[parameterSetIndex].showClockRoundParam = MyData.showClockRoundParam;
                StoredParameters[parameterSetIndex].englishDisplay = MyData.englishDisplay;
            }
            // A failed write is reported, but the counter still starts with the values already in
            // MyData.
            try
            {
                // Runs before the write so a name added twice is saved only once;
                // parameterSetIndex is kept pointing at the set just updated.
                RemoveDuplicateParameterSets();
                WriteStoredParameters();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Unable to write XML file " + ex.ToString());
            }
            try
            {
                // If the user cancels the display choice, the method returns with normalClose
                // still false and the setup window stays open.
                if (!ConfirmClockDisplay())
                    return;
                MyData.secondaryScreen = MyData.CurrentScreen(this);
                // Must be set before Close, otherwise Window_Closing would shut the application
                // down and the new counter window with it.
                normalClose = true;
                CounterWindow countWin = new CounterWindow();
                countWin.Show();
                Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Unable to start counter window: " + ex.ToString(), "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                normalClose = false;
            }
          
        } // startCounter_Click

        /// <summary>
        /// Copies every numeric field into MyData on each change, not only the field that changed.
        /// Text that does not parse leaves the earlier value in place. Whole-number fields are
        /// rounded by Convert.ToInt32 with banker's rounding, so 20.5 becomes 20 while 21.5 becomes
        /// 22. The transition time keeps its fraction.
        /// </summary>
        private void roundTime_TextChanged(object sender, TextChangedEventArgs e)
        {
            double value;
            if (double.TryParse(roundTime.Text, out value))
                MyData.MinutesPerRound = Convert.ToInt32(value);
            if (double.TryParse(transitionTime.Text, out value))
                MyData.TransitionTime = value;
            if (double.TryParse(warningTime.Text, out value))
                MyData.WarningTime = Convert.ToInt32(value);
            if (double.TryParse(boardsPerRound.Text, out value))
                MyData.BoardsPerRound = Convert.ToInt32(value);
            // Keeps the counter's starting value equal to the round length whenever the round time
            // changes.
            MyData.CounterSet = MyData.MinutesPerRound;
            if (double.TryParse(roundsData.Text, out value))
                MyData.Rounds = Convert.ToInt32(value);
            if ((bool)sound.IsChecked)
            {
                MyData.timeOutSound = true;
            }
            else
            {
                MyData.timeOutSound = false;
            }
        } // roundTime_TextChanged

        /// <summary>
        /// Loads the chosen set into the form and records its name as the last used one; a
        /// SelectedIndex of -1 refills the form from MyData and leaves the last-used name as it
        /// was.
        /// </summary>
        private void tournament_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (suppressTournamentSelection)
                return;

            ComboBox combo = (ComboBox)sender;
            // Re-selecting the set already shown does nothing, so edits made in the form are not
            // overwritten by the stored values.
            if (combo.SelectedIndex == parameterSetIndex)
                return;

            parameterSetIndex = combo.SelectedIndex;
            setRoundDataWindowParameters(parameterSetIndex);
            if (parameterSetIndex >= 0)
                MyData.TournamentLastUsed = StoredParameters[parameterSetIndex].TournamentStored;
        }

        /// <summary>
        /// Cancels a keystroke whose text contains anything other than digits, a dot or a minus
        /// sign.
        /// </summary>
        private void numericTest_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsTextAllowed(e.Text);
        } //numericTest_PreviewTextInput

        /// <summary>
        /// Checks only the newly typed text, not the resulting field value. For example, "7" and
        /// "." pass, "a" fails, and "1.2.3" can still be built one keystroke at a time.
        /// </summary>
        private static bool IsTextAllowed(String text)
        {
            Regex regex = new Regex("[^0-9.-]+"); //regex that matches disallowed text
            return !regex.IsMatch(text);
        } // IsTextAllowed

        /////////////////////////////////////////// need to close App
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Closing this window any way other than through startCounter_Click ends the
            // application, because no other window is open at that point.
            if (!normalClose)
                Application.Current.Shutdown();
        }

        /// <summary>
        /// Returns true when the list changed and so needs to be written to the file. The legacy
        /// entry is removed only if at least one set with another name exists, so a list holding
        /// only the legacy entry keeps it. For repeated names, the first occurrence is kept unless
        /// a later copy is the selected set.
        /// </summary>
        private bool RemoveDuplicateParameterSets()
        {
            bool changed = false;

            int customParameterSets = 0;
            foreach (var parameterSet in StoredParameters)
            {
                if (parameterSet.TournamentStored != LegacySingleEntryName)
                    customParameterSets++;
            }

            if (customParameterSets > 0)
            {
                int removed = StoredParameters.RemoveAll(r => r.TournamentStored == LegacySingleEntryName);
                if (removed > 0)
                {
                    changed = true;
                    // If the removed legacy entry was the last used one, the last-used name moves
                    // to the matching named set, or else to the first remaining set; at least one
                    // set remains because customParameterSets is positive.
                    if (MyData.TournamentLastUsed == LegacySingleEntryName)
                    {
                        var replacement = StoredParameters.Find(r => r.TournamentStored == "12 סיבובים, 2 לוחות לסיבוב");
                        MyData.TournamentLastUsed = replacement?.TournamentStored ?? StoredParameters[0].TournamentStored;
                    }
                }
            }

            // The selected set is kept by reference so parameterSetIndex can be found again after
            // entries are removed. In the constructor this is null because the index is still -1.
            SetupMembers selectedParameters = parameterSetIndex >= 0 && parameterSetIndex < StoredParameters.Count
                ? StoredParameters[parameterSetIndex]
                : null;
            // Maps each name to the index that survives. For example, with [A, B, A2] where A2 is
            // also named A and is selected at index 2: A maps to 0, B to 1, and then A is remapped
            // to 2. The kept indexes {1, 2} give [B, A2], and parameterSetIndex becomes 1.
            var byName = new Dictionary<string, int>();
            for (int i = 0; i < StoredParameters.Count; i++)
            {
                // A set with no name is grouped under the empty string, so several nameless sets
                // collapse to one.
                string name = StoredParameters[i].TournamentStored ?? "";
                if (!byName.TryGetValue(name, out int existing))
                {
                    byName[name] = i;
                }
                else if (StoredParameters[i] == selectedParameters)
                {
                    byName[name] = i;
                }
            }

            // Fewer distinct names than entries means duplicates exist; the rebuild keeps the
            // surviving entries in their original order.
            if (byName.Count != StoredParameters.Count)
            {
                var deduped = new List<SetupMembers>();
                var keepIndex = new HashSet<int>(byName.Values);
                for (int i = 0; i < StoredParameters.Count; i++)
                {
                    if (keepIndex.Contains(i))
                        deduped.Add(StoredParameters[i]);
                }
                StoredParameters.Clear();
                StoredParameters.AddRange(deduped);
                if (selectedParameters != null)
                    parameterSetIndex = StoredParameters.IndexOf(selectedParameters);
                changed = true;
            }
            return changed;
        }

        /// <summary>
        /// Replaces the whole file rather than editing it: first the last-used name, then one
        /// Parameter_Set per list entry. It uses the same element names that readXMLParameters
        /// reads, so a round trip keeps every field.
        /// </summary>
        private void WriteStoredParameters()
        {
            if (System.IO.File.Exists(ParameterFilePath()))
            {
                System.IO.File.Delete(ParameterFilePath());
            }
            writer = new XmlTextWriter(ParameterFilePath(), System.Text.Encoding.UTF8);
            // Passing true writes standalone="yes" in the declaration, matching
            // DefaultParameterXml.
            writer.WriteStartDocument(true);
            writer.Formatting = Formatting.Indented;
            writer.Indentation = 3;
            writer.WriteStartElement("Bridge_Tournament_Timer_Parameters");
            writer.WriteElementString("Last_used_tournament_type", MyData.TournamentLastUsed);
            foreach(var parameterSet in StoredParameters)
            {
                writer.WriteStartElement("Parameter_Set");
                writer.WriteElementString("Tournament_type", parameterSet.TournamentStored);
                writer.WriteElementString("Minuets_per_round", parameterSet.MinutesPerRoundStored.ToString());
                writer.WriteElementString("Transition_time", parameterSet.TransitionTimeStored.ToString());
                writer.WriteElementString("Warning_time", parameterSet.WarningTimeStored.ToString());
                writer.WriteElementString("Boards_per_round", parameterSet.BoardsPerRoundStored.ToString());
                writer.WriteElementString("Number_of_rounds", parameterSet.RoundsStored.ToString());
                writer.WriteElementString("Sound", parameterSet.endRoundSound.ToString());
                writer.WriteElementString("ShowBoardParam", parameterSet.showBoardParam.ToString());
                writer.WriteElementString("ShowRoundParam", parameterSet.showRoundParam.ToString());
                writer.WriteElementString("ShowClockRoundParam", parameterSet.showClockRoundParam.ToString());
                writer.WriteElementString("EnglishDisplay", parameterSet.englishDisplay.ToString());
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            writer.WriteEndDocument();
            writer.Close();
        }

        private static string ParameterFilePath()
        {
            // Resolves against the application's base directory, so the file lives beside the
            // executable whatever the working directory is.
            return System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ParameterData.xml");
        }

        /// <summary>
        /// Never overwrites an existing file. The defaults are written as UTF-8 without a
        /// byte-order mark.
        /// </summary>
        private static void EnsureDefaultParameterFile()
        {
            string path = ParameterFilePath();
            if (System.IO.File.Exists(path))
                return;

            System.IO.File.WriteAllText(path, DefaultParameterXml, new UTF8Encoding(false));
        }

        private void sound_Checked(object sender, RoutedEventArgs e)
        {
            // Both checking and unchecking can route here; reading IsChecked rather than assuming
            // true keeps MyData in step either way.
            MyData.timeOutSound =  this.sound.IsChecked.GetValueOrDefault();
        }

        private void showBoard_Checked(object sender, RoutedEventArgs e)
        {
            RememberDisplayOptions();
        }

        private void showRound_Checked(object sender, RoutedEventArgs e)
        {
            RememberDisplayOptions();
        }

        private void showClockRound_Checked(object sender, RoutedEventArgs e)
        {
            RememberDisplayOptions();
        }

        /// <summary>
        /// The first item means the default display language and the second means English. The
        /// change is stored in MyData and in the selected set, and it is saved only when the
        /// counter is started.
        /// </summary>
        private void displayLanguage_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The null check covers a selection event raised while the window is still being
            // built, before the field is assigned.
            if (applyingSavedParameters || displayLanguage == null)
                return;

            MyData.englishDisplay = displayLanguage.SelectedIndex == 1;
            if (parameterSetIndex >= 0 && parameterSetIndex < StoredParameters.Count)
                StoredParameters[parameterSetIndex].englishDisplay = MyData.englishDisplay;
        }

        /// <summary>
        /// Shared by all three display check boxes. It copies their states into MyData and into the
        /// selected set, then refreshes whether the clock-round option can be chosen. Nothing is
        /// written to the file until startCounter_Click.
        /// </summary>
        private void RememberDisplayOptions()
        {
            if (applyingSavedParameters)
                return;
            if (this.showBoard == null || this.showRound == null)
                return;

            MyData.showBoardParam = this.showBoard.IsChecked.GetValueOrDefault();
            MyData.showRoundParam = this.showRound.IsChecked.GetValueOrDefault();
            if (this.showClockRound != null)
                MyData.showClockRoundParam = this.showClockRound.IsChecked.GetValueOrDefault();
            UpdateClockRoundOptionState();

            if (parameterSetIndex >= 0 && parameterSetIndex < StoredParameters.Count)
            {
                StoredParameters[parameterSetIndex].showBoardParam = MyData.showBoardParam;
                StoredParameters[parameterSetIndex].showRoundParam = MyData.showRoundParam;
                StoredParameters[parameterSetIndex].showClockRoundParam = MyData.showClockRoundParam;
            }
        }

        /// <summary>
        /// The clock-round option is enabled only when both the board and the round boxes are
        /// unchecked; for example, checking either of them greys it out, but its checked state is
        /// kept.
        /// </summary>
        private void UpdateClockRoundOptionState()
        {
            if (this.showClockRound == null || this.showBoard == null || this.showRound == null)
                return;

            bool canChoose = !this.showBoard.IsChecked.GetValueOrDefault() && !this.showRound.IsChecked.GetValueOrDefault();
            this.showClockRound.IsEnabled = canChoose;
            if (this.showClockRoundLabel != null)
                this.showClockRoundLabel.IsEnabled = canChoose;
        }

        /// <summary>
        /// On a setup where the machine sees more than two displays, pick which one
        /// the counter window should open on (instead of relying on the OS order).
        /// Returns false if the user cancels.
        /// </summary>
        private bool ConfirmClockDisplay()
        {
            // Uses the Windows Forms screen list, the same API that supplies the
            // System.Drawing.Rectangle working areas used in the constructor.
            var screens = System.Windows.Forms.Screen.AllScreens;
            if (screens.Length <= 2)
            {
                // With one or two displays no choice is stored, so a null device name leaves the
                // counter window to use its standard placement.
                MyData.chosenScreenDeviceName = null; // standard path: secondary display
                return true;
            }

            bool english = MyData.englishDisplay;
            // Builds a modal dialog in code, owned by this window and centred on it, with its text
            // direction and strings chosen by the language setting.
            var dialog = new Window
            {
                Title = english ? "Choose display" : "בחירת מסך",
                Width = 520,
                SizeToContent = SizeToContent.Height,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Owner = this,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                FlowDirection = english ? FlowDirection.LeftToRight : FlowDirection.RightToLeft,
                Background = System.Windows.Media.Brushes.White
            };
            var stack = new StackPanel { Margin = new Thickness(16) };
            stack.Children.Add(new TextBlock
            {
                Text = english
                    ? "More than two displays are connected. Where should the clock be shown?"
                    : "יש יותר משני מסכים. היכן להציג את השעון?",
                FontSize = 16,
                FontWeight = FontWeights.Bold,
                TextWrapping = TextWrapping.Wrap,
                Margin = new Thickness(0, 0, 0, 12)
            });
            // Primary first, then left-to-right, so the choices read in a familiar order.
            var ordered = screens.OrderByDescending(s => s.Primary).ThenBy(s => s.Bounds.Left).ThenBy(s => s.Bounds.Top).ToArray();
            // Display numbers follow the ordered list. For example, with the primary at (0, 0) and
            // others at (-1920, 0) and (1920, 0), the buttons read Display 1 (primary), Display 2
            // at -1920, and Display 3 at 1920.
            for (int i = 0; i < ordered.Length; i++)
            {
                var screen = ordered[i];
                string label = english
                    ? "Display " + (i + 1) + (screen.Primary ? " (primary)" : "") + "   " + screen.Bounds.Width + "×" + screen.Bounds.Height + "   (" + screen.Bounds.Left + ", " + screen.Bounds.Top + ")"
                    : "מסך " + (i + 1) + (screen.Primary ? " (ראשי)" : "") + "   " + screen.Bounds.Width + "×" + screen.Bounds.Height + "   (" + screen.Bounds.Left + ", " + screen.Bounds.Top + ")";
                var btn = new Button
                {
                    Content = label,
                    Margin = new Thickness(0, 4, 0, 4),
                    Padding = new Thickness(10, 8, 10, 8),
                    FontSize = 16,
                    FontWeight = FontWeights.Bold,
                    HorizontalContentAlignment = HorizontalAlignment.Center
                };
                // The screen variable is declared inside the loop, so each button captures its own
                // display. Setting DialogResult closes the dialog and makes ShowDialog return
                // true.
                btn.Click += (s, ev) => { MyData.chosenScreenDeviceName = screen.DeviceName; dialog.DialogResult = true; };
                stack.Children.Add(btn);
            }
            var cancel = new Button
            {
                Content = english ? "Cancel" : "ביטול",
                Margin = new Thickness(0, 12, 0, 0),
                Padding = new Thickness(10, 6, 10, 6),
                FontSize = 15,
                HorizontalContentAlignment = HorizontalAlignment.Center
            };
            cancel.Click += (s, ev) => { dialog.DialogResult = false; };
            stack.Children.Add(cancel);
            dialog.Content = stack;
            // Closing the dialog with its title bar gives a null result, which is treated the same
            // as Cancel.
            return dialog.ShowDialog() == true;
        }
    }
}

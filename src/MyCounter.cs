using System.ComponentModel;

namespace BridgeTimer
{
    /// <summary>
    /// A text shown on the clock screens (time left, board, round); TextBlocks bind to Counter1
    /// and follow each new value.
    /// </summary>
    public class MyCounter : INotifyPropertyChanged
    {
        private string counter1;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Counter1
        {
            get { return counter1; }
            set
            {
                counter1 = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Counter1)));
            }
        }
    }
}

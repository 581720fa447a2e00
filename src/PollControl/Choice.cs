/*
 * Holds one poll answer's text, vote count, share of the total and selection state. Each of these
 * four setters raises PropertyChanged with its own property name, so bound views and listeners can
 * follow the change. Colors, Index and Poll are fixed by the constructor. Setting a property to
 * the value it already holds raises nothing.
 */
using System.ComponentModel;

namespace PollControl
{
    /// <summary>
    /// One answer of the poll; index -1 is the "no vote" choice.
    /// </summary>
    public class Choice : INotifyPropertyChanged
    {
        private string _Text;
        private int _Count;
        private double _Percent;
        private bool _IsSelected;

        public Choice(ColorGradiant colors, string text, int index, BasePollViewModel poll)
        {
            Colors = colors;
            // Writes the field directly, so building a choice raises no Text notification.
            _Text = text;
            Index = index;
            Poll = poll;
        }

        public ColorGradiant Colors { get; private set; }
        public int Index { get; private set; }
        public BasePollViewModel Poll { get; private set; }

        public string Text
        {
            get { return _Text; }
            set
            {
                if (_Text != value)
                {
                    _Text = value;
                    OnPropertyChanged("Text");
                }
            }
        }

        public int Count
        {
            get { return _Count; }
            set
            {
                if (_Count != value)
                {
                    _Count = value;
                    OnPropertyChanged("Count");
                }
            }
        }

        public double Percent
        {
            get { return _Percent; }
            set
            {
                // Doubles are compared exactly, so any difference, however small, raises Percent.
                if (_Percent != value)
                {
                    _Percent = value;
                    OnPropertyChanged("Percent");
                }
            }
        }

        public bool IsSelected
        {
            get { return _IsSelected; }
            set
            {
                if (_IsSelected != value)
                {
                    _IsSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string p)
        {
            // With no subscriber the new value is still stored and nothing is raised.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(p));
        }
    }
}

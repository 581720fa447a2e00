/*
 * Holds the bindable state of a poll: question, title, seven fixed choice slots plus a separate
 * no-vote entry, the local vote, and display flags, raising PropertyChanged on each change. Every
 * slot in _allChoices is created once in the constructor and colored by its position. Choices is
 * the bound subset: all slots while the editor is shown, otherwise only slots with non-blank text.
 * A change to a slot's Count, or to the Choices collection, recomputes Total and every slot's
 * Percent, while a change to Text adds or drops that slot from Choices.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Media;
using System.Windows.Input;

namespace PollControl
{
    public class BasePollViewModel : INotifyPropertyChanged
    {
        // 7 = max customized choices
        // The UI is limited to eight choices
        // though, including one we hardcode "no vote"
        public const int MAX_CHOICES = 7;

        /// <summary>
        /// Eight gradients: entries 0 to 6 color the seven choice slots by index, and entry 7
        /// (index MAX_CHOICES) colors the no-vote entry, so the array must hold MAX_CHOICES + 1
        /// items.
        /// </summary>
        private static ColorGradiant[] ChoiceColors = new []
        {
            new ColorGradiant{Top = Color.FromArgb(255, 12, 185, 234), Bottom = Color.FromArgb(255, 10, 150, 190)},
            new ColorGradiant{Top = Color.FromArgb(255, 159, 234, 33), Bottom = Color.FromArgb(255, 134, 196, 31)},
            new ColorGradiant{Top = Color.FromArgb(255, 12, 133, 234), Bottom = Color.FromArgb(255, 10, 109, 192)},
            new ColorGradiant{Top = Color.FromArgb(255, 227, 104, 234), Bottom = Color.FromArgb(255, 203, 103, 208)},
            new ColorGradiant{Top = Color.FromArgb(255, 252, 212, 67), Bottom = Color.FromArgb(255, 226, 192, 70)},
            new ColorGradiant{Top = Color.FromArgb(255, 255, 94, 73), Bottom = Color.FromArgb(255, 232, 90, 72)},
            new ColorGradiant{Top = Color.FromArgb(255, 197, 114, 26), Bottom = Color.FromArgb(255, 151, 102, 28)},
            new ColorGradiant{Top = Color.FromArgb(255, 163, 163, 163), Bottom = Color.FromArgb(255, 144, 144, 144)},
        };

        /// <summary>
        /// Slot i is created with index i, the same index LocalVote uses to select it.
        /// </summary>
        private Choice[] _allChoices = new Choice[MAX_CHOICES];
        private ObservableCollection<Choice> _choices = new ObservableCollection<Choice>();
        /// <summary>
        /// Holds exactly one Choice, with index -1, so the no-vote entry can be bound like Choices;
        /// -1 is also the LocalVote value meaning no vote.
        /// </summary>
        private ObservableCollection<Choice> _NoVote = new ObservableCollection<Choice>();
        
        private string _questionBeforeEdit;
        /// <summary>
        /// Filled by NotifyEndPollEdit and exposed as-is by ChoiceTextsBeforeEdit, so callers
        /// holding the array see later snapshots overwrite it.
        /// </summary>
        private string[] _choiceTextsBeforeEdit = new string[MAX_CHOICES];
        private string _Question;
        private int _LocalVote;
        private bool _InEditMode;
        private bool _ShowEditor;
        private bool _IsOpen;
        private bool _ShowResults;
        private bool _ShowResultsStatus;
        private bool _ResultsAvailableToAll;
        private double _Total;
        private bool _ShowStatusBar;
        private bool _ShowToolBar;
        private string _Title;
        private bool _ShowTitleBox;

        /// <summary>
        /// InitializeChoicesAndResults must run first, because TrimDisplayChoicesAndResults and
        /// LocalVote read _allChoices. _LocalVote starts at 0, so the first LocalVote assignment
        /// deselects slot 0.
        /// </summary>
        public BasePollViewModel()
        {
            InitializeChoicesAndResults();

            ShowResults = true;
            ShowResultsStatus = true;
            ShowToolBar = true;
            ShowResultsStatusBar = true;
            // Every slot text is empty here, so this leaves Choices empty.
            TrimDisplayChoicesAndResults();
            // Attached last, after the initial trim has already filled Choices.
            _choices.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(_Choices_CollectionChanged);
        }

        public void NotifyBeginPollEdit()
        {
        }

        /// <summary>
        /// Records the current question and all seven slot texts into the reused snapshot array
        /// that QuestionBeforeEdit and ChoiceTextsBeforeEdit return.
        /// </summary>
        public void NotifyEndPollEdit()
        {
            _questionBeforeEdit = _Question;
            for (int i = 0; i < MAX_CHOICES; ++i)
                _choiceTextsBeforeEdit[i] = AllChoices[i].Text;
        }

        private void InitializeChoicesAndResults()
        {
            //initialize choices for each answer, set fixed colors
            for (int i = 0; i < MAX_CHOICES; i++)
            {
                Choice c = new Choice(ChoiceColors[i], "", i, this);
                _allChoices[i] = c;
                c.PropertyChanged += new PropertyChangedEventHandler(choice_PropertyChanged);
            }

            // The no-vote entry takes the last color, a localized label and index -1.
            _NoVote.Add(new Choice(ChoiceColors[MAX_CHOICES], LocalizedStringProvider.GetString("NoVote"), -1, this));
        }

        void _Choices_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            UpdateTotalAndPercentages();
        }

        /// <summary>
        /// Total sums Count over the displayed Choices only, but Percent is set on all seven slots.
        /// For example, displayed counts 3 and 1 give Total 4 and percents 75 and 25. When Total is
        /// 0, the guard skips the division and every Percent keeps the 0 set by
        /// ClearTotalAndPercentages.
        /// </summary>
        void UpdateTotalAndPercentages()
        {
            ClearTotalAndPercentages();

            double total = 0;
            foreach (Choice c in Choices)
                total += c.Count;

            Total = total;

            if (Total > 0.0)
                for (int i = 0; i < MAX_CHOICES; i++)
                    _allChoices[i].Percent = _allChoices[i].Count * 100.0 / Total;
        }

        void ClearTotalAndPercentages()
        {
            Total = 0.0;

            for (int i = 0; i < MAX_CHOICES; i++)
                _allChoices[i].Percent = 0.0;
        }

        /// <summary>
        /// Shows blank slots too, in slot order. Each Clear and Add raises CollectionChanged, which
        /// recomputes totals each time.
        /// </summary>
        void ShowAllDisplayChoicesAndResults()
        {
            Choices.Clear();
            for (int i = 0; i < MAX_CHOICES; i++)
                Choices.Add(this._allChoices[i]);
        }

        /// <summary>
        /// Rebuilds from scratch rather than inserting, so the non-blank slots keep their slot
        /// order. For example, with texts only in slots 0 and 3, Choices becomes [slot 0, slot 3].
        /// </summary>
        void TrimDisplayChoicesAndResults()
        {
            Choices.Clear();
            for (int i = 0; i < MAX_CHOICES; i++)
            {
                Choice c = _allChoices[i];
                if (!c.Text.IsBlank())
                    Choices.Add(_allChoices[i]);
            }
        }

        void choice_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any vote count change refreshes Total and every Percent.
            if (e.PropertyName == "Count")
            {
                UpdateTotalAndPercentages();
            }
            else if (e.PropertyName == "Text")
            {
                Choice c = sender as Choice;
                // A slot whose text turns blank leaves Choices only while the editor is hidden, so
                // blank slots stay listed during editing.
                if (c.Text.IsBlank())
                {
                    if (this.ShowEditor == false)
                        Choices.Remove(c);
                }
                else if (!Choices.Contains(c))
                {
                    TrimDisplayChoicesAndResults();
                }
            }
        }

        public ObservableCollection<Choice> Choices
        {
            get { return _choices; }
        }

        public Choice[] AllChoices
        {
            get { return _allChoices; }
        }

        /// <summary>
        /// Builds a new array on each read, so changing it does not touch the choices.
        /// </summary>
        public string[] AllChoicesAsStringArray
        {
            get 
            {
                string[] textChoices = new string[MAX_CHOICES];
                for (int i = 0; i < MAX_CHOICES; ++i)
                    textChoices[i] = AllChoices[i].Text;
                return textChoices; 
            }
        }

        public double Total
        {
            get { return _Total; }
            set
            {
                if (_Total != value)
                {
                    _Total = value;
                    OnPropertyChanged("Total");
                }
            }
        }

        /// <summary>
        /// The check compares the untrimmed value, and the trimmed value is stored. Setting "Lunch?
        /// " when "Lunch?" is stored therefore stores the same text but still raises
        /// PropertyChanged.
        /// </summary>
        public string Question
        {
            get { return _Question; }
            set
            {
                if (_Question != value)
                {
                    _Question = value.Trim();
                    OnPropertyChanged("Question");
                }
            }
        }

        public string QuestionBeforeEdit
        {
            get { return _questionBeforeEdit; }
        }

        public string[] ChoiceTextsBeforeEdit
        {
            get { return _choiceTextsBeforeEdit; }
        }

        /// <summary>
        /// Accepts -1 for no vote, or 0 to MAX_CHOICES - 1 for a slot. It deselects the previous
        /// pick, then selects the new one, and always raises the event. Going from 2 to -1, for
        /// example, clears slot 2's IsSelected and sets the no-vote entry's.
        /// </summary>
        public int LocalVote
        {
            get { return _LocalVote; }
            set
            {
                int oldLocalVote = _LocalVote;
                if (oldLocalVote == -1)
                    _NoVote[0].IsSelected = false;
                else
                    _allChoices[oldLocalVote].IsSelected = false;

                _LocalVote = value;

                if (_LocalVote == -1)
                    _NoVote[0].IsSelected = true;
                else
                    _allChoices[_LocalVote].IsSelected = true;
                OnPropertyChanged("LocalVote");
            }
        }

        public bool InEditMode
        {
            get { return _InEditMode; }
            set
            {
                if (_InEditMode != value)
                {
                    _InEditMode = value;
                    OnPropertyChanged("InEditMode");
                }
            }
        }

        /// <summary>
        /// Switching swaps Choices between all slots and the non-blank ones. The resulting
        /// collection changes recompute Total.
        /// </summary>
        public bool ShowEditor
        {
            get { return _ShowEditor; }
            set
            {
                if (_ShowEditor != value)
                {
                    _ShowEditor = value;
                    
                    if (value)
                        ShowAllDisplayChoicesAndResults();
                    else
                        TrimDisplayChoicesAndResults();

                    OnPropertyChanged("ShowEditor");
                }
            }
        }

        public bool IsOpen
        {
            get { return _IsOpen; }
            set
            {
                if (_IsOpen != value)
                {
                    _IsOpen = value;
                    OnPropertyChanged("IsOpen");
                    // PollStateText is derived from IsOpen, so bindings to it are refreshed too.
                    OnPropertyChanged("PollStateText");
                }
            }
        }

        public string PollStateText
        {
            get { return LocalizedStringProvider.GetString(IsOpen ? "PollOpen" : "PollClosed"); }
        }

        public bool ShowResults
        {
            get { return _ShowResults; }
            set
            {
                if (_ShowResults != value)
                {
                    _ShowResults = value;
                    OnPropertyChanged("ShowResults");
                }
            }
        }

        public bool ShowResultsStatus
        {
            get { return _ShowResultsStatus; }
            set
            {
                if (_ShowResultsStatus != value)
                {
                    _ShowResultsStatus = value;
                    OnPropertyChanged("ShowResultsStatus");
                }
            }
        }
 
        public bool ResultsAvailableToAll
        {
            get { return _ResultsAvailableToAll; }
            set
            {
                if (_ResultsAvailableToAll != value)
                {
                    _ResultsAvailableToAll = value;
                    OnPropertyChanged("ResultsAvailableToAll");
                    // ResultsVisibilityText depends on this flag, so its binding is refreshed
                    // along with it.
                    OnPropertyChanged("ResultsVisibilityText");
                }
            }
        }

        public string ResultsVisibilityText
        {
            get { return LocalizedStringProvider.GetString(ResultsAvailableToAll ? "ResultsAvailableToAll" : "ResultsAvailableToPresenters"); }
        }

        public bool ShowResultsStatusBar
        {
            get { return _ShowStatusBar; }
            set
            {
                if (_ShowStatusBar != value)
                {
                    _ShowStatusBar = value;
                    OnPropertyChanged("ShowResultsStatusBar");
                }
            }
        }

        public bool ShowToolBar
        {
            get { return _ShowToolBar; }
            set
            {
                if (_ShowToolBar != value)
                {
                    _ShowToolBar = value;
                    OnPropertyChanged("ShowToolBar");
                }
            }
        }

        public string Title
        {
            get { return _Title; }
            set
            {
                if (_Title != value)
                {
                    _Title = value.Trim();
                    OnPropertyChanged("Title");
                }
            }
        }

        public bool ShowTitleBox
        {
            get { return _ShowTitleBox; }
            set
            {
                if (_ShowTitleBox != value)
                {
                    _ShowTitleBox = value;
                    OnPropertyChanged("ShowTitleBox");
                }
            }
        }
        public ObservableCollection<Choice> NoVote
        {
            get { return _NoVote; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the event only when there are subscribers.
        /// </summary>
        protected void OnPropertyChanged(string p)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(p));
        }

        /// <summary>
        /// No command is assigned in this class, so each stays null until set from outside.
        /// </summary>
        public ICommand ShowPollResultsCommand { get; set; }
        public ICommand HidePollResultsCommand { get; set; }
        public ICommand OpenPollCommand { get; set; }
        public ICommand ClosePollCommand { get; set; }
        public ICommand EditPollCommand { get; set; }
        public ICommand ClearPollCommand { get; set; }
        
        public ICommand EditOKCommand { get; set; }
        public ICommand EditCancelCommand { get; set; }
        public ICommand VoteChangedCommand { get; set; }
    }
}

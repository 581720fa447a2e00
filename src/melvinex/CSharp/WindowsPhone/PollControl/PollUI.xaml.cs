/*
 * Code-behind for a poll control that attaches to a BasePollViewModel, listens to its property
 * changes to show or hide the editor, animate the results and refresh the total label, checks
 * editor input to enable the OK button, and handles keyboard voting and editor keys. An empty
 * binding in the constructor ties _DataContextProperty to the inherited DataContext, so
 * OnDataContextChanged moves the PropertyChanged subscription from the old view model to the new
 * one. Choice text boxes add themselves to _choiceBoxes as they load; DoShowEditor clears that
 * list and EnableOKIfPollValid reads it. PollRadioButton supplies a cached automation peer.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Data;
using System.Globalization;
using System.Text;
using System.Windows.Threading;
using System.ComponentModel;
using System.Linq;

namespace PollControl
{
    /// <summary>
    /// This class handles the UI components of the poll.
    /// </summary>
    public partial class PollUI : UserControl
    {

        /// <summary>
        /// Registered with a change callback so that each DataContext change, seen through the
        /// empty binding set in the constructor, reaches OnDataContextChanged.
        /// </summary>
        public static readonly DependencyProperty _DataContextProperty = DependencyProperty.Register("_DataContext", typeof(object), typeof(PollUI), new PropertyMetadata(OnDataContextChanged));
        
        /// <summary>
        /// Set to true by any edit of the question or a choice and reset by DoShowEditor; until it
        /// is true, EnableOKIfPollValid leaves OK disabled.
        /// </summary>
        private bool m_elementChanged;
        /// <summary>
        /// Filled by TextBox_Loaded in load order, without duplicates; entry i is compared with
        /// bp.ChoiceTextsBeforeEdit[i], so the load order has to match the order of the original
        /// choices.
        /// </summary>
        private List<TextBox> _choiceBoxes = new List<TextBox>();

        public PollUI()
        {
            InitializeComponent();

            // OK starts disabled; only EnableOKIfPollValid turns it back on.
            EditOKButton.IsEnabled = false;

            // Initialize visual properties
            Binding myBinding = new Binding();
            // A Binding with no Path binds to the DataContext object itself, so this property
            // follows DataContext.
            this.SetBinding(_DataContextProperty, myBinding);

            this.LayoutUpdated += new EventHandler(PollUI_LayoutUpdated);
            // Passing true for handledEventsToo means key presses that a child has already marked
            // handled still reach PollUI_KeyDown.
            this.PollAreaScrollViewer.AddHandler(KeyDownEvent, new KeyEventHandler(PollUI_KeyDown), true);
            FontFamily = new FontFamily((string)(LocalizedStringConverter.Instance.Convert(null, null, "DefaultFontFamily", null)));
            // The font size comes from a localized string parsed with the current culture; a value
            // that is not numeric throws here.
            FontSize = Double.Parse((string)(LocalizedStringConverter.Instance.Convert(null, null, "DefaultFontSize", null)));
            // DoUpdateTotal returns at once when no view model is attached yet, so this call only
            // has an effect if DataContext is already set.
            DoUpdateTotal();
        }

        public void SetDefaultFocus()
        {
            BasePollViewModel bp = this.DataContext as BasePollViewModel;
            // The question box gets focus only while the editor is shown.
            if (bp != null && bp.ShowEditor)
            {
                PollQuestion.Focus();
            }
        }

        /// <summary>
        /// Layout runs after each layout pass. The scroll bar is shown only when the content is
        /// taller than the viewport; for example, extent 400 with viewport 300 gives Visible.
        /// Tooltips are checked again because truncation depends on the layout.
        /// </summary>
        public void PollUI_LayoutUpdated(object sender, System.EventArgs e)
        {
            ScrollViewer sv = this.PollAreaScrollViewer;
            if (sv.ExtentHeight > sv.ViewportHeight)
            {
                sv.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
            }
            else
            {
                sv.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
            }
            UpdateToolTips();
        }

        /// <summary>
        /// Reads the command parameter attached to the clicked button and passes it to
        /// VoteChangedCommand. ChangeVoteIfArrowKey also calls this with null event args, which is
        /// harmless because e is not read.
        /// </summary>
        private void RadioButton_Click(object sender, RoutedEventArgs e)
        {
            BasePollViewModel bp = DataContext as BasePollViewModel;
            if (bp != null)
            {
                if (bp.VoteChangedCommand != null)
                {
                    object cp = (sender as RadioButton).GetValue(Microsoft.Lync.Internal.Utilities.Commands.Command.CommandParameterProperty);
                    bp.VoteChangedCommand.Execute(cp);
                }
            }
        }


        /// <summary>
        /// DataContext
        /// </summary>
        public object _DataContext
        {
            get
            {
                return GetValue(_DataContextProperty);
            }
            set
            {
                // this will make the binding get evaluated
                SetValue(_DataContextProperty, value);
            }
        }




        /// <summary>
        /// OnDataContextChanged
        /// </summary>
        protected static void OnDataContextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PollUI pui = d as PollUI;
            BasePollViewModel bpOld = e.OldValue as BasePollViewModel;
            BasePollViewModel bpNew = e.NewValue as BasePollViewModel;

            if (bpOld != null)
            {
                // Unsubscribing keeps a view model that has been replaced from driving this
                // control.
                bpOld.PropertyChanged -= pui.OnPropertyChanged;
            }

            if (bpNew != null)
            {
                bpNew.PropertyChanged += pui.OnPropertyChanged;
                // The current Total raises no change notification, so the label is refreshed here.
                pui.DoUpdateTotal();
                if (bpNew.ShowEditor)
                {
                    pui.DoShowEditor();
                }
            }
        }


        /// Backing Field for PollInHCMode
        private static bool? _contrastMode = new bool?();

        /// <summary>
        /// Static, so one value is shared by all instances. It is null until set, and then falls
        /// back to the system high-contrast setting; an explicit value overrides the system. The
        /// style handlers read it when elements load.
        /// </summary>
        public static bool PollInHCMode
        {
            get
            {
                return _contrastMode ?? SystemParameters.HighContrast;
            }
            set
            {
                _contrastMode = value;
            }
        }

        /// <summary>
        /// Dispatches on the property name; any other name is ignored.
        /// </summary>
        public void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ShowEditor")
            {
                DoShowEditor();
            }
            else if (e.PropertyName == "ShowResults")
            {
                DoShowResults();
            }
            else if (e.PropertyName == "Total")
            {
                DoUpdateTotal();
            }
            else if (e.PropertyName == "LocalVote")
            {
                BasePollViewModel bp = this.DataContext as BasePollViewModel;
                // When the first NoVote entry is selected after a vote change, focus moves to the
                // no-vote pane.
                if (bp.NoVote[0].IsSelected == true)
                {
                    NoVotePane.Focus();
                }
            }
        }

        private void DoShowEditor()
        {
            // Clearing the list lets the choice boxes register again as they load. Resetting the
            // flag keeps OK disabled until the user edits something.
            _choiceBoxes.Clear();
            m_elementChanged = false;
            BasePollViewModel bp = DataContext as BasePollViewModel;
            if (bp.ShowEditor == true)
            {
                EditorPane.Visibility = Visibility.Visible;
                this.PollQuestion.Focus();
            }
            else
            {
                EditorPane.Visibility = Visibility.Collapsed;
            }

            // The list has just been cleared and the flag reset, so this call leaves OK disabled.
            EnableOKIfPollValid(null, null);
        }

        // This is public so that the view referencing this code can call DoShowResults() directly.
        public void DoShowResults()
        {
            BasePollViewModel bp = this.DataContext as BasePollViewModel;
            if (bp == null)
                return;
            // Shows with fade-in and left-to-right slide storyboards; hides with the matching
            // fade-out and right-to-left ones.
            if (bp.ShowResults == true)
            {
                StoryBoardTotalResponses.Begin();
                StoryBoardTotalResponsesSlideLefttoRight.Begin();
                StoryBoardResponseCount.Begin();
            }
            else
            {
                StoryBoardTotalResponsesFadeOut.Begin();
                StoryBoardTotalResponsesSlideRightToLeft.Begin();
                StoryBoardResponseCountFadeOut.Begin();
            }
        }


        private void DoUpdateTotal()
        {
            BasePollViewModel bp = this.DataContext as BasePollViewModel;
            if (bp == null)
                return;
            var format = (string)(LocalizedStringConverter.Instance.Convert(null, null, "TotalResponses", null));
            // Formats with the invariant culture; for example, a format of "{0} total" with Total
            // 5 would give "5 total".
            ResponsesLabel.Text = String.Format(System.Globalization.CultureInfo.InvariantCulture, format, bp.Total);
        }


        private void PollQuestionChanged(object sender, TextChangedEventArgs e)
        {
            m_elementChanged = true;
            EnableOKIfPollValid(sender, e);
        }

        private void PollChoiceChanged(object sender, TextChangedEventArgs e)
        {
            m_elementChanged = true;
            EnableOKIfPollValid(sender, e);
        }

        /// <summary>
        /// Checks run in this order: view model present, title not blank when ShowTitleBox,
        /// question not blank, something edited, at least two non-blank choices, and question or a
        /// choice differing from its pre-edit text. Example: choices "Yes", "", "No" count as 2, so
        /// that check passes. The title text is checked only for blankness and is not compared with
        /// its pre-edit value.
        /// </summary>
        private void EnableOKIfPollValid(object sender, TextChangedEventArgs e)
        {
            // If something is wrong, turn it back off.
            EditOKButton.IsEnabled = false;

            // Get the viewmodel view so we can check the original values against the current ones.
            BasePollViewModel bp = DataContext as BasePollViewModel;
            if (bp == null)
                return;

            if (bp.ShowTitleBox && PollName.Text.IsBlank())
                return;

            if (PollQuestion.Text.IsBlank())
                return;

            if (m_elementChanged == false)
                return;

            // Blank boxes are ignored, so empty trailing choice rows do not count toward the
            // minimum of two.
            int nChoices = _choiceBoxes.Count(c => !c.Text.IsBlank());
            if (nChoices < 2)
            {
                return;
            }
            
            bool changed = false;
            if (PollQuestion.Text != bp.QuestionBeforeEdit)
            {
                changed = true;
            }

            // Indexes ChoiceTextsBeforeEdit by box position, so it needs at least as many entries
            // as there are loaded boxes.
            for (int i = 0; i < _choiceBoxes.Count; i++)
            {
                if (bp.ChoiceTextsBeforeEdit[i] != _choiceBoxes[i].Text)
                {
                    changed = true;
                }
            }

            EditOKButton.IsEnabled = changed;
        }


        /// <summary>
        /// TextBox_Loaded
        /// </summary>
        private void TextBox_Loaded(object sender, RoutedEventArgs e)
        {
            TextBox theBox = sender as TextBox;
            // A box that loads again, for example after being re-templated, is added only once.
            if (!_choiceBoxes.Contains(theBox))
            {
                _choiceBoxes.Add(sender as TextBox);
            }

            // ItemsControl_Loaded is not called if items are passed in to the ItemsControl as a resource, so we need this.
            if (_choiceBoxes.Count >= 2)
            {
                EnableOKIfPollValid(null, null);
            }
        }

        /// <summary>
        /// Event Handler: ChoiceItemsControl_Loaded
        /// </summary>
        private void ChoiceItemsControl_Loaded(object sender, RoutedEventArgs e)
        {
            EnableOKIfPollValid(null, null);
        }


        private void PollUI_KeyDown(object sender, KeyEventArgs e)
        {
            // Calls the Control implementation of OnKeyDown, not the override in this class.
            base.OnKeyDown(e);
        }

        /// <summary>
        /// When no editor is shown, arrow keys move the vote. In the editor, Enter submits if OK is
        /// enabled and Escape cancels.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            BasePollViewModel bp = DataContext as BasePollViewModel;
            if (bp == null || bp.ShowEditor == false)
            {
                ChangeVoteIfArrowKey(e);
                base.OnKeyDown(e);
                return;
            }

            if (e.Key == System.Windows.Input.Key.Enter && EditOKButton.IsEnabled == true && bp.EditOKCommand != null)
            {
                e.Handled = true;
                // The OK button becomes a tab stop and takes focus, so focus leaves the text box
                // before the command runs.
                this.EditOKButton.IsTabStop = true;
                EditOKButton.Focus();
                // The command is queued on the dispatcher, so it runs after the current key
                // handling has finished.
                this.Dispatcher.BeginInvoke(() => bp.EditOKCommand.Execute(null));
                return;
            }
            else if (e.Key == System.Windows.Input.Key.Escape && bp.EditCancelCommand != null)
            {
                bp.EditCancelCommand.Execute(null);
                e.Handled = true;
                return;
            }

            base.OnKeyDown(e);
        }

        // Recursively finds all pollradiobuttons under the returned object.
        // Yeah, it's a pain, but MS doesn't offer a simple visual tree walk and 
        // I didn't want to tightly couple to an implementation of grid.
        private void GetAllPollRadioButtons(FrameworkElement parent, List<PollRadioButton> rbs)
        {
            // Walks the tree depth-first and adds buttons in visual-tree order. It does not go
            // below a PollRadioButton, and it skips children that are not FrameworkElements along
            // with their subtrees.
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                FrameworkElement childAsFrameworkElement = VisualTreeHelper.GetChild(parent, i) as FrameworkElement ;
                if (childAsFrameworkElement != null)
                {
                    if (childAsFrameworkElement is PollRadioButton )
                    {
                        rbs.Add(childAsFrameworkElement as PollRadioButton );
                    }
                    else
                    {
                        this.GetAllPollRadioButtons(childAsFrameworkElement, rbs);
                    }
                }
            }

        }

        /// <summary>
        /// Moves the checked vote cyclically among the voting pane's poll radio buttons, but only
        /// when one of them has focus.
        /// </summary>
        private void ChangeVoteIfArrowKey(KeyEventArgs e)
        {
            var focused = FocusManager.GetFocusedElement();

            if (e.Key == Key.Up || e.Key == Key.Down)
            {
                if (focused is PollRadioButton)
                {
                    PollRadioButton prb = focused as PollRadioButton;
                    List<PollRadioButton> pollRadioButtonList = new List<PollRadioButton>();
                    GetAllPollRadioButtons(this.VotingPane, pollRadioButtonList);
                    int indexOfCurrent = pollRadioButtonList.IndexOf(prb);
                    if (indexOfCurrent == -1 || pollRadioButtonList.Count == 0)
                    {
                        return;
                    }

                    // Wraps around. With 3 buttons, Up at index 0 gives -1, then -1 + 3 = 2, and 2
                    // % 3 = 2, the last button; Down at index 2 gives 3 % 3 = 0.
                    indexOfCurrent += e.Key == Key.Up ? -1 : 1;
                    if (indexOfCurrent < 0)
                    {
                        indexOfCurrent += pollRadioButtonList.Count;
                    }

                    indexOfCurrent = indexOfCurrent % pollRadioButtonList.Count;
                    PollRadioButton currentButton = pollRadioButtonList[indexOfCurrent];
                    currentButton.Focus();
                    currentButton.IsChecked = true;
                    // Checking the button alone does not notify the view model, so the click
                    // handler is called to send the vote command.
                    RadioButton_Click(currentButton, null);
                 
                    e.Handled = true;
                    return;
                }
            }

            base.OnKeyDown(e);
        }

        /// <summary>
        /// Gives callers the question text box as a plain Control, for example to set focus.
        /// </summary>
        public Control QuestionBox
        {
            get
            {
                return PollQuestion;
            }
        }

        /// <summary>
        /// Gathers elements named "truncatedTextBlock" from the choices and no-vote panes. Each
        /// tooltip is shown (opacity 1) only when its parent TruncatedTextBlock reports truncation;
        /// otherwise it is made invisible rather than removed.
        /// </summary>
        private void UpdateToolTips()
        {
            FrameworkElement answerPanel = ChoicesPane;
            if (answerPanel == null)
                return;

            List<FrameworkElement> tbs = findElementsByName(answerPanel, "truncatedTextBlock");
            tbs.AddRange(findElementsByName(NoVotePane, "truncatedTextBlock"));
            foreach (FrameworkElement ce in tbs)
            {
                TextBlock tb = ce as TextBlock;
                if (tb == null)
                    return;

                Microsoft.Lync.Internal.Utilities.Controls.TruncatedTextBlock truncatedTb = ce.Parent as Microsoft.Lync.Internal.Utilities.Controls.TruncatedTextBlock;
                System.Windows.Controls.ToolTip tooltip = System.Windows.Controls.ToolTipService.GetToolTip(tb) as ToolTip;
                if (truncatedTb != null && truncatedTb.IsTruncated == true)
                {
                    tooltip.Opacity = 1.0;
                }
                else
                {
                    tooltip.Opacity = 0.0;
                }
            }
        }

        /// <summary>
        /// Depth-first search by Name. It returns an empty list for null and does not search below
        /// a match, so a matching element nested inside another match is not collected.
        /// </summary>
        private List<FrameworkElement> findElementsByName(FrameworkElement element, string name)
        {
            List<FrameworkElement> e = new List<FrameworkElement>();

            if (element == null)
            {
                return e;
            }

            if (element.Name.Equals(name))
            {
                e.Add(element);
                return e;
            }

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                FrameworkElement currentChild = VisualTreeHelper.GetChild(element, i) as FrameworkElement ;
                List<FrameworkElement> childElements = findElementsByName(currentChild, name);
                e.AddRange(childElements);
            }

            return e;
        }

        private void ChoiceRadioBtn_Loaded(object sender, RoutedEventArgs e)
        {
            RadioButton theButton = sender as RadioButton;
            // The style is chosen once, at load time; changing PollInHCMode later does not restyle
            // buttons that have already loaded.
            if (PollInHCMode == true)
            {
                theButton.Style = this.Resources["btnHCRadioStyle"] as Style;
            }
            else
            {
                theButton.Style = this.Resources["btnRadioStyle"] as Style;
            }
        }

        private void ToolTip_Loaded(object sender, RoutedEventArgs e)
        {
            ToolTip tt = sender as ToolTip;
            // The style is replaced only in high-contrast mode; otherwise the tooltip keeps its
            // default style.
            if (PollInHCMode == true)
            {
                tt.Style = this.Resources["tooltipHCStyle"] as Style;
            }
        }

        private void ToolTip_Opened(object sender, RoutedEventArgs e)
        {
            ToolTip tt = sender as ToolTip;
            if (tt != null)
            {
                if (VisualTreeHelper.GetChildrenCount(tt) > 0)
                {
                    Border br = VisualTreeHelper.GetChild(tt, 0) as Border;
                    if (br != null)
                    {
                        // NaN means Auto size, so the tooltip's first border sizes itself to its
                        // content instead of keeping a fixed size.
                        br.Width = double.NaN;
                        br.Height = double.NaN;
                    }
                }
            }
        }
    }

    
    // This is a custom "radiobutton" for the polling subsystem. We derive from RB and override the automation peer.
    public class PollRadioButton : RadioButton
    {
        /// <summary>
        /// Cached so that repeated calls to OnCreateAutomationPeer return the same peer instance.
        /// </summary>
        private PollRadioButtonAutomationPeer _peer;

        // Override the automation creation method to specify our own peer.
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            if (_peer == null)
            {
                _peer = new PollRadioButtonAutomationPeer(this);
            }
            return _peer;
        }
    }


    /// <summary>
    /// Overrides no members, so it behaves as RadioButtonAutomationPeer; the constructor only keeps
    /// a typed reference to the owning control.
    /// </summary>
    public class PollRadioButtonAutomationPeer : RadioButtonAutomationPeer
    {


        // Keep this around if we need it later.
        private RadioButton _rb;


        public PollRadioButtonAutomationPeer(PollRadioButton ctl)
            : base(ctl)
        {
            _rb = ctl;
        }


    }

    
}

/*
 * Checks BasePollViewModel through its public members. Each test builds a poll and sets choice
 * texts, counts, flags or the local vote. It then asserts on the shown choices, the total, the
 * percents, the selection and the names raised by PropertyChanged. NewPoll fills AllChoices from
 * the start, so the given texts land on the first slots, and Shown reads the texts of Choices. The
 * status test expects the English resource strings.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace PollControl.Tests
{
    public class BasePollViewModelTests
    {
        /// <summary>
        /// Giving more texts than AllChoices holds throws; slots past the given texts keep their
        /// starting text, which the end-of-edit test expects to be empty.
        /// </summary>
        private static BasePollViewModel NewPoll(params string[] texts)
        {
            BasePollViewModel poll = new BasePollViewModel();
            for (int i = 0; i < texts.Length; i++)
                poll.AllChoices[i].Text = texts[i];
            return poll;
        }

        private static string[] Shown(BasePollViewModel poll)
        {
            return poll.Choices.Select(c => c.Text).ToArray();
        }

        [Fact]
        public void CountsOfShownChoicesGiveTotalAndPercents()
        {
            BasePollViewModel poll = NewPoll("Red", "Green", "Blue");
            List<string> changed = new List<string>();
            // Subscribed before the counts change, so the recorded names show Percent raised on
            // choice 0 as the total moves.
            poll.AllChoices[0].PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            poll.AllChoices[0].Count = 1;
            poll.AllChoices[1].Count = 3;

            Assert.Equal(4, poll.Total);
            // With counts 1, 3 and 0 the total is 4, so the percents are 1/4 = 25, 3/4 = 75 and 0.
            Assert.Equal(new[] { 25.0, 75.0, 0.0 }, poll.Choices.Select(c => c.Percent));
            Assert.Contains("Percent", changed);
        }

        [Fact]
        public void ChoiceThatStopsBeingShownLeavesTheTotal()
        {
            BasePollViewModel poll = NewPoll("Red", "Green");
            poll.AllChoices[0].Count = 1;
            poll.AllChoices[1].Count = 3;

            // Blanking Green hides it, so its 3 votes leave the total: 1 remains, and Red's single
            // vote becomes 100 percent.
            poll.AllChoices[1].Text = "";

            Assert.Equal(1, poll.Total);
            Assert.Equal(100.0, poll.AllChoices[0].Percent);
        }

        [Fact]
        public void OnlyChoicesWithTextAreShown()
        {
            // Text made only of spaces counts as empty, so the middle choice is not shown.
            BasePollViewModel poll = NewPoll("Red", "   ", "Blue");

            Assert.Equal(new[] { "Red", "Blue" }, Shown(poll));
        }

        [Fact]
        public void BlankedChoiceLeavesAndComesBackInItsPlaceWithText()
        {
            BasePollViewModel poll = NewPoll("Red", "Green", "Blue");

            poll.AllChoices[1].Text = "";
            Assert.Equal(new[] { "Red", "Blue" }, Shown(poll));

            // Restored text puts the choice back in its own place, between Red and Blue, not at
            // the end.
            poll.AllChoices[1].Text = "Teal";
            Assert.Equal(new[] { "Red", "Teal", "Blue" }, Shown(poll));
        }

        [Fact]
        public void EditorShowsAllSevenChoicesUntilItCloses()
        {
            BasePollViewModel poll = NewPoll("Red", "Blue");

            // While the editor is open, all MAX_CHOICES slots stay listed even when blank; closing
            // it drops the blank ones.
            poll.ShowEditor = true;
            poll.AllChoices[1].Text = "";
            Assert.Equal(BasePollViewModel.MAX_CHOICES, poll.Choices.Count);

            poll.ShowEditor = false;
            Assert.Equal(new[] { "Red" }, Shown(poll));
        }

        [Fact]
        public void LocalVoteMovesTheSelection()
        {
            BasePollViewModel poll = NewPoll("Red", "Blue");
            List<string> changed = new List<string>();
            poll.AllChoices[1].PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            // The vote is given as a choice's Index; selecting one clears the earlier selection,
            // the no-vote entry included.
            poll.LocalVote = poll.Choices[1].Index;
            Assert.True(poll.AllChoices[1].IsSelected);
            Assert.Contains("IsSelected", changed);

            poll.LocalVote = poll.NoVote[0].Index;
            Assert.False(poll.AllChoices[1].IsSelected);
            Assert.True(poll.NoVote[0].IsSelected);

            // A LocalVote of 0 selects AllChoices[0], so the value names a choice by its Index.
            poll.LocalVote = 0;
            Assert.False(poll.NoVote[0].IsSelected);
            Assert.True(poll.AllChoices[0].IsSelected);
        }

        [Fact]
        public void EndOfEditKeepsTheQuestionAndTextsToCompareAgainst()
        {
            BasePollViewModel poll = NewPoll("Red", "Blue");
            poll.Question = "  Which colour?  ";
            poll.Title = " Colours ";

            // The snapshot is taken here, with the question and Title trimmed and all seven texts
            // copied; later edits leave it unchanged.
            poll.NotifyEndPollEdit();
            poll.Question = "Which shade?";
            poll.AllChoices[0].Text = "Green";

            Assert.Equal("Which colour?", poll.QuestionBeforeEdit);
            Assert.Equal(new[] { "Red", "Blue", "", "", "", "", "" }, poll.ChoiceTextsBeforeEdit);
            Assert.Equal("Colours", poll.Title);
        }

        [Fact]
        public void StatusTextsComeFromTheResourcesAndFollowTheirFlags()
        {
            // A fresh poll starts closed, with results shown to presenters only.
            BasePollViewModel poll = new BasePollViewModel();
            List<string> changed = new List<string>();
            poll.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            Assert.Equal("No vote", poll.NoVote[0].Text);
            Assert.Equal("The poll is closed.", poll.PollStateText);
            Assert.Equal("Results are visible to presenters only.", poll.ResultsVisibilityText);

            poll.IsOpen = true;
            poll.ResultsAvailableToAll = true;

            Assert.Equal("The poll is open.", poll.PollStateText);
            Assert.Equal("Results are visible to everyone.", poll.ResultsVisibilityText);
            // Order matters: each flag's own name comes before the text that depends on it.
            Assert.Equal(new[] { "IsOpen", "PollStateText", "ResultsAvailableToAll", "ResultsVisibilityText" }, changed);
        }
    }
}

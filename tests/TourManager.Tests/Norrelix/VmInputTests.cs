/*
 * Checks VmInput's validation state for a list of validators and for a single predicate, and its
 * two-way binding to a plain object's property. It also checks that a VmCommand depending on an
 * input's IsValid re-evaluates when the value changes.
 */
using Norrelix.Mvvm.ViewModel;
using Xunit;

namespace TourManager.Tests.Norrelix
{
    public class VmInputTests
    {
        private class Entity
        {
            public string Description { get; set; }
        }

        [Fact]
        public void ValidationTurnsIsValidFalseAndTrueAgainWithTheFirstFailingText()
        {
            // An empty string means the value passed, and the first non-empty text becomes
            // ErrorText. The second validator would throw on null, so the initial null value must
            // stop at the first.
            var input = new VmInput<string>("Name", new System.Func<string, string>[]
            {
                s => string.IsNullOrEmpty(s) ? "required" : "",
                s => s.Length < 3 ? "too short" : ""
            });

            Assert.False(input.IsValid);
            Assert.Equal("required", input.ErrorText);
            input.Val = "ab";
            Assert.False(input.IsValid);
            Assert.Equal("too short", input.ErrorText);
            input.Val = "abc";
            Assert.True(input.IsValid);
            Assert.Equal("", input.ErrorText);
        }

        [Fact]
        public void TwoWayBindingReadsTheSourceAndWritesItsPropertyWhenValChanges()
        {
            var entity = new Entity { Description = "old" };
            // The predicate accepts everything, so the test depends only on the binding.
            var input = new VmInput("Description", s => true);

            input.SetBinding(entity, nameof(Entity.Description), NorrelixBindingMode.TwoWay);
            Assert.Equal("old", input.Val);
            input.Val = "new";

            Assert.Equal("new", entity.Description);
        }

        [Fact]
        public void CommandCanExecuteFollowsItsInputAndIsRequeriedOnChange()
        {
            var input = new VmInput<string>("Name", s => !string.IsNullOrEmpty(s), "required");
            var command = new VmCommand("Save", () => { }, () => input.IsValid);
            var changes = 0;
            // Counts CanExecuteChanged raises; the test only needs at least one after the input
            // changes.
            command.CanExecuteChanged += (s, e) => changes++;

            Assert.False(command.CanExecute(null));
            input.Val = "group";

            Assert.True(command.CanExecute(null));
            Assert.True(changes > 0);
        }
    }
}

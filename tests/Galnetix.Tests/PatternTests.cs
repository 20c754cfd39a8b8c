/*
 * Checks three things in the ViewModel base and ActionCommand: the busy counter, property names
 * taken from expressions, and commands gated by their checks. SampleViewModel opens the protected
 * busy and notify members to the tests. It records every PropertyChanged name in order, so each
 * test compares the exact sequence raised.
 */
namespace Galnetix.Tests
{
    using System;
    using System.Collections.Generic;
    using Galnetix.Pattern;
    using Galnetix.Pattern.Command;
    using Xunit;

    public class PatternTests
    {
        private sealed class SampleViewModel : ViewModel
        {
            public readonly List<string> Raised = new List<string>();

            public SampleViewModel()
            {
                // Subscribed in the constructor, so every notification from the first call on is
                // recorded.
                PropertyChanged += (s, e) => Raised.Add(e.PropertyName);
            }

            public int Count { get; set; }

            public string Title { get; set; }

            public SampleViewModel Child { get; set; }

            public static string Shared { get; set; }

            public void Busy() { RequestBusySignal(); }

            public void Free() { RequestFreeSignal(); }

            public void Notify(System.Linq.Expressions.Expression<Func<object>> e) { NotifyPropertyChanged(e); }
        }

        [Fact]
        public void BusyIsACounterThatNeverGoesBelowZero()
        {
            var vm = new SampleViewModel();
            vm.Busy();
            vm.Busy();
            vm.Free();
            Assert.True(vm.IsBusy);
            vm.Free();
            Assert.False(vm.IsBusy);
            vm.Free();
            Assert.False(vm.IsBusy);
            vm.Busy();
            Assert.True(vm.IsBusy);
            // Worked: Busy, Busy give 2; Free gives 1, still busy; Free gives 0; a further Free
            // stays at 0; Busy gives 1. All five calls raise IsBusy, including the one that
            // changed nothing.
            Assert.Equal(new[] { "IsBusy", "IsBusy", "IsBusy", "IsBusy", "IsBusy" }, vm.Raised);
        }

        [Fact]
        public void PropertyNamesComeFromTheLastMemberOfTheExpression()
        {
            var vm = new SampleViewModel { Child = new SampleViewModel() };
            vm.Notify(() => vm.Count);
            vm.Notify(() => vm.Child.Title);
            vm.Notify(() => SampleViewModel.Shared);
            vm.Notify(() => vm.ToString());
            // An instance chain yields its last member (Title, not Child), while a static property
            // and a method call both yield an empty name.
            Assert.Equal(new[] { "Count", "Title", string.Empty, string.Empty }, vm.Raised);
        }

        [Fact]
        public void CommandsRunOnlyWhenTheirCheckPasses()
        {
            int runs = 0;
            bool allowed = false;
            var command = new ActionCommand(() => runs++, () => allowed);
            command.Execute(null);
            allowed = true;
            command.Execute(null);
            // The first Execute is refused while the check returns false, so only the second run
            // counts.
            Assert.Equal(1, runs);

            var seen = new List<int>();
            var typed = new ActionCommand<int>(seen.Add, i => i > 0);
            typed.Execute(0);
            typed.Execute(5);
            Assert.Equal(new[] { 5 }, seen);
            // A null parameter fails the check of an int command.
            Assert.False(typed.CanExecute(null));
            // A string is not refused; it throws on the cast to int.
            Assert.Throws<InvalidCastException>(() => typed.Execute("5"));
        }
    }
}
